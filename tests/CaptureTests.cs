/*
 * Drives whole catches through a Host: a slugcat throws a ball, the game updates for a set number
 * of ticks, and the assertions read the ball's abstract state, the room's entity and update lists
 * and the sounds the room played. Options are set at the start of a test, before anything is
 * spawned, because each Host starts them at their defaults. The tests treat a captureCounter of -1
 * as no open or close animation running, and captureTicks as one just started. An acceptCounter of
 * -1 means no wobble. Several tests write these counters or storedCreature directly to reach a
 * state without running a throw.
 */
using System.Linq;
using Pokéballs;
using UnityEngine;
using Xunit;
using Type = CreatureTemplate.Type;

namespace Pokeballs.Tests;

public class CaptureTests
{
    /// <summary>
    /// xUnit builds one instance of the class per test, so each test gets its own game, room and
    /// default options.
    /// </summary>
    private readonly Host host = new();

    /// <summary>A slugcat throws a ball at a lizard and the room updates until the ball rests.</summary>
    private (Player slugcat, AbstractCreature lizard, Pokeball ball) Catch(int ticks = 500)
    {
        // The slugcat at tile 2 throws right toward the lizard at tile 6. 500 ticks is the length
        // the tests use for a full catch with animations and wobble.
        var slugcat = host.Slugcat();
        var lizard = host.Spawn(Type.GreenLizard, 6);
        var ball = host.Ball();
        host.Throw(slugcat, ball);
        host.Run(ticks);
        return (slugcat, lizard, ball);
    }

