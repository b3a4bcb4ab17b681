// Stand-in for Rain World's game, sessions, saves, world and rooms (a plain stand-in: no engine is
// rebuilt). A room holds and updates its objects and records the sounds played; each hooked method
// runs its On.* hooks around its own plain body.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RWCustom;
using UnityEngine;

public class RainWorld
{
    /// <summary>
    /// Holds only the FlareBomb shader, while the game loads its whole shader table at startup.
    /// </summary>
    public readonly Dictionary<string, FShader> Shaders = new() { ["FlareBomb"] = new("FlareBomb") };
    public void OnModsInit() => On.RainWorld.Chain_OnModsInit(self => { })(this);
}

public class RainWorldGame
{
    public RainWorld rainWorld;
    public World world;
    public GameSession session;
    public RoomCamera[] cameras = new RoomCamera[0];
    public bool GamePaused, pauseUpdate, processActive = true;
    private int nextID;

    public RainWorldGame(RainWorld rainWorld) => this.rainWorld = rainWorld;
    public bool IsStorySession => session is StoryGameSession;
    public bool IsArenaSession => session is ArenaGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;
    public EntityID GetNewID() => new(-1, ++nextID);

    /// <summary>One tick: every realized room updates, unless the game is paused.</summary>
    public void Update() => On.RainWorldGame.Chain_Update(self =>
    {
        if (!self.GamePaused && !self.pauseUpdate && self.processActive)
            foreach (var room in self.world.activeRooms.ToArray())
                room.Update();
    })(this);

    /// <summary>
    /// Runs only its hooks, while the game's version starts a fresh game process.
    /// </summary>
    public void RestartGame() => On.RainWorldGame.Chain_RestartGame(self => { })(this);
}

public class GameSession
{
    public CreatureCommunities creatureCommunities = new();
}

public class StoryGameSession : GameSession
{
    public SaveState saveState;
    public StoryGameSession(SaveState saveState) => this.saveState = saveState;
}

public class ArenaGameSession : GameSession { }

public class DeathPersistentSaveData
{
    public bool theMark;
}

public class SaveState
{
    public DeathPersistentSaveData deathPersistentSaveData = new();

    /// <summary>
    /// Runs only its hooks, while the game's version writes the cycle's outcome, such as food and
    /// the cycle count, into the save.
    /// </summary>
    public void SessionEnded(RainWorldGame game, bool survived, bool newMalnourished) =>
        On.SaveState.Chain_SessionEnded((self, g, s, m) => { })(this, game, survived, newMalnourished);

    /// <summary>Reads what AbstractPhysicalObject.SaveToString writes; a type registered with
    /// Fisobs is handed to its fisob.</summary>
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString)
    {
        var parts = Regex.Split(objString, "<oA>");
        var id = EntityID.FromString(parts[0]);
        var type = new AbstractPhysicalObject.AbstractObjectType(parts[1], false);
        var pos = WorldCoordinate.FromString(parts[2]);
        var fisob = Fisobs.Core.Content.FisobFor(type);
        if (fisob == null)
            return new AbstractPhysicalObject(world, type, null, pos, id);
        return fisob.Parse(world, new Fisobs.Core.EntitySaveData(type, id, pos, parts.Length > 3 ? parts[3] : ""), null);
    }

    public static string AbstractCreatureToStringStoryWorld(AbstractCreature critter) => CreatureToString(critter, critter.Room?.name);
    public static string AbstractCreatureToStringSingleRoomWorld(AbstractCreature critter) => CreatureToString(critter, critter.pos.room.ToString());

    private static string CreatureToString(AbstractCreature critter, string room) =>
        string.Join("<cA>", critter.creatureTemplate.type, critter.ID, room + "." + critter.pos.abstractNode, critter.state);
}

public struct EntityID
{
    public int spawner, number;
    public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; }
    public override string ToString() => "ID." + spawner + "." + number;
    public static EntityID FromString(string s)
    {
        var p = s.Split('.');
        return new(int.Parse(p[1]), int.Parse(p[2]));
    }
}

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;
    public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
    public IntVector2 Tile => new(x, y);
    public string SaveToString() => room + "." + x + "." + y + "." + abstractNode;
    public override string ToString() => SaveToString();
    public static WorldCoordinate FromString(string s)
    {
        var p = s.Split('.').Select(int.Parse).ToArray();
        return new(p[0], p[1], p[2], p[3]);
    }
}

public class RainCycle
{
    public int timer;
    /// <summary>
    /// A fixed length here, while the game picks each cycle's length at random within a range.
    /// </summary>
    public int cycleLength = 12000;
}

public class World
{
    public RainWorldGame game;
    public AbstractRoom[] abstractRooms;
    public int RegionNumber;
    public RainCycle rainCycle = new();
    public readonly List<Room> activeRooms = new();

    public World(RainWorldGame game, params string[] roomNames)
    {
        this.game = game;
        abstractRooms = roomNames.Select((name, i) => new AbstractRoom(name, i, this)).ToArray();
    }

    /// <summary>
    /// Indexes from zero, while the game first subtracts the world's first room index, because its
    /// room numbers run on from region to region.
    /// </summary>
    public AbstractRoom GetAbstractRoom(int room) => room >= 0 && room < abstractRooms.Length ? abstractRooms[room] : null;
}

public class AbstractRoom
{
    public string name;
    public int index;
    public World world;
    public bool firstTimeRealized;
    public Room realizedRoom;
    public readonly List<AbstractWorldEntity> entities = new();

    public AbstractRoom(string name, int index, World world) { this.name = name; this.index = index; this.world = world; }

    public void AddEntity(AbstractWorldEntity ent)
    {
        if (!entities.Contains(ent))
            entities.Add(ent);
    }

