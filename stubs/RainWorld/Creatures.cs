// Stand-in for Rain World's creatures (a plain stand-in, no AI or body rebuilt): templates and
// states, an abstract creature realized in its room as a Creature, or as a Player for a slugcat,
// lizards with an AI, friend tracker and relationship tracking, social memory and communities.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using RWCustom;
using UnityEngine;

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }

        // The MoreSlugcats types are known as soon as any type is.
        static Type() => RuntimeHelpers.RunClassConstructor(typeof(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType).TypeHandle);

        public static readonly Type Slugcat = new(nameof(Slugcat), true), PinkLizard = new(nameof(PinkLizard), true),
            GreenLizard = new(nameof(GreenLizard), true), BlueLizard = new(nameof(BlueLizard), true),
            YellowLizard = new(nameof(YellowLizard), true), WhiteLizard = new(nameof(WhiteLizard), true),
            RedLizard = new(nameof(RedLizard), true), BlackLizard = new(nameof(BlackLizard), true),
            Salamander = new(nameof(Salamander), true), CyanLizard = new(nameof(CyanLizard), true), Fly = new(nameof(Fly), true),
            Leech = new(nameof(Leech), true), SeaLeech = new(nameof(SeaLeech), true), Snail = new(nameof(Snail), true),
            Vulture = new(nameof(Vulture), true), GarbageWorm = new(nameof(GarbageWorm), true),
            LanternMouse = new(nameof(LanternMouse), true), CicadaA = new(nameof(CicadaA), true), CicadaB = new(nameof(CicadaB), true),
            Spider = new(nameof(Spider), true), JetFish = new(nameof(JetFish), true), BigEel = new(nameof(BigEel), true),
            Deer = new(nameof(Deer), true), TubeWorm = new(nameof(TubeWorm), true), DaddyLongLegs = new(nameof(DaddyLongLegs), true),
            BrotherLongLegs = new(nameof(BrotherLongLegs), true), TentaclePlant = new(nameof(TentaclePlant), true),
            PoleMimic = new(nameof(PoleMimic), true), MirosBird = new(nameof(MirosBird), true), TempleGuard = new(nameof(TempleGuard), true),
            Centipede = new(nameof(Centipede), true), RedCentipede = new(nameof(RedCentipede), true), Centiwing = new(nameof(Centiwing), true),
            SmallCentipede = new(nameof(SmallCentipede), true), Scavenger = new(nameof(Scavenger), true), Overseer = new(nameof(Overseer), true),
            VultureGrub = new(nameof(VultureGrub), true), EggBug = new(nameof(EggBug), true), BigSpider = new(nameof(BigSpider), true),
            SpitterSpider = new(nameof(SpitterSpider), true), SmallNeedleWorm = new(nameof(SmallNeedleWorm), true),
            BigNeedleWorm = new(nameof(BigNeedleWorm), true), DropBug = new(nameof(DropBug), true), KingVulture = new(nameof(KingVulture), true),
            Hazer = new(nameof(Hazer), true);
    }

    public Type type;
    public bool smallCreature;
    public CreatureCommunities.CommunityID communityID;

    /// <summary>The stand-in's lizards are the types named ...Lizard and the Salamander.</summary>
    public CreatureTemplate(Type type)
    {
        this.type = type;
        communityID = type.value.EndsWith("Lizard") || type == Type.Salamander ? CreatureCommunities.CommunityID.Lizards : CreatureCommunities.CommunityID.All;
    }
}

public static class StaticWorld
{
    private static readonly Dictionary<string, CreatureTemplate> templates = new();

    /// <summary>
    /// Builds a template the first time a type is asked for and caches it by name, while the game
    /// reads a table filled once at startup and indexed by the type's Index.
    /// </summary>
    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type) =>
        templates.TryGetValue(type.value, out var template) ? template : templates[type.value] = new CreatureTemplate(type);
}

