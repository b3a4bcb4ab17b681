/*
 * Checks the ball as a Fisobs item: its sprite, icon, transfer light, save string round trip and
 * parsing, sandbox unlocks, and the properties players and scavengers see. The Fisob is looked up
 * from the registered content by its type name. Load feeds a fixed save prefix plus custom data
 * through the game's own save parser, so parsing follows the same path as a real load. Console
 * output is captured with Host.Log to check the warnings that parsing writes.
 */
using System.Linq;
using Fisobs.Core;
using Pokéballs;
using UnityEngine;
using Xunit;

namespace Pokeballs.Tests;

public class ItemTests
{
    private readonly Host host = new();
    private static Fisobs.Items.Fisob Fisob => Content.FisobFor(new AbstractPhysicalObject.AbstractObjectType("Pokeball"));

    /// <summary>
    /// The fixed prefix is an ordinary entry for the ball type. The appended customData is the part
    /// the ball's own parser reads.
    /// </summary>
    private AbstractPhysicalObject Load(string customData) =>
        SaveState.AbstractPhysicalObjectFromString(host.game.world, "ID.-1.90<oA>Pokeball<oA>0.3.0.-1<oA>" + customData);

    [Fact]
    public void The_ball_is_drawn_by_grade_placed_turned_and_darkened_on_the_items_layer()
    {
        var ball = host.Ball(type: PokeballAbstract.Type.Greatball);
        // A rotation of (1, 0) is expected to draw the sprite at 90 degrees.
        ball.rotation = ball.lastRotation = new Vector2(1f, 0f);
        host.room.darkness = 0.5f;
        // Darkness 0.5 with a palette black of 0.2 gives a 0.6 grey, which is white moved halfway
        // toward that black. A camera x of 5 shifts the sprite 5 to the left.
        var camera = new RoomCamera(host.room) { pos = new Vector2(5f, 0f), currentPalette = { blackColor = new Color(0.2f, 0.2f, 0.2f) } };

        camera.DrawUpdate(1f);

        var sprite = camera.spriteLeasers.Single(s => s.drawableObject == ball).sprites.Single();
        Assert.Equal("pokeballsGreatball", sprite.elementName);
        Assert.Equal((ball.firstChunk.pos.x - 5f, ball.firstChunk.pos.y, 90f), (sprite.x, sprite.y, sprite.rotation));
        Assert.Equal(new Color(0.6f, 0.6f, 0.6f), sprite.color);
        Assert.Same(camera.ReturnFContainer("Items"), sprite.container);
    }

    [Fact]
    public void The_icon_is_named_by_grade()
    {
        var icon = Fisob.Icon;
        // A Masterball gets its own sprite name. An object that is not a ball falls back to the
        // Pokeball name. The colour is white whatever value is passed.
        Assert.Equal("pokeballsMasterball", icon.SpriteName(icon.Data(host.Ball(type: PokeballAbstract.Type.Masterball).abstractPhysicalObject)));
        Assert.Equal("pokeballsPokeball", icon.SpriteName(icon.Data(host.Spawn(CreatureTemplate.Type.Fly, 1))));
        Assert.Equal(Color.white, icon.SpriteColor(2));
    }