    [Fact]
    public void A_thrown_ball_catches_a_lizard()
    {
        var slugcat = host.Slugcat();
        var lizard = host.Spawn(Type.GreenLizard, 6);
        // A distinct shortcut colour, so that the stored creatureColor can be matched against it
        // after the catch.
        lizard.realizedCreature.shortcutColor = new Color(0.2f, 0.9f, 0.3f);
        var ball = host.Ball();
        // A camera in the world's second room that follows the lizard. A later assertion expects
        // it to have moved to the room of the catch.
        host.game.cameras = [new RoomCamera(host.game.world.abstractRooms[1].RealizeRoom(host.game)) { followAbstractCreature = lizard }];

        host.Throw(slugcat, ball);
        // Ten ticks in, the throw has already hit and a transfer light is in the room.
        host.Run(10);
        Assert.Contains(host.room.updateList, o => o is TransferLight);
        // With the first 10, this makes 500 ticks in all, enough for closing, wobbling and
        // capture.
        host.Run(490);

        Assert.Same(lizard, ball.Abstr.storedCreature);
        // Once stored, the lizard is gone from the abstract room and its realized body from the
        // objects being updated.
        Assert.DoesNotContain(lizard, host.room.abstractRoom.entities);
        Assert.DoesNotContain(lizard.realizedCreature, host.room.updateList);
        Assert.Equal(new Color(0.2f, 0.9f, 0.3f), ball.Abstr.creatureColor);
        // Distinct keeps first occurrences in order, so this checks the order in which each sound
        // first played; repeated wobbles count once.
        Assert.Equal(new[] { "Slugcat_Pick_Up_Rock", "Slugcat_Throw_Rock", "Rock_Hit_Creature", "PokeballClosing", "PokeballWobble", "PokeballCaptured" },
            host.room.playedSounds.Select(s => s.value).Distinct());
        // The light left in the room is tinted with the captured creature's colour.
        Assert.Contains(host.room.updateList, o => o is LightSource light && light.color.Equals(ball.Abstr.creatureColor));
        Assert.Same(host.room, host.game.cameras[0].room);
        // A ball that has finished capturing can be swallowed again.
        Assert.True(slugcat.CanBeSwallowed(ball));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void A_creature_that_rolls_low_breaks_out_untamed_unless_it_always_accepts(bool alwaysAccept)
    {
        // Set before spawning, so the two runs differ only in this option.
        Options.alwaysAccept.Value = alwaysAccept;
        var slugcat = host.Slugcat();
        var lizard = host.Spawn(Type.GreenLizard, 6);
        // A taming difficulty of 99 makes the lizard fail its roll, so only alwaysAccept can keep
        // it in the ball.
        lizard.abstractAI.RealAI.friendTracker.tamingDifficlty = 99f;
        var ball = host.Ball();
        host.Throw(slugcat, ball);
        host.Run(500);

        // With the option, the lizard stays stored. Without it, the ball plays its opening sound
        // and the lizard is back in the room.
        Assert.Equal(alwaysAccept, ball.Abstr.storedCreature == lizard);
        Assert.Equal(!alwaysAccept, host.room.abstractRoom.entities.Contains(lizard));
        Assert.Equal(!alwaysAccept, host.room.playedSounds.Contains(Enums.PokeballOpening));
        // shouldTame stays false in both runs, and a lizard that broke out gets no friend.
        Assert.False(ball.Abstr.shouldTame);
        if (!alwaysAccept)
            Assert.Null(lizard.abstractAI.RealAI.friendTracker.friend);
    }

    [Fact]
    public void Without_animations_the_catch_is_over_in_a_few_ticks()
    {
        // With both animations off, 8 ticks cover the throw, the hit and the capture.
        Options.openCloseAnimation.Value = false;
        Options.acceptAnimation.Value = false;
        var (_, lizard, ball) = Catch(ticks: 8);

        Assert.Same(lizard, ball.Abstr.storedCreature);
        Assert.Contains(Enums.PokeballCaptured, host.room.playedSounds);
    }

    [Fact]
    public void A_creature_already_friendly_to_a_player_skips_the_wobble()
    {
        var slugcat = host.Slugcat();
        var lizard = host.Spawn(Type.GreenLizard, 6);
        var tracker = lizard.abstractAI.RealAI.friendTracker;
        // Making the thrower the lizard's friend with full tempLike lets the catch finish with no
        // wobble sound and an acceptCounter still at -1.
        tracker.friend = slugcat;
        tracker.friendRel = new SocialMemory.Relationship(slugcat.abstractCreature.ID) { tempLike = 1f };
        var ball = host.Ball();
        host.Throw(slugcat, ball);
        host.Run(100);

        Assert.Same(lizard, ball.Abstr.storedCreature);
        Assert.DoesNotContain(Enums.PokeballWobble, host.room.playedSounds);
        Assert.Equal(-1, ball.acceptCounter);
    }

    [Fact]
    public void With_catch_players_off_a_player_is_spared_but_not_an_npc_slugcat()
    {
        // With catchPlayers off, StartStore on a player slugcat leaves the ball idle at -1.
        Options.catchPlayers.Value = false;
        var ball = host.Ball();
        ball.StartStore(host.Slugcat());
        Assert.Equal(-1, ball.captureCounter);

        // The same ball thrown into a slugcat NPC still opens: captureCounter starts at
        // captureTicks and the ball drops to Free mode.
        ball.ChangeMode(Weapon.Mode.Thrown);
        ball.HitSomethingWithoutStopping(host.Spawn(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 4).realizedCreature, null, null);
        Assert.Equal((ball.captureTicks, Weapon.Mode.Free), (ball.captureCounter, ball.mode));
    }

    [Fact]
    public void Capture_chance_follows_species_health_taming_state_and_grade()
    {
        // Builds a creature that is in no room, stores it straight into a ball of the given grade
        // and returns CaptureChance, so no throw or random roll takes part. When a taming
        // difficulty is given, it comes from a new LizardAI set on the creature.
        float Chance(Type type, float health = 1f, PokeballAbstract.Type grade = PokeballAbstract.Type.Pokeball, bool dead = false, float? tamingDifficulty = null)
        {
            var ball = host.Ball(type: grade);
            var creature = new AbstractCreature(host.game.world, StaticWorld.GetCreatureTemplate(type), null, default, host.game.GetNewID());
            ((HealthState)creature.state).health = health;
            creature.state.alive = !dead;
            if (tamingDifficulty is float difficulty)
                creature.abstractAI.RealAI = new LizardAI(creature, host.game.world) { friendTracker = { tamingDifficlty = difficulty } };
            ball.Abstr.storedCreature = creature;
            return ball.CaptureChance();
        }

        // Expected values: a healthy green lizard gives 0.6, a scavenger king gives 0 and a red
        // lizard at half health gives 0.125.
        Assert.Equal(0.6f, Chance(Type.GreenLizard), 4);
        Assert.Equal(0f, Chance(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing), 4);
        Assert.Equal(0.125f, Chance(Type.RedLizard, health: 0.5f), 4);
        // A green lizard at half health with taming difficulty 3 gives 0.5. At negative health the
        // result is 0.
        Assert.Equal(0.5f, Chance(Type.GreenLizard, health: 0.5f, tamingDifficulty: 3f), 4);
        Assert.Equal(0f, Chance(Type.GreenLizard, health: -0.5f, tamingDifficulty: 1f), 4);
        // Turning vanillaTameDiff off raises the same half-health, difficulty 3 case from 0.5 to
        // 0.8.
        Options.vanillaTameDiff.Value = false;
        Assert.Equal(0.8f, Chance(Type.GreenLizard, health: 0.5f, tamingDifficulty: 3f), 4);
        // A dead creature gives 1 and a Masterball gives 1. A Greatball gives a healthy red lizard
        // 0.25 and a snail 1.
        Assert.Equal(1f, Chance(Type.RedLizard, dead: true), 4);
        Assert.Equal(0.25f, Chance(Type.RedLizard, grade: PokeballAbstract.Type.Greatball), 4);
        Assert.Equal(1f, Chance(Type.RedLizard, grade: PokeballAbstract.Type.Masterball), 4);
        Assert.Equal(1f, Chance(Type.Snail, grade: PokeballAbstract.Type.Greatball), 4);
    }

    [Fact]
    public void A_full_ball_thrown_again_releases_the_lizard_revived_and_tamed_where_it_lands()
    {
        // tameIncreasesRep is on, so taming on release should raise the lizard community's like of
        // player 0.
        Options.tameIncreasesRep.Value = true;
        var (slugcat, lizard, ball) = Catch();
        // The stored lizard is killed, so the release has to revive it.
        lizard.state.alive = false;
        ((HealthState)lizard.state).health = 0f;

        // A downward throw lands at the slugcat's own tile, where the lizard is expected to
        // reappear.
        host.Throw(slugcat, ball, down: true);
        host.Run(100);

        Assert.Null(ball.Abstr.storedCreature);
        Assert.Contains(lizard, host.room.abstractRoom.entities);
        Assert.Same(host.room, lizard.realizedCreature.room);
        Assert.Equal(slugcat.abstractCreature.pos.Tile, lizard.pos.Tile);
        Assert.True(lizard.state.alive);
        // Revival is checked as health of at least 0.01, not full health.
        Assert.True(((HealthState)lizard.state).health >= 0.01f);
        var relationship = lizard.state.socialMemory.GetOrInitiateRelationship(slugcat.abstractCreature.ID);
        // Taming sets like and tempLike to 1 and know to 0.25, and the friend tracker holds that
        // same relationship object.
        Assert.Equal((1f, 1f, 0.25f), (relationship.like, relationship.tempLike, relationship.know));
        Assert.Same(slugcat, lizard.abstractAI.RealAI.friendTracker.friend);
        Assert.Same(relationship, lizard.abstractAI.RealAI.friendTracker.friendRel);
        Assert.True(host.game.session.creatureCommunities.LikeOfPlayer(CreatureCommunities.CommunityID.Lizards, 0, 0) > 0f);
    }

    [Fact]
    public void With_tame_and_revive_off_a_released_creature_comes_back_as_it_was()
    {
        // With both options off, the released lizard keeps its dead state and has no friend.
        Options.tameCreatures.Value = false;
        Options.revive.Value = false;
        var (slugcat, lizard, ball) = Catch();
        lizard.state.alive = false;

        host.Throw(slugcat, ball, down: true);
        host.Run(100);

        Assert.Contains(lizard, host.room.abstractRoom.entities);
        Assert.False(lizard.state.alive);
        Assert.Null(lizard.abstractAI.RealAI.friendTracker.friend);
    }

    [Fact]
    public void A_caught_player_drops_the_slugcat_on_its_back_and_gets_its_swallowed_item_back()
    {
        var thrower = host.Slugcat();
        // The target is a second player slugcat carrying a pup on its back, with a rock in its
        // stomach.
        var player = (Player)host.Spawn(Type.Slugcat, 6).realizedCreature;
        var pup = (Player)host.Spawn(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 6).realizedCreature;
        (player.slugOnBack, pup.onBack) = (new Player.SlugOnBack { slugcat = pup }, player);
        var item = new AbstractPhysicalObject(host.game.world, AbstractPhysicalObject.AbstractObjectType.Rock, null, default, host.game.GetNewID());
        player.objectInStomach = item;
        var ball = host.Ball();
        host.Throw(thrower, ball);
        host.Run(500);
        Assert.Same(player.abstractCreature, ball.Abstr.storedCreature);
        // Capture unlinks the carried pup from both sides.
        Assert.Equal((null, null), (player.slugOnBack, pup.onBack));

        host.Throw(thrower, ball, down: true);
        host.Run(100);

        // The released player is read again from its abstract creature. Its stomach item is
        // compared by type and ID, not by reference.
        var released = (Player)player.abstractCreature.realizedCreature;
        Assert.Equal((item.type, item.ID), (released.objectInStomach.type, released.objectInStomach.ID));
        Assert.Equal("", released.playerState.swallowedItem);
    }

    [Fact]
    public void A_full_ball_opens_when_hit_deflected_thrown_through_something_or_slammed_into_the_ground()
    {
        // A ball holding a fly that was never in a room, so only an opening can change
        // captureCounter.
        Pokeball Full()
        {
            var ball = host.Ball();
            ball.Abstr.storedCreature = new AbstractCreature(host.game.world, StaticWorld.GetCreatureTemplate(Type.Fly), null, default, host.game.GetNewID());
            return ball;
        }

        // Each entry is one way the ball can be struck or run into something. The last three put
        // the ball in Thrown mode first.
        var hits = new System.Action<Pokeball>[]
        {
            b => b.HitByWeapon(null),
            b => b.HitByExplosion(1f, null, 0),
            b => b.WeaponDeflect(default, new Vector2(1f, 0f), 5f),
            b => { b.ChangeMode(Weapon.Mode.Thrown); b.TerrainImpact(0, default, 15f, true); },
            b => { b.ChangeMode(Weapon.Mode.Thrown); b.HitSomethingWithoutStopping(null, null, null); },
            b => { b.ChangeMode(Weapon.Mode.Thrown); b.HitSomething(new SharedPhysics.CollisionResult(host.Slugcat(), null), false); },
        };
        Assert.All(hits, hit =>
        {
            var ball = Full();
            hit(ball);
            // Every one of them has to start the opening at captureTicks.
            Assert.Equal(ball.captureTicks, ball.captureCounter);
        });

        // A terrain impact at speed 14 leaves the ball shut where 15 opened it, so the threshold
        // lies between the two.
        var slow = Full();
        slow.ChangeMode(Weapon.Mode.Thrown);
        slow.TerrainImpact(0, default, 14f, true);
        Assert.Equal(-1, slow.captureCounter);
    }

    [Fact]
    public void A_running_animation_or_wobble_is_not_restarted()
    {
        var ball = host.Ball();
        var lizard = host.Spawn(Type.GreenLizard, 6).realizedCreature;
        var fly = host.Spawn(Type.Fly, 4).realizedCreature;
        // Starts storing the lizard, then sets the animation as if it were 5 ticks in.
        ball.StartStore(lizard);
        ball.captureCounter = 5;
        // A second StartStore keeps the running counter but switches the target to the fly.
        ball.StartStore(fly);
        Assert.Equal((5, fly), (ball.captureCounter, ball.creatureToStore));

        ball.Abstr.storedCreature = lizard.abstractCreature;
        // StartRestore during that animation leaves the counter at 5. After it, with the animation
        // over but a wobble running (acceptCounter 50), StartRestore starts nothing.
        ball.StartRestore();
        Assert.Equal(5, ball.captureCounter);
        ball.captureCounter = -1;
        ball.acceptCounter = 50;
        ball.StartRestore();
        Assert.Equal(-1, ball.captureCounter);
    }

    [Theory]
    [InlineData(true, true, false, 0.5001f)]
    [InlineData(false, true, false, 0.5f)]
    [InlineData(true, false, true, 0.5f)]
    [InlineData(true, true, true, 0.5001f)]
    public void A_creature_heals_in_the_ball_and_the_dead_only_with_revive(bool heal, bool revive, bool dead, float health)
    {
        // Cases: a living creature with healing on gains 0.0001 in one tick; with healing off it
        // stays at 0.5; a dead one stays at 0.5 unless revive is on.
        Options.heal.Value = heal;
        Options.revive.Value = revive;
        var ball = host.Ball();
        var creature = new AbstractCreature(host.game.world, StaticWorld.GetCreatureTemplate(Type.Fly), null, default, host.game.GetNewID());
        ((HealthState)creature.state).health = 0.5f;
        creature.state.alive = !dead;
        ball.Abstr.storedCreature = creature;

        // One game tick is enough to show the gain while the creature is stored.
        host.Run(1);

        Assert.Equal(health, ((HealthState)creature.state).health, 5);
    }
}