public class CreatureCommunities
{
    public class CommunityID : ExtEnum<CommunityID>
    {
        public CommunityID(string value, bool register = false) : base(value, register) { }
        public static readonly CommunityID All = new(nameof(All), true), Lizards = new(nameof(Lizards), true);
    }

    private readonly Dictionary<(CommunityID, int, int), float> playerOpinions = new();

    public float LikeOfPlayer(CommunityID commID, int region, int playerNumber) =>
        playerOpinions.TryGetValue((commID, region, playerNumber), out var like) ? like : 0f;

    /// <summary>Moves the community's like of the player in that region, within -1..1; the stand-in
    /// spreads nothing to other regions or communities.</summary>
    public void InfluenceLikeOfPlayer(CommunityID commID, int region, int playerNumber, float influence, float interRegionBleed, float interCommunityBleed) =>
        playerOpinions[(commID, region, playerNumber)] = Mathf.Clamp(LikeOfPlayer(commID, region, playerNumber) + influence, -1f, 1f);
}

public class SocialMemory
{
    public readonly List<Relationship> relationShips = new();

    public Relationship GetOrInitiateRelationship(EntityID subjectID)
    {
        var relationship = relationShips.FirstOrDefault(r => r.subjectID.Equals(subjectID));
        if (relationship == null)
            relationShips.Add(relationship = new Relationship(subjectID));
        return relationship;
    }

    public class Relationship
    {
        public EntityID subjectID;
        public float like, tempLike, know;
        public Relationship(EntityID subjectID) => this.subjectID = subjectID;
        public void InfluenceLike(float influence) => like = Mathf.Clamp(like + influence, -1f, 1f);
        public void InfluenceTempLike(float influence) => tempLike = Mathf.Clamp(tempLike + influence, -1f, 1f);
        public void InfluenceKnow(float influence) => know = Mathf.Clamp01(know + influence);
    }
}

/// <summary>Saved as its parts joined by &lt;cB&gt;: "Dead" for a dead creature.</summary>
public class CreatureState
{
    public bool alive = true;
    public SocialMemory socialMemory = new();
    public bool dead => !alive;
    protected virtual IEnumerable<string> SaveParts() => alive ? new string[0] : new[] { "Dead" };
    public override string ToString() => string.Join("<cB>", SaveParts());
    public virtual void LoadFromString(string[] parts) => alive = !parts.Contains("Dead");
}

public class HealthState : CreatureState
{
    public float health = 1f;
    protected override IEnumerable<string> SaveParts() => base.SaveParts().Append("HP:" + health.ToString(CultureInfo.InvariantCulture));

    public override void LoadFromString(string[] parts)
    {
        base.LoadFromString(parts);
        foreach (var part in parts.Where(p => p.StartsWith("HP:")))
            health = float.Parse(part.Substring(3), CultureInfo.InvariantCulture);
    }
}

public class PlayerState : CreatureState
{
    public int playerNumber;
    public string swallowedItem;
    public PlayerState(int playerNumber) => this.playerNumber = playerNumber;
}

public class AbstractCreatureAI
{
    public World world;
    public ArtificialIntelligence RealAI;
    public AbstractCreatureAI(World world) => this.world = world;
    public void NewWorld(World newWorld) => world = newWorld;
}

public class ArtificialIntelligence
{
    public AbstractCreature creature;
    public FriendTracker friendTracker;
    public ArtificialIntelligence(AbstractCreature creature, World world) => this.creature = creature;
}

public interface IUseARelationshipTracker { }

public class FriendTracker
{
    public interface IHaveFriendTracker { }

    public Creature friend;
    public SocialMemory.Relationship friendRel;
    public float tamingDifficlty;
}

public class LizardAI : ArtificialIntelligence, IUseARelationshipTracker, FriendTracker.IHaveFriendTracker
{
    public LizardAI(AbstractCreature creature, World world) : base(creature, world) => friendTracker = new FriendTracker();

