// Stand-in for Rain World's objects (a plain stand-in, no physics engine rebuilt): abstract and
// realized objects, body chunks that fall onto the room's floor, weapons with their thrown and free
// modes and the calls they make on a hit, lights and sparks.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

/// <summary>
/// Objects here move against a flat floor at height zero, not the room's tile geometry. A free
/// chunk falls, settles at y = rad and may bounce. A held chunk is pinned to its first holder. A
/// thrown weapon reports a hit to the object and, for a creature, to the room's social event
/// recognizer. In Rain World itself, chunks collide with the room's terrain tiles, walls and
/// slopes.
/// </summary>
public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
    public virtual void RemoveFromRoom() => room?.RemoveObject(this);
}

public class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;
    public EntityID ID;
    public AbstractRoom Room => world?.GetAbstractRoom(pos.room);
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }
        public static readonly AbstractObjectType Creature = new(nameof(Creature), true), Rock = new(nameof(Rock), true);
    }

    public AbstractObjectType type;
    public PhysicalObject realizedObject;

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        this.type = type;
        this.realizedObject = realizedObject;
        this.pos = pos;
        this.ID = ID;
    }

    /// <summary>The stand-in knows no item of its own to realize.</summary>
    public virtual void Realize() => On.AbstractPhysicalObject.Chain_Realize(self => { })(this);

    public void RealizeInRoom()
    {
        Realize();
        realizedObject?.PlaceInRoom(Room.realizedRoom);
    }

    public string SaveToString(string customData) => string.Join("<oA>", ID, type, pos.SaveToString(), customData);
    public override string ToString() => SaveToString("");
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos, lastPos, vel;
    public float rad, mass;
    public bool goThroughFloors, collideWithTerrain = true, collideWithSlopes = true;
    public int onSlope;
    public IntVector2 ContactPoint;

    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner;
        this.index = index;
        this.pos = lastPos = pos;
        this.rad = rad;
        this.mass = mass;
    }

    public void HardSetPosition(Vector2 newPos)
    {
        pos = lastPos = newPos;
        vel = Vector2.zero;
    }
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public CollisionResult(PhysicalObject obj, BodyChunk chunk) { this.obj = obj; this.chunk = chunk; }
    }
}

public class PhysicalObject : UpdatableAndDeletable
{
    public class BodyChunkConnection { }
    public class Appendage { }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections;
    public List<Creature.Grasp> grabbedBy = new();
    public float airFriction = 1f, gravity = 0.9f, bounce, surfaceFriction, waterFriction, buoyancy;
    public int collisionLayer;
    public bool canBeHitByWeapons;

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) => this.abstractPhysicalObject = abstractPhysicalObject;

    public BodyChunk firstChunk => bodyChunks[0];
    public float EffectiveRoomGravity => room == null ? 1f : room.gravity;
    public void ChangeCollisionLayer(int layer) => collisionLayer = layer;
    public virtual void PickedUp(Creature upPicker) { }
    public virtual void HitByWeapon(Weapon weapon) { }
    public virtual void HitByExplosion(float hitFac, Explosion explosion, int hitChunk) { }
    public virtual void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact) { }

    public void PlaceInRoom(Room placeRoom)
    {
        placeRoom.AddObject(this);
        foreach (var chunk in bodyChunks)
            chunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile));
    }

    /// <summary>A held object goes with its holder; a free one falls, moves and lands on the floor,
    /// bouncing by bounce and rubbing by surfaceFriction. The abstract position follows.</summary>
    public override void Update(bool eu)
    {
        foreach (var chunk in bodyChunks)
        {
            chunk.lastPos = chunk.pos;
            if (grabbedBy.Count > 0)
            {
                chunk.HardSetPosition(grabbedBy[0].grabber.firstChunk.pos);
                continue;
            }
            chunk.vel.y -= gravity;
            chunk.vel *= airFriction;
            chunk.pos += chunk.vel;
            bool firstContact = chunk.ContactPoint.y == 0;
            chunk.ContactPoint = new IntVector2(0, 0);
            float speed = -chunk.vel.y;
            // The floor line y = rad is the only terrain a chunk can meet here; there are no
            // walls, ceilings or slopes, while the game tests every chunk against the room's
            // tiles. Example: with rad 5, pos.y 3 and vel.y -6, the chunk is set to y 5, and since
            // the speed of 6 is above 2, vel.y becomes 6 × bounce.
            bool impact = chunk.collideWithTerrain && chunk.pos.y < chunk.rad;
            if (impact)
            {
                chunk.pos.y = chunk.rad;
                chunk.ContactPoint = new IntVector2(0, -1);
                chunk.vel.y = speed > 2f ? speed * bounce : 0f;
                chunk.vel.x *= 1f - surfaceFriction;
            }
            if (chunk.index == 0 && room != null)
                abstractPhysicalObject.pos = room.GetWorldCoordinate(chunk.pos);
            if (impact)
                TerrainImpact(chunk.index, chunk.ContactPoint, speed, firstContact);
        }
    }
}

