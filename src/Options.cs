/*
 * Defines the mod's settings for the Remix options menu. The constructor binds each setting to a
 * static Configurable<bool> with a default, a description and one tag, and other code reads those
 * statics directly. Initialize lays out a single tab: a title, then three columns of checkboxes
 * grouped inside rectangles, each labelled by its tag and showing its description on hover. Yellow
 * sets apart the two settings whose descriptions warn about crashes or compatibility, and three
 * more are drawn in red.
 */
using Menu.Remix.MixedUI;

using UnityEngine;

namespace Pokéballs;

public class Options : OptionInterface
{
    /// <summary>
    /// These statics are null until an Options instance is constructed, and every construction
    /// rebinds them, so callers read them with ?. and decide for themselves how a null counts.
    /// </summary>
    public static Configurable<bool> enableSoundEffects;
    public static Configurable<bool> openCloseAnimation;
    public static Configurable<bool> acceptAnimation;

    public static Configurable<bool> scavLikes;
    public static Configurable<bool> scavThrows;
    public static Configurable<bool> spawnInTreasury;
    public static Configurable<bool> tameCreatures;
    public static Configurable<bool> catchPlayers;
    public static Configurable<bool> throwIsViolence;
    public static Configurable<bool> heal;
    public static Configurable<bool> revive;
    public static Configurable<bool> meltdown;
    public static Configurable<bool> vanillaTameDiff;
    public static Configurable<bool> alwaysAccept;
    public static Configurable<bool> stealPenalty;
    public static Configurable<bool> tameIncreasesRep;

    public Options()
    {
        // AddCheckbox uses the first tag as the label text, so each binding needs a string as
        // tags[0]; the description doubles as the hover text.
        enableSoundEffects = config.Bind(nameof(enableSoundEffects), true,
            new ConfigurableInfo("Pokéball sound effects.", tags: ["Sound effects"]));
        openCloseAnimation = config.Bind(nameof(openCloseAnimation), true,
            new ConfigurableInfo("Animation when capturing or releasing creature from Pokéball.", tags: ["Capture animation"]));
        acceptAnimation = config.Bind(nameof(acceptAnimation), true,
            new ConfigurableInfo("Animation when creature is deciding if it wants to be captured.", tags: ["Accept animation"]));

        scavLikes = config.Bind(nameof(scavLikes), true,
            new ConfigurableInfo("Scavengers like trading Pokéballs.", tags: ["Scavenger likes"]));
        scavThrows = config.Bind(nameof(scavThrows), true,
           new ConfigurableInfo("Scavengers like throwing Pokéballs as if they were rocks.", tags: ["Scavenger throws"]));
        spawnInTreasury = config.Bind(nameof(spawnInTreasury), true,
            new ConfigurableInfo("60% chance to spawn Pokéballs at a scavenger treasury.", tags: ["Spawn in treasury"]));
        tameCreatures = config.Bind(nameof(tameCreatures), true,
            new ConfigurableInfo("Tame creatures that can be tamed, or increase 'like' value.", tags: ["Tame creatures"]));
        catchPlayers = config.Bind(nameof(catchPlayers), true,
            new ConfigurableInfo("Players can be caught in Pokéballs. Disable to increase mod stability. May crash the game.", tags: ["Catch players"]));
        // Only throwIsViolence, alwaysAccept and tameIncreasesRep default to false; every other
        // setting defaults to true.
        throwIsViolence = config.Bind(nameof(throwIsViolence), false, 
            new ConfigurableInfo("Throwing Pokéballs at creatures results in a lower (global) reputation.", tags: ["Throw is violence"]));
        heal = config.Bind(nameof(heal), true,
            new ConfigurableInfo("Creatures will slowly heal inside of Pokéballs. It takes max 250 seconds (if health was greater than 0).", tags: ["Heal creature"]));
        revive = config.Bind(nameof(revive), true,
            new ConfigurableInfo("Revive dead creatures inside Pokéballs.", tags: ["Revive creature"]));
        meltdown = config.Bind(nameof(meltdown), true,
            new ConfigurableInfo("Custom Oracle object events. Disable to increase mod compatibility.\nOther mods can crash the game if they don't expect a puppet to be removed.", tags: ["Meltdown event"]));
        vanillaTameDiff = config.Bind(nameof(vanillaTameDiff), true,
            new ConfigurableInfo("Use vanilla taming difficulty value if available (Cicada/Squidcada, Lizard, Slugpup). Damaging also changes chance.\nCapture chance will be influenced by global reputation, taming difficulty and if you feed creatures.", tags: ["Use tame difficulty"]));
        alwaysAccept = config.Bind(nameof(alwaysAccept), false,
            new ConfigurableInfo("Creature always accepts a capture.", tags: ["Always accept"]));
        stealPenalty = config.Bind(nameof(stealPenalty), true,
            new ConfigurableInfo("Stealing Pokéballs from scavenger treasuries results in a lower reputation.", tags: ["Steal penalty"]));
        tameIncreasesRep = config.Bind(nameof(tameIncreasesRep), false,
            new ConfigurableInfo("Catching and taming creatures also increases global reputation.", tags: ["Global +rep"]));
    }