    /// <summary>
    /// The base body only moves this lizard's remembered like of the player, while the game's
    /// version also shifts the lizard community's standing of that player.
    /// </summary>
    public void LizardPlayerRelationChange(float change, AbstractCreature player) => On.LizardAI.Chain_LizardPlayerRelationChange(
        (self, c, p) => self.creature.state.socialMemory.GetOrInitiateRelationship(p.ID).InfluenceLike(c))(this, change, player);
}

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state;
    public AbstractCreatureAI abstractAI;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
        : base(world, AbstractObjectType.Creature, realizedCreature, pos, ID)
    {
        this.creatureTemplate = creatureTemplate;
        var type = creatureTemplate.type;
        state = type == CreatureTemplate.Type.Slugcat || type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC
            ? new PlayerState(0) : new HealthState();
        if (creatureTemplate.communityID == CreatureCommunities.CommunityID.Lizards)
            abstractAI = new AbstractCreatureAI(world);
    }

    public Creature realizedCreature => realizedObject as Creature;

    public bool FollowedByCamera(int cameraNumber) => world?.game?.cameras[cameraNumber]?.followAbstractCreature == this;

    public override void Realize()
    {
        if (realizedObject != null)
            return;
        // Every creature that is not a player becomes a plain Creature with one body chunk, while
        // the game builds the class its template names, such as Lizard.
        realizedObject = state is PlayerState ? new Player(this, world) : new Creature(this, world);
        if (abstractAI != null)
            abstractAI.RealAI = new LizardAI(this, world);
    }

    public void Abstractize(WorldCoordinate coord)
    {
        realizedObject?.RemoveFromRoom();
        realizedObject = null;
        if (abstractAI != null)
            abstractAI.RealAI = null;
        pos = coord;
    }

    /// <summary>The stand-in's creatures carry no spawn flags.</summary>
    public void setCustomFlags() { }
}

public class Creature : PhysicalObject
{
    public Grasp[] grasps = new Grasp[2];
    public Color shortcutColor = Color.white;

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature) =>
        bodyChunks = new[] { new BodyChunk(this, 0, default, 10f, 1f) };

    public AbstractCreature abstractCreature => abstractPhysicalObject as AbstractCreature;
    public virtual Color ShortCutColor() => shortcutColor;

    public void Grab(PhysicalObject obj, int graspUsed)
    {
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
        obj.grabbedBy.Add(grasps[graspUsed]);
        obj.PickedUp(this);
    }

    public void LoseAllGrasps()
    {
        foreach (var grasp in grasps.Where(g => g != null).ToArray())
            grasp.Release();
    }

    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed;
        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed) { this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; }

        public void Release()
        {
            grabbed.grabbedBy.Remove(this);
            grabber.grasps[graspUsed] = null;
        }
    }
}

public class Player : Creature
{
    public enum ObjectGrabability { CantGrab, OneHand }

    public AbstractPhysicalObject objectInStomach;
    public SlugOnBack slugOnBack;
    public Player onBack;
    public IntVector2 throwDirection = new(1, 0);

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }

    public PlayerState playerState => abstractCreature.state as PlayerState;
    public bool isNPC => abstractCreature.creatureTemplate.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC;

    /// <summary>The stand-in knows no item of the game that can be swallowed.</summary>
    public bool CanBeSwallowed(PhysicalObject testObj) => On.Player.Chain_CanBeSwallowed((self, obj) => false)(this, testObj);

    public void ThrowObject(int grasp, bool eu)
    {
        // Anything held that is not a Weapon stays in the hand here, while the game's Player also
        // throws or tosses other objects.
        if (grasps[grasp]?.grabbed is not Weapon weapon)
            return;
        grasps[grasp].Release();
        weapon.Thrown(this, firstChunk.pos, null, throwDirection, 1f, eu);
    }

    public class SlugOnBack
    {
        public Player slugcat;

        public void DropSlug()
        {
            if (slugcat != null)
                slugcat.onBack = null;
            slugcat = null;
        }
    }
}

public class Scavenger : Creature
{
    public Scavenger(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }
}