public abstract class Weapon : PhysicalObject, IDrawable
{
    public enum Mode { Free, Thrown }

    public Mode mode;
    public Creature thrownBy;
    public Vector2 rotation = new(0f, 1f), lastRotation = new(0f, 1f), tailPos;
    public float rotationSpeed;
    public bool doNotTumbleAtLowSpeed;
    public int blink;
    public Color blinkColor = Color.white;

    public Weapon(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) { }

    public virtual bool HeavyWeapon => false;

    /// <summary>A thrown weapon hits the nearest other object its path passes through this tick,
    /// and is free once it lies on the floor.</summary>
    public override void Update(bool eu)
    {
        lastRotation = rotation;
        base.Update(eu);
        if (mode != Mode.Thrown || room == null)
            return;
        Vector2 from = firstChunk.lastPos, path = firstChunk.pos - from;
        // A hit is found only by testing chunk circles along the straight step from lastPos to
        // pos, across every other object in the room's update list, and terrain is never struck.
        // In the game, a thrown weapon can also hit walls and floors.
        var hit = room.updateList.OfType<PhysicalObject>()
            .Where(o => o != this && o != thrownBy && o.room == room && !o.slatedForDeletetion)
            .SelectMany(o => o.bodyChunks)
            .Where(c => Vector2.Distance(from + path * (path.magnitude > 0f ? Mathf.Clamp01(Vector2.Dot(c.pos - from, path) / Vector2.Dot(path, path)) : 0f), c.pos) < c.rad + firstChunk.rad)
            .OrderBy(c => Vector2.Distance(from, c.pos))
            .FirstOrDefault();
        if (hit != null)
            HitSomething(new SharedPhysics.CollisionResult(hit.owner, hit), eu);
        else if (firstChunk.ContactPoint.y != 0)
            ChangeMode(Mode.Free);
    }

    public virtual void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
    {
        this.thrownBy = thrownBy;
        firstChunk.HardSetPosition(thrownPos);
        firstChunk.vel = throwDir.ToVector2() * 40f * frc;
        ChangeMode(Mode.Thrown);
    }

    /// <summary>A creature hit is reported as an attack, the object hit is told, and the weapon
    /// falls out of its throw with a small bounce back.</summary>
    public virtual bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        if (result.obj == null)
            return false;
        if (result.obj is Creature victim)
            room?.socialEventRecognizer.WeaponAttack(this, thrownBy, victim, true);
        result.obj.HitByWeapon(this);
        ChangeMode(Mode.Free);
        firstChunk.vel *= -0.2f;
        return true;
    }

    public virtual void HitSomethingWithoutStopping(PhysicalObject obj, BodyChunk chunk, Appendage appendage) { }

    public virtual void WeaponDeflect(Vector2 inbetweenPos, Vector2 deflectDir, float bounceSpeed)
    {
        firstChunk.vel = deflectDir * bounceSpeed;
        ChangeMode(Mode.Free);
    }

    public virtual void ChangeMode(Mode newMode) => mode = newMode;

    public abstract void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    public abstract void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    public abstract void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    public abstract void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public class Explosion : UpdatableAndDeletable { }

public class LightSource : UpdatableAndDeletable
{
    public Vector2 pos, setPos;
    public float rad, setRad, alpha, setAlpha;
    public Color color;
    public bool flat;

    /// <summary>
    /// The environmentalLight and tiedToObject arguments are ignored here, and rad and alpha start
    /// at 0, whereas the game's LightSource keeps the object it is tied to.
    /// </summary>
    public LightSource(Vector2 initPos, bool environmentalLight, Color color, UpdatableAndDeletable tiedToObject)
    {
        pos = setPos = initPos;
        this.color = color;
    }

    public void HardSetPos(Vector2 pos) => this.pos = setPos = pos;
}

public class Spark : UpdatableAndDeletable
{
    public Vector2 pos, vel;
    public Color color;
    private int life;

    public Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLife, int exceptionalLife)
    {
        this.pos = pos;
        this.vel = vel;
        this.color = color;
        life = standardLife;
    }

    public override void Update(bool eu)
    {
        pos += vel;
        if (--life <= 0)
            Destroy();
    }
}
