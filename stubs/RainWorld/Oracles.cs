// Stand-in for Rain World's oracles and their conversations, with the MoreSlugcats DLC's oracle
// behaviours, displays and creature types (a plain stand-in: a behaviour only shows lines).
using System.Collections.Generic;

/// <summary>
/// Oracles and conversations here only collect text: dialogue goes into DialogBox.messages and
/// conversation lines into events. Translate hands back its argument unchanged, whereas the game
/// looks the text up for the current language. An oracle is a single chunk with no gravity.
/// </summary>
public class Oracle : PhysicalObject
{
    public class OracleID : ExtEnum<OracleID>
    {
        public OracleID(string value, bool register = false) : base(value, register) { }
        public static readonly OracleID SS = new(nameof(SS), true), SL = new(nameof(SL), true);
    }

    public OracleID ID;
    public OracleBehavior oracleBehavior;

    /// <summary>An oracle floats: it has no gravity.</summary>
    public Oracle(AbstractPhysicalObject abstractPhysicalObject, OracleID ID) : base(abstractPhysicalObject)
    {
        this.ID = ID;
        bodyChunks = new[] { new BodyChunk(this, 0, default, 10f, 1f) };
        gravity = 0f;
    }
}

public class DialogBox
{
    public readonly List<string> messages = new();

    public void Interrupt(string text, int extraLinger)
    {
        messages.Clear();
        messages.Add(text);
    }
}

public class OracleBehavior
{
    public Oracle oracle;
    public DialogBox dialogBox = new();
    public OracleBehavior(Oracle oracle) => this.oracle = oracle;
    public string Translate(string s) => s;
}

public class Conversation
{
    public class ID : ExtEnum<ID>
    {
        public ID(string value, bool register = false) : base(value, register) { }
        public static readonly ID Moon_Misc_Item = new(nameof(Moon_Misc_Item), true);
    }

    public ID id;
    public readonly List<TextEvent> events = new();
    public bool slatedForDeletion;

    public Conversation(ID id) => this.id = id;
    public string Translate(string s) => s;
    public void Destroy() => slatedForDeletion = true;

    public class TextEvent
    {
        public Conversation owner;
        public int initialWait, textLinger;
        public string text;
        public TextEvent(Conversation owner, int initialWait, string text, int textLinger) { this.owner = owner; this.initialWait = initialWait; this.text = text; this.textLinger = textLinger; }
    }
}

public class SLOracleBehaviorHasMark : OracleBehavior
{
    public class MiscItemType : ExtEnum<MiscItemType>
    {
        public MiscItemType(string value, bool register = false) : base(value, register) { }
        public static readonly MiscItemType NA = new(nameof(NA), true);
    }

    public SLOracleBehaviorHasMark(Oracle oracle) : base(oracle) { }

    /// <summary>The stand-in's Moon knows no item of the game.</summary>
    public MiscItemType TypeOfMiscItem(PhysicalObject testItem) => On.SLOracleBehaviorHasMark.Chain_TypeOfMiscItem((self, item) => MiscItemType.NA)(this, testItem);

    public class MoonConversation : Conversation
    {
        public MiscItemType describeItem;

        public MoonConversation(ID id, OracleBehavior oracleBehavior, MiscItemType describeItem) : base(id)
        {
            this.describeItem = describeItem;
            AddEvents();
        }

        /// <summary>The stand-in's Moon has nothing of her own to say.</summary>
        public void AddEvents() => On.SLOracleBehaviorHasMark.MoonConversation.Chain_AddEvents(self => { })(this);
    }
}

namespace MoreSlugcats
{
    public class SSOracleRotBehavior : OracleBehavior
    {
        public Conversation conversation;
        public SSOracleRotBehavior(Oracle oracle) : base(oracle) { }
    }

    public class CLOracleBehavior : OracleBehavior
    {
        public CLOracleBehavior(Oracle oracle) : base(oracle) { }
    }

    public class OraclePanicDisplay : UpdatableAndDeletable { }

    public class OracleBotResync : UpdatableAndDeletable { }

    public static class MoreSlugcatsEnums
    {
        public static class CreatureTemplateType
        {
            public static readonly CreatureTemplate.Type MirosVulture = new(nameof(MirosVulture), true),
                SpitLizard = new(nameof(SpitLizard), true), EelLizard = new(nameof(EelLizard), true),
                MotherSpider = new(nameof(MotherSpider), true), TerrorLongLegs = new(nameof(TerrorLongLegs), true),
                AquaCenti = new(nameof(AquaCenti), true), HunterDaddy = new(nameof(HunterDaddy), true), FireBug = new(nameof(FireBug), true),
                StowawayBug = new(nameof(StowawayBug), true), ScavengerElite = new(nameof(ScavengerElite), true),
                ScavengerKing = new(nameof(ScavengerKing), true), Inspector = new(nameof(Inspector), true), Yeek = new(nameof(Yeek), true),
                BigJelly = new(nameof(BigJelly), true), SlugNPC = new(nameof(SlugNPC), true), JungleLeech = new(nameof(JungleLeech), true),
                ZoopLizard = new(nameof(ZoopLizard), true), TrainLizard = new(nameof(TrainLizard), true);
        }
    }
}
