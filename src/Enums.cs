/*
 * Creates the mod's four sound IDs and one oracle item type as named extended-enum values when the
 * plugin enables, and removes them when it disables; the hooks compare game values against these
 * static fields, so they must be registered before the hooks run.
 */
using UnityEngine;

namespace Pokéballs;

public class Enums
{
    public static SoundID PokeballOpening;
    public static SoundID PokeballClosing;
    public static SoundID PokeballCaptured;
    public static SoundID PokeballWobble;
    public static SLOracleBehaviorHasMark.MiscItemType PokeballMoonReaction;

    public static void RegisterValues()
    {
        // Each value is registered under its own field name through nameof, so the string key and
        // the field always match.
        PokeballOpening = new(nameof(PokeballOpening), true);
        PokeballClosing = new(nameof(PokeballClosing), true);
        PokeballCaptured = new(nameof(PokeballCaptured), true);
        PokeballWobble = new(nameof(PokeballWobble), true);

        PokeballMoonReaction = new(nameof(PokeballMoonReaction), true);
    }

    public static void UnregisterValues()
    {
        // The null checks and the nulling afterwards make a repeat call, or a call before
        // registration, do nothing.
        if (PokeballOpening != null)
        {
            PokeballOpening.Unregister();
            PokeballOpening = null;
        }
        if (PokeballClosing != null)
        {
            PokeballClosing.Unregister();
            PokeballClosing = null;
        }
        if (PokeballCaptured != null)
        {
            PokeballCaptured.Unregister();
            PokeballCaptured = null;
        }
        if (PokeballWobble != null)
        {
            PokeballWobble.Unregister();
            PokeballWobble = null;
        }
        if (PokeballMoonReaction != null)
        {
            PokeballMoonReaction.Unregister();
            PokeballMoonReaction = null;
        }
    }
}