    public override void Initialize()
    {
        Color red = new(0.85f, 0.35f, 0.4f);
        Color yellow = new(0.84f, 0.84f, 0.36f);

        // Tabs must be assigned before AddTitle and the Add helpers run, since they all write into
        // Tabs[0].
        base.Initialize();
        this.Tabs = [new OpTab(this, "Options")];
        AddTitle();

        // Layout runs top-down from y 520 in steps of 40, with bottom decremented inside each
        // call: the first two checkboxes land at y 480 and 440.
        float left = 30f;
        float bottom = 520f;
        AddCheckbox(catchPlayers, new Vector2(left, bottom -= 40f), yellow);
        AddCheckbox(meltdown, new Vector2(left, bottom -= 40f), yellow);
        // Each rectangle starts 20 left of and 20 below its group's last checkbox and reaches 25
        // above its top reference: here y 420 up to 525, height 520 − 440 + 25 = 105.
        AddRect(new Vector2(left - 20f, bottom - 20f), new Vector2(180f, 520f - bottom + 25));

        // A step of 90 leaves a gap below the first group: these boxes sit at y 350, 310, 270, 230
        // and 190, and the rectangle measures from 390 (350 + 40), spanning 170 to 395 with height
        // 225.
        AddCheckbox(enableSoundEffects, new Vector2(left, bottom -= 90f));
        AddCheckbox(openCloseAnimation, new Vector2(left, bottom -= 40f));
        AddCheckbox(acceptAnimation, new Vector2(left, bottom -= 40f));
        AddCheckbox(heal, new Vector2(left, bottom -= 40f));
        AddCheckbox(revive, new Vector2(left, bottom -= 40f));
        AddRect(new Vector2(left - 20f, bottom - 20f), new Vector2(180f, 390f - bottom + 25));

        // Each later column moves 200 right and restarts at 520; this one has five boxes from 480
        // down to 320, giving a rectangle of height 225.
        left += 200f;
        bottom = 520f;
        AddCheckbox(tameCreatures, new Vector2(left, bottom -= 40f));
        AddCheckbox(vanillaTameDiff, new Vector2(left, bottom -= 40f));
        AddCheckbox(throwIsViolence, new Vector2(left, bottom -= 40f));
        AddCheckbox(alwaysAccept, new Vector2(left, bottom -= 40f), red);
        AddCheckbox(tameIncreasesRep, new Vector2(left, bottom -= 40f), red);
        AddRect(new Vector2(left - 20f, bottom - 20f), new Vector2(180f, 520f - bottom + 25));

        // The third column has four boxes, 480 down to 360, so its rectangle height is 520 − 360 +
        // 25 = 185.
        left += 200f;
        bottom = 520f;
        AddCheckbox(scavLikes, new Vector2(left, bottom -= 40f));
        AddCheckbox(scavThrows, new Vector2(left, bottom -= 40f));
        AddCheckbox(spawnInTreasury, new Vector2(left, bottom -= 40f));
        AddCheckbox(stealPenalty, new Vector2(left, bottom -= 40f), red);
        AddRect(new Vector2(left - 20f, bottom - 20f), new Vector2(180f, 520f - bottom + 25));
    }

    private void AddTitle()
    {
        OpLabel title = new OpLabel(new Vector2(150f, 560f), new Vector2(300f, 30f), Plugin.ME.Name, bigText: true); // Pokeballs
        OpLabel version = new OpLabel(new Vector2(150f, 540f), new Vector2(300f, 30f), "Version " + Plugin.ME.Version); // x.x.x
        Tabs[0].AddItems(title, version);
    }

    private void AddCheckbox(Configurable<bool> option, Vector2 pos, Color? c = null)
    {
        // Without a color argument, the edge and label use the menu's medium grey.
        c ??= Menu.MenuColorEffect.rgbMediumGrey;
        OpCheckBox box = new OpCheckBox(option, pos) { description = option.info.description, colorEdge = c.Value };
        // The label sits 40 right of and 2 above the box and carries the same description, so
        // hovering over either shows it.
        OpLabel label = new OpLabel(pos.x + 40f, pos.y + 2f, option.info.Tags[0] as string) { description = option.info.description, color = c.Value };
        Tabs[0].AddItems(box, label);
    }

    private void AddKeybinder(Configurable<KeyCode> option, Vector2 pos, Color? c = null)
    {
        c ??= Menu.MenuColorEffect.rgbMediumGrey;
        OpKeyBinder box = new OpKeyBinder(option, pos, new Vector2(100f, 30f), false, OpKeyBinder.BindController.AnyController) { description = option.info.description, colorEdge = c.Value };
        OpLabel label = new OpLabel(pos.x + 100f + 16f, pos.y + 5f, option.info.Tags[0] as string) { description = option.info.description, color = c.Value };
        Tabs[0].AddItems(box, label);
    }

    private void AddRect(Vector2 pos, Vector2 size)
    {
        OpRect rect = new OpRect(pos, size, 0.1f);
        Tabs[0].AddItems(rect);
    }
}