    [Fact]
    public void The_transfer_light_flares_on_the_water_layer_and_grows_in_a_meltdown()
    {
        var light = new TransferLight(new Vector2(50f, 50f), Color.white);
        host.room.AddObject(light);
        var camera = new RoomCamera(host.room);
        // The room is updated once before drawing.
        host.room.Update();
        camera.DrawUpdate(1f);
        var sprite = camera.spriteLeasers.Single(s => s.drawableObject == light).sprites.Single();
        // The light starts as a white flare sprite at a scale of 30 / 16, on the Water container.
        Assert.Equal(("Futile_White", "FlareBomb", 30f / 16f), (sprite.elementName, sprite.shader.name, sprite.scale));
        Assert.Same(camera.ReturnFContainer("Water"), sprite.container);

        (Meltdown.started, Meltdown.room, Meltdown.counter) = (true, host.room, 100);
        host.room.Update();
        camera.DrawUpdate(1f);
        Assert.Equal(30f * 1.5f * 2f / 16f, sprite.scale, 4);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void A_full_ball_saves_and_loads_back_through_fisobs(bool story)
    {
        // A local Host hides the field, so the theory can run in a story or an arena session.
        var host = new Host(story);
        var lizard = host.Spawn(CreatureTemplate.Type.GreenLizard, 6);
        ((HealthState)lizard.state).health = 0.375f;
        var ball = host.Ball(type: PokeballAbstract.Type.Greatball);
        (ball.Abstr.storedCreature, ball.Abstr.creatureColor, ball.Abstr.shouldTame) = (lizard, new Color(0.25f, 0.5f, 0.75f), true);

        // A round trip through the ball's ToString and the game's parser.
        var loaded = (PokeballAbstract)SaveState.AbstractPhysicalObjectFromString(host.game.world, ball.Abstr.ToString());

        Assert.Equal((ball.Abstr.ID, PokeballAbstract.Type.Greatball, true, new Color(0.25f, 0.5f, 0.75f)),
            (loaded.ID, loaded.pokeballType, loaded.shouldTame, loaded.creatureColor));
        Assert.Equal((CreatureTemplate.Type.GreenLizard, lizard.ID, 0.375f),
            (loaded.storedCreature.creatureTemplate.type, loaded.storedCreature.ID, ((HealthState)loaded.storedCreature.state).health));
    }

    [Fact]
    public void Short_or_bad_save_data_keeps_the_defaults_and_warns()
    {
        PokeballAbstract loaded = null;
        // Data holding only the creature loads it with the defaults (white, no taming, Pokeball)
        // and writes no warning.
        var log = Host.Log(() => loaded = (PokeballAbstract)Load("Fly{cA}ID.-1.5{cA}SU_A01.-1{cA}HP:0.5"));
        Assert.Equal((CreatureTemplate.Type.Fly, Color.white, false, PokeballAbstract.Type.Pokeball),
            (loaded.storedCreature.creatureTemplate.type, loaded.creatureColor, loaded.shouldTame, loaded.pokeballType));
        Assert.DoesNotContain("Warning", log);

        // Fields after the creature are split by semicolons. The creature field is empty, the
        // colour reads as 1, 0, 0, and the unparsable "maybe" and "x" keep their defaults but each
        // log a failure.
        log = Host.Log(() => loaded = (PokeballAbstract)Load(";1;0;0;maybe;x"));
        Assert.Equal((new Color(1f, 0f, 0f), false, PokeballAbstract.Type.Pokeball), (loaded.creatureColor, loaded.shouldTame, loaded.pokeballType));
        Assert.Contains("failed parsing shouldTame", log);
        Assert.Contains("failed parsing pokeballType", log);
    }

    [Fact]
    public void An_unknown_creature_is_dropped_with_a_warning()
    {
        PokeballAbstract loaded = null;
        // The unknown creature is dropped with a warning, but the other fields still load, and a
        // grade of 2 gives a Masterball.
        var log = Host.Log(() => loaded = (PokeballAbstract)Load("Snake{cA}ID.-1.5{cA}SU_A01.-1{cA}HP:1;1;1;1;True;2"));

        Assert.Null(loaded.storedCreature);
        Assert.Equal((true, PokeballAbstract.Type.Masterball), (loaded.shouldTame, loaded.pokeballType));
        Assert.Contains("[Warning:Pokéballs] PokeballFisob.AbstractCreatureFromString unknown creature: Snake", log);
    }

    [Fact]
    public void The_sandbox_makes_each_grade_from_its_unlock()
    {
        // The item costs 0.35 and has three unlocks, all under Slugcat.
        Assert.Equal(0.35f, Fisob.SandboxPerformanceCost.Linear);
        Assert.Equal(new[] { "PokeballUnlock", "GreatballUnlock", "MasterballUnlock" }, Fisob.SandboxUnlocks.Select(u => u.Type.value));
        Assert.All(Fisob.SandboxUnlocks, u => Assert.Equal(MultiplayerUnlocks.SandboxUnlockID.Slugcat, u.Parent));

        // Parsing with each unlock and empty custom data gives the grade of that unlock.
        var made = Fisob.SandboxUnlocks.Select(u => (PokeballAbstract)Fisob.Parse(host.game.world, new EntitySaveData(Fisob.Type, host.game.GetNewID(), default, ""), u));
        Assert.Equal(new[] { PokeballAbstract.Type.Pokeball, PokeballAbstract.Type.Greatball, PokeballAbstract.Type.Masterball }, made.Select(b => b.pokeballType));
    }

    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 0)]
    public void The_ball_is_a_one_handed_throwable_that_scavengers_value_as_set(bool scavengersLikeIt, int score)
    {
        // Both scavenger options are set together. The three scores are 3 when on and 0 when off.
        Options.scavLikes.Value = Options.scavThrows.Value = scavengersLikeIt;
        var ball = host.Ball();
        var properties = Fisob.Properties(ball);
        bool throwable = false;
        var grabability = Player.ObjectGrabability.CantGrab;
        int collect = -1, pickup = -1, use = -1;

        // Each property writes through a ref. The starting values (false, CantGrab, -1) are ones
        // the properties have to overwrite.
        properties.Throwable(null, ref throwable);
        properties.Grabability(null, ref grabability);
        properties.ScavCollectScore(null, ref collect);
        properties.ScavWeaponPickupScore(null, ref pickup);
        properties.ScavWeaponUseScore(null, ref use);

        Assert.Equal((true, Player.ObjectGrabability.OneHand), (throwable, grabability));
        Assert.Equal((score, score, score), (collect, pickup, use));
    }

    [Fact]
    public void A_plain_abstract_object_of_the_ball_type_realizes_as_a_ball()
    {
        // A plain abstract object, not a PokeballAbstract, of the ball type, placed at tile 3, 5.
        var item = new AbstractPhysicalObject(host.game.world, new AbstractPhysicalObject.AbstractObjectType("Pokeball"), null, new WorldCoordinate(0, 3, 5, -1), host.game.GetNewID());
        host.room.abstractRoom.AddEntity(item);
        item.RealizeInRoom();
        // It realizes as a Pokeball whose own abstract object has the same ID.
        var ball = Assert.IsType<Pokeball>(item.realizedObject);
        Assert.Equal(item.ID, ball.Abstr.ID);
        // The object in the room follows the ball as it falls to the floor.
        host.Run(40);
        // Starting from row 5, the abstract position reaches row 0 within 40 ticks.
        Assert.Equal(0, item.pos.y);

        // A rock realized the same way is expected to stay unrealized.
        var rock = new AbstractPhysicalObject(host.game.world, AbstractPhysicalObject.AbstractObjectType.Rock, null, default, host.game.GetNewID());
        rock.Realize();
        Assert.Null(rock.realizedObject);
    }
}
