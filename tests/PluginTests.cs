/*
 * Tests a mod plugin through a host harness: enabling and disabling it, mod initialisation and its
 * atlas load, and the options page it builds. Every test starts by constructing a Host and uses
 * the static Host.Plugin. Tests that change shared state put it back before they return.
 * HookCounts reads hook subscriber counts by reflection, so the first test can compare them
 * against fixed expected arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Menu.Remix.MixedUI;
using Pokéballs;
using UnityEngine;
using Xunit;

namespace Pokeballs.Tests;

public class PluginTests
{
    /// <summary>How many times each of the game's hooked methods has each hook added.</summary>
    private static int[] HookCounts() => typeof(On.Player).Assembly.GetTypes()
        .Where(t => t.Namespace == "On")
        .SelectMany(t => t.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.FieldType.Name.StartsWith("hook_")))
        .Select(f => ((Delegate)f.GetValue(null))?.GetInvocationList().Length ?? 0)
        .ToArray();

    [Fact]
    public void Enabling_registers_content_and_every_hook_once_and_disabling_takes_them_off()
    {
        var host = new Host();
        var log = Host.Log(() =>
        {
            // Disabling first clears whatever was left on. The two enables that follow then check
            // that a repeated enable neither logs a second time nor adds any hook twice.
            Host.Plugin.OnDisable();
            Host.Plugin.OnEnable();
            Host.Plugin.OnEnable();
        });

        Assert.Single(Regex.Matches(log, "OnEnable called"));
        Assert.Contains("[Info   :Pokéballs] OnEnable called", log);
        Assert.Equal(("drasavan.pokeballs", "Pokéballs", "0.2.6"), (Host.Plugin.GUID, Host.Plugin.Name, Host.Plugin.Version));
        // Eleven hook fields, each with exactly one subscriber; a double registration would show
        // up as 2.
        Assert.Equal(Enumerable.Repeat(1, 11), HookCounts());
        Assert.NotEqual(-1, new SoundID("PokeballWobble").Index);
        Assert.NotEqual(-1, new SLOracleBehaviorHasMark.MiscItemType("PokeballMoonReaction").Index);
        Assert.NotNull(Fisobs.Core.Content.FisobFor(new AbstractPhysicalObject.AbstractObjectType("Pokeball")));

        // The ball and slugcat are made while the plugin is enabled, then used after disabling to
        // show that the game's own behaviour returns.
        var ball = host.Ball();
        var slugcat = host.Slugcat();
        Assert.Contains("[Info   :Pokéballs] OnDisable called", Host.Log(Host.Plugin.OnDisable));
        Assert.Equal(Enumerable.Repeat(0, 11), HookCounts());
        Assert.Equal(-1, new SoundID("PokeballWobble").Index);
        Assert.Equal(-1, new SLOracleBehaviorHasMark.MiscItemType("PokeballMoonReaction").Index);
        // The game's methods run their own bodies only.
        Assert.False(slugcat.CanBeSwallowed(ball));
        Assert.Equal(SLOracleBehaviorHasMark.MiscItemType.NA, new SLOracleBehaviorHasMark(null).TypeOfMiscItem(ball));
        // The plugin is shared, so it is re-enabled to leave later tests with it on.
        Host.Plugin.OnEnable();
    }

    [Fact]
    public void Mod_init_registers_the_options_page_and_loads_the_atlas()
    {
        new Host();

        // Constructing the host alone is enough for the options page to be registered and the
        // atlas elements to be loaded.
        Assert.IsType<Options>(MachineConnector.GetRegisteredOI("drasavan.pokeballs"));
        foreach (var grade in new[] { "Pokeball", "Greatball", "Masterball" })
            Assert.Equal("pokeballs" + grade, new FSprite("pokeballs" + grade).elementName);
    }

    [Fact]
    public void A_failed_atlas_load_is_logged_not_thrown()
    {
        new Host();
        var atlas = Path.Combine(AppContext.BaseDirectory, "sprites", "pokeballs.txt");
        // Hiding the atlas file makes the sprite load fail; finally moves it back so other tests
        // still find it.
        File.Move(atlas, atlas + ".away");
        try
        {
            var log = Host.Log(new RainWorld().OnModsInit);
            Assert.Contains("[Error  :Pokéballs] LoadSprites exception", log);
        }
        finally
        {
            File.Move(atlas + ".away", atlas);
        }
    }

    [Fact]
    public void The_options_page_shows_every_option_bound_and_labelled()
    {
        new Host();
        var page = MachineConnector.GetRegisteredOI("drasavan.pokeballs");
        page.Initialize();

        var tab = Assert.Single(page.Tabs);
        var labels = tab.items.OfType<OpLabel>().ToList();
        var boxes = tab.items.OfType<OpCheckBox>().ToList();
        // The first two labels are the title, in big text, and the version; the remaining labels
        // pair one-to-one, in order, with the check boxes.
        Assert.Equal(("Pokéballs", true, "Version 0.2.6"), (labels[0].text, labels[0].bigText, labels[1].text));
        Assert.Equal(new[] { "Catch players", "Meltdown event", "Sound effects", "Capture animation", "Accept animation",
            "Heal creature", "Revive creature", "Tame creatures", "Use tame difficulty", "Throw is violence", "Always accept",
            "Global +rep", "Scavenger likes", "Scavenger throws", "Spawn in treasury", "Steal penalty" }, labels.Skip(2).Select(l => l.text));
        Assert.Equal(new[] { Options.catchPlayers, Options.meltdown, Options.enableSoundEffects, Options.openCloseAnimation,
            Options.acceptAnimation, Options.heal, Options.revive, Options.tameCreatures, Options.vanillaTameDiff, Options.throwIsViolence,
            Options.alwaysAccept, Options.tameIncreasesRep, Options.scavLikes, Options.scavThrows, Options.spawnInTreasury,
            Options.stealPenalty }, boxes.Select(b => b.cfgEntry));
        Assert.All(boxes, b => Assert.Equal(b.cfgEntry.info.description, b.description));
        Assert.Equal(4, tab.items.OfType<OpRect>().Count());

        Color yellow = new(0.84f, 0.84f, 0.36f), red = new(0.85f, 0.35f, 0.4f), grey = Menu.MenuColorEffect.rgbMediumGrey;
        // Catch players and Meltdown have yellow edges; Always accept, Global +rep and Steal
        // penalty have red ones; all the others are medium grey.
        Assert.Equal(new[] { yellow, yellow, grey, grey, grey, grey, grey, grey, grey, grey, red, red, grey, grey, grey, red }, boxes.Select(b => b.colorEdge));
        // Each option's label takes the same colour as its box's edge.
        Assert.Equal(boxes.Select(b => b.colorEdge), labels.Skip(2).Select(l => l.color));
    }
}