    public void RemoveEntity(AbstractWorldEntity ent) => entities.Remove(ent);

    public Room RealizeRoom(RainWorldGame game)
    {
        realizedRoom = new Room(game, world, this);
        world.activeRooms.Add(realizedRoom);
        return realizedRoom;
    }
}

public class RoomSettings
{
    public class RoomEffect
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }
            public static readonly Type ElectricDeath = new(nameof(ElectricDeath), true);
        }

        public Type type;
        public float amount;
        public RoomEffect(Type type, float amount, bool inherited) { this.type = type; this.amount = amount; }
    }
}

public class RoomRain
{
    public float intensity = 1f;
}

public class ElectricDeath : UpdatableAndDeletable
{
    public RoomSettings.RoomEffect effect;
    public ElectricDeath(RoomSettings.RoomEffect effect, Room room) { this.effect = effect; this.room = room; }
}

/// <summary>A room of tiles 20 units wide, with a solid floor at y 0.</summary>
public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public RoomSettings roomSettings = new();
    public RoomRain roomRain = new();
    public SocialEventRecognizer socialEventRecognizer;
    public readonly List<UpdatableAndDeletable> updateList = new();
    public readonly List<SoundID> playedSounds = new();
    public float gravity = 1f, darkness, lightSourceExposure;

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.world = world;
        this.abstractRoom = abstractRoom;
        socialEventRecognizer = new SocialEventRecognizer();
    }

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        if (!updateList.Contains(obj))
            updateList.Add(obj);
    }

    /// <summary>The object leaves the update list at the room's next update, so a loop over the
    /// list may remove what it finds.</summary>
    public void RemoveObject(UpdatableAndDeletable obj)
    {
        if (obj.room == this)
            obj.room = null;
    }

    public void Update()
    {
        updateList.RemoveAll(o => o.slatedForDeletetion || o.room != this);
        for (int i = 0; i < updateList.Count; i++)
            if (!updateList[i].slatedForDeletetion && updateList[i].room == this)
                updateList[i].Update(false);
    }

    /// <summary>
    /// Both overloads only record the sound ID, while the game passes the sound to the cameras'
    /// sound loops so that it is heard.
    /// </summary>
    public void PlaySound(SoundID soundId, BodyChunk chunk) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) => playedSounds.Add(soundId);
    public Vector2 MiddleOfTile(IntVector2 tile) => new(tile.x * 20f + 10f, tile.y * 20f + 10f);
    public Vector2 MiddleOfTile(WorldCoordinate coord) => MiddleOfTile(coord.Tile);
    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => new(abstractRoom.index, (int)System.Math.Floor(pos.x / 20f), (int)System.Math.Floor(pos.y / 20f), -1);
    public float Darkness(Vector2 pos) => darkness;
    /// <summary>
    /// Returns one room-wide value for every position, while the game sums the light sources near
    /// that position.
    /// </summary>
    public float LightSourceExposure(Vector2 pos) => lightSourceExposure;

    /// <summary>The stand-in has no screen to shake.</summary>
    public void ScreenMovement(Vector2? pos, Vector2 bump, float shake) { }
}

public class PlacedObject { }

public class ScavengerTreasury : UpdatableAndDeletable
{
    public List<AbstractPhysicalObject> property;

    public ScavengerTreasury(Room room, PlacedObject placedObj) =>
        On.ScavengerTreasury.Chain_ctor((self, r, p) => { self.room = r; self.property = new(); })(this, room, placedObj);
}

public class SocialEventRecognizer
{
    public readonly List<(PhysicalObject weapon, Creature thrower, Creature victim, bool hit)> weaponAttacks = new();

    /// <summary>
    /// Only records the attack, while the game turns it into a social event that the creatures
    /// which saw it react to.
    /// </summary>
    public void WeaponAttack(PhysicalObject weapon, Creature thrower, Creature victim, bool hit) =>
        On.SocialEventRecognizer.Chain_WeaponAttack((self, w, t, v, h) => self.weaponAttacks.Add((w, t, v, h)))(this, weapon, thrower, victim, hit);
}

public struct RoomPalette
{
    public Color blackColor;
}

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public class RoomCamera
{
    public Room room;
    public AbstractCreature followAbstractCreature;
    public Vector2 pos;
    public RoomPalette currentPalette = new() { blackColor = Color.black };
    public readonly List<SpriteLeaser> spriteLeasers = new();
    private readonly Dictionary<string, FContainer> containers = new();

    public RoomCamera(Room room) => this.room = room;

    public void MoveCamera(Room newRoom, int camPos) => room = newRoom;

    public FContainer ReturnFContainer(string layerName) =>
        containers.TryGetValue(layerName, out var container) ? container : containers[layerName] = new FContainer();

    /// <summary>One frame: each new drawable of the room gets its sprites and palette, then every
    /// one draws; one whose sprites were cleaned is dropped.</summary>
    public void DrawUpdate(float timeStacker)
    {
        foreach (var obj in room.updateList.Where(o => !o.slatedForDeletetion && o.room == room).OfType<IDrawable>())
            if (!spriteLeasers.Any(s => s.drawableObject == obj))
                spriteLeasers.Add(new SpriteLeaser(obj, this));
        foreach (var sLeaser in spriteLeasers.ToArray())
            sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, pos);
        spriteLeasers.RemoveAll(s => s.deleteMeNextFrame);
    }

    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;
        public bool deleteMeNextFrame;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
            obj.ApplyPalette(this, rCam, rCam.currentPalette);
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            foreach (var sprite in sprites)
                sprite.RemoveFromContainer();
        }
    }
}
