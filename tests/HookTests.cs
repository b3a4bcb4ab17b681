/*
 * Checks what the plug-in changes in existing game behaviour: swallowing, throws counted as
 * attacks, Moon's item dialogue, scavenger treasuries and the oracle meltdown. A helper builds
 * oracles and places them in the test room with a base behaviour. Another helper builds treasuries
 * and returns whatever entities each constructor added. Meltdown state is static, so the tests
 * read and drive it directly, and each Host resets it.
 */
using System.Collections.Generic;
using System.Linq;
using MoreSlugcats;
using Pokéballs;
using Xunit;

namespace Pokeballs.Tests;

public class HookTests
{
    private readonly Host host = new();

    private Oracle Oracle(Oracle.OracleID id)
    {
        // The oracle stands at tile 6 of the test room with a base OracleBehavior. Tests replace
        // that behaviour where a kind needs its own.
        var oracle = new Oracle(new AbstractPhysicalObject(host.game.world, new("Oracle"), null, new WorldCoordinate(0, 6, 0, -1), host.game.GetNewID()), id);
        oracle.PlaceInRoom(host.room);
        oracle.oracleBehavior = new OracleBehavior(oracle);
        return oracle;
    }

    /// <summary>The balls one treasury made in the room.</summary>
    private List<PokeballAbstract> Treasury(out ScavengerTreasury treasury)
    {
        // Counting the entities first means only those the new treasury adds are returned. The
        // Cast expects every one of them to be a ball.
        var before = host.room.abstractRoom.entities.Count;
        treasury = new ScavengerTreasury(host.room, new PlacedObject());
        return host.room.abstractRoom.entities.Skip(before).Cast<PokeballAbstract>().ToList();
    }

