using System;
using System.IO;
using Pokéballs;
using RWCustom;
using Xunit;

// The plug-in keeps static state, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pokeballs.Tests;

/// <summary>Does the host's part for a test: the plug-in enabled as BepInEx does it, the mods
/// initialised (fresh options at their defaults), and a story game with a realized room.</summary>
internal sealed class Host
{
    public static readonly Plugin Plugin = new();
    public readonly RainWorldGame game;
    public readonly Room room;

    public Host(bool story = true)
    {
        Plugin.OnEnable();
        Meltdown.Reset();
        UnityEngine.Random.InitState(7);
        game = new RainWorldGame(new RainWorld());
        game.rainWorld.OnModsInit();
        game.world = new World(game, "SU_A01", "SU_A02");
        game.session = story ? new StoryGameSession(new SaveState()) : new ArenaGameSession();
        room = game.world.abstractRooms[0].RealizeRoom(game);
    }

    public AbstractCreature Spawn(CreatureTemplate.Type type, int x)
    {
        var creature = new AbstractCreature(game.world, StaticWorld.GetCreatureTemplate(type), null, new WorldCoordinate(0, x, 0, -1), game.GetNewID());
        room.abstractRoom.AddEntity(creature);
        creature.RealizeInRoom();
        return creature;
    }

    public Player Slugcat(int x = 2) => (Player)Spawn(CreatureTemplate.Type.Slugcat, x).realizedCreature;

    public Pokeball Ball(int x = 2, PokeballAbstract.Type type = PokeballAbstract.Type.Pokeball)
    {
        var ball = new PokeballAbstract(game.world, new WorldCoordinate(0, x, 0, -1), game.GetNewID(), type);
        room.abstractRoom.AddEntity(ball);
        ball.RealizeInRoom();
        return (Pokeball)ball.realizedObject;
    }

    /// <summary>The slugcat picks the ball up and throws it: right, or down with down.</summary>
    public void Throw(Player slugcat, Weapon ball, bool down = false)
    {
        slugcat.Grab(ball, 0);
        slugcat.throwDirection = down ? new IntVector2(0, -1) : new IntVector2(1, 0);
        slugcat.ThrowObject(0, false);
    }

    public void Run(int ticks)
    {
        for (int i = 0; i < ticks; i++)
            game.Update();
    }

    public static string Log(Action action)
    {
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}