    [Fact]
    public void A_player_can_swallow_a_resting_ball_but_not_one_capturing_or_wobbling()
    {
        var slugcat = host.Slugcat();
        var ball = host.Ball();
        Assert.True(slugcat.CanBeSwallowed(ball));

        // A ball cannot be swallowed while its capture counter runs. It also cannot be swallowed
        // while only the wobble counter runs.
        ball.StartStore(host.Spawn(CreatureTemplate.Type.Fly, 4).realizedCreature);
        Assert.False(slugcat.CanBeSwallowed(ball));
        (ball.captureCounter, ball.acceptCounter) = (-1, 30);
        Assert.False(slugcat.CanBeSwallowed(ball));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void A_ball_thrown_at_a_creature_is_an_attack_only_when_throwing_is_violence(bool violence)
    {
        // With violence on, exactly one weapon attack on the lizard is recorded within 5 ticks of
        // the throw. With it off, none is recorded.
        Options.throwIsViolence.Value = violence;
        var lizard = host.Spawn(CreatureTemplate.Type.GreenLizard, 6);
        host.Throw(host.Slugcat(), host.Ball());
        host.Run(5);

        Assert.Equal(violence ? 1 : 0, host.room.socialEventRecognizer.weaponAttacks.Count(a => a.victim == lizard.realizedCreature));
    }

    [Fact]
    public void Moon_is_unsure_what_a_ball_is()
    {
        var moon = new SLOracleBehaviorHasMark(Oracle(global::Oracle.OracleID.SL));
        // Builds Moon's misc-item conversation for the item and returns its lines.
        string[] Said(PhysicalObject item) => new SLOracleBehaviorHasMark.MoonConversation(Conversation.ID.Moon_Misc_Item, moon, moon.TypeOfMiscItem(item)).events.Select(e => e.text).ToArray();

        // A ball gets this single line. A bare abstract object of the ball type, realized outside
        // any room, still gets some dialogue, and a creature gets none.
        Assert.Equal(new[] { "I'm not sure what this is, I have not seen it before..." }, Said(host.Ball()));
        var plain = new AbstractPhysicalObject(host.game.world, PokeballFisob.Pokeball, null, default, host.game.GetNewID());
        plain.Realize();
        Assert.NotEmpty(Said(plain.realizedObject));
        Assert.Empty(Said(host.Spawn(CreatureTemplate.Type.Fly, 3).realizedCreature));
    }

    [Fact]
    public void Treasuries_hold_balls_at_the_stated_rates_at_an_entitys_position_as_property()
    {
        var lizard = host.Spawn(CreatureTemplate.Type.GreenLizard, 6);
        // 4000 samples keep the rates inside the bands checked below: about 60% of treasuries hold
        // a ball, about 6% hold two, about 20% of balls are Greatballs and about 1% are
        // Masterballs. Host seeds Unity's random generator with 7, so the run repeats.
        const int count = 4000;
        var made = Enumerable.Range(0, count).Select(_ => (balls: Treasury(out var treasury), treasury)).ToList();
        var balls = made.SelectMany(m => m.balls).ToList();

        Assert.InRange(made.Count(m => m.balls.Count > 0) / (float)count, 0.57f, 0.63f);
        Assert.InRange(made.Count(m => m.balls.Count == 2) / (float)count, 0.045f, 0.075f);
        Assert.InRange(balls.Count(b => b.pokeballType == PokeballAbstract.Type.Greatball) / (float)balls.Count, 0.17f, 0.23f);
        Assert.InRange(balls.Count(b => b.pokeballType == PokeballAbstract.Type.Masterball) / (float)balls.Count, 0.004f, 0.016f);
        // The lizard is the only entity, so every ball sits at its position. Each treasury lists
        // exactly its own balls as property.
        Assert.All(balls, b => Assert.Equal(lizard.pos, b.pos));
        Assert.All(made, m => Assert.Equal(m.balls, m.treasury.property));
    }

    [Fact]
    public void Treasuries_follow_their_options_and_skip_empty_rooms()
    {
        // A room with no entities gets no balls.
        Assert.Empty(Treasury(out _));
        host.Spawn(CreatureTemplate.Type.Fly, 3);
        // With firstTimeRealized set, 50 treasuries make none. The flag is cleared again before
        // the option checks.
        host.room.abstractRoom.firstTimeRealized = true;
        Assert.Empty(Enumerable.Range(0, 50).SelectMany(i => Treasury(out _)));
        host.room.abstractRoom.firstTimeRealized = false;

        // With stealPenalty off, balls still appear but none is listed as property. With
        // spawnInTreasury off, none appears at all.
        Options.stealPenalty.Value = false;
        var made = Enumerable.Range(0, 50).Select(_ => (balls: Treasury(out var treasury), treasury)).ToList();
        Assert.NotEmpty(made.SelectMany(m => m.balls));
        Assert.All(made, m => Assert.Empty(m.treasury.property));

        Options.spawnInTreasury.Value = false;
        Assert.Empty(Enumerable.Range(0, 50).SelectMany(i => Treasury(out _)));
    }

    [Theory]
    [InlineData("SS", "WHAT DID YOU D. . . .")]
    [InlineData("SL", "NO NOOO DON. . . .")]
    [InlineData("SS rot", "ARE YOU SERIO. . . .")]
    [InlineData("CL", "WHY. . . .")]
    public void A_ball_thrown_at_an_oracle_starts_a_meltdown_that_removes_it(string kind, string line)
    {
        // The mark is set so that the oracle speaks its final line.
        host.game.GetStorySession.saveState.deathPersistentSaveData.theMark = true;
        // SS and SS rot use the SS oracle ID and the others use SL. SS rot and CL then swap in
        // their own behaviour.
        var oracle = Oracle(kind == "SS" || kind == "SS rot" ? global::Oracle.OracleID.SS : global::Oracle.OracleID.SL);
        var rot = new SSOracleRotBehavior(oracle) { conversation = new Conversation(Conversation.ID.Moon_Misc_Item) };
        if (kind == "SS rot") oracle.oracleBehavior = rot;
        if (kind == "CL") oracle.oracleBehavior = new CLOracleBehavior(oracle);
        // The panic display and bot resync are added to check that they are removed together with
        // the oracle.
        UpdatableAndDeletable panic = new OraclePanicDisplay(), resync = new OracleBotResync();
        host.room.AddObject(panic);
        host.room.AddObject(resync);
        var ball = host.Ball();

        host.Throw(host.Slugcat(), ball);
        host.Run(5);
        // Within 5 ticks, the hit starts the meltdown, pushes the rain timer past the cycle length
        // and adds exactly one ElectricDeath.
        Assert.True(Meltdown.started);
        Assert.True(host.game.world.rainCycle.timer > host.game.world.rainCycle.cycleLength);
        var electricDeath = Assert.Single(host.room.updateList.OfType<ElectricDeath>());

        // Running on until the counter reaches 200 brings the final line and marks the oracle and
        // both helpers for deletion, along with the rot conversation in that case. The electric
        // death is at 1, room rain is at 0, and the ball's captureCounter reads captureTicks / 2 +
        // 1.
        host.Run(200 - Meltdown.counter);
        Assert.Equal(new[] { line }, oracle.oracleBehavior.dialogBox.messages);
        Assert.Equal(kind == "SS rot", rot.conversation.slatedForDeletion);
        Assert.All(new[] { oracle, panic, resync }, o => Assert.True(o.slatedForDeletetion));
        Assert.Equal((1f, 0f), (electricDeath.effect.amount, host.room.roomRain.intensity));
        Assert.Equal(ball.captureTicks / 2 + 1, ball.captureCounter);
        // A thousand ticks later the effect amount has reached 5.
        host.Run(1000);
        Assert.Equal(5f, electricDeath.effect.amount);
    }

    [Fact]
    public void A_meltdown_waits_while_paused_speaks_only_to_the_mark_and_resets_on_restart_and_session_end()
    {
        var oracle = Oracle(global::Oracle.OracleID.SL);
        // Started directly, without a throw.
        Meltdown.Start(oracle);
        // While paused, 5 ticks leave the counter at 0. After unpausing, 20 ticks give 20.
        host.game.GamePaused = true;
        host.Run(5);
        Assert.Equal(0, Meltdown.counter);
        host.game.GamePaused = false;
        host.Run(20);
        Assert.Equal(20, Meltdown.counter);
        // This save has no mark, so nothing is said.
        Assert.Empty(oracle.oracleBehavior.dialogBox.messages);

        // Restarting the game clears started, and so does ending the session. With the meltdown
        // option off, Start leaves it false.
        host.game.RestartGame();
        Assert.False(Meltdown.started);
        Meltdown.Start(oracle);
        host.game.GetStorySession.saveState.SessionEnded(host.game, true, false);
        Assert.False(Meltdown.started);

        Options.meltdown.Value = false;
        Meltdown.Start(oracle);
        Assert.False(Meltdown.started);
    }
}
