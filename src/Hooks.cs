/*
 * Attaches the mod's behavior to the game through On hooks: Apply subscribes every handler and
 * Unapply removes the same set, so each handler added needs a matching removal. System hooks build
 * the options menu and load sprites at mod init, clear the static Meltdown state when a session
 * ends or the game restarts, and advance Meltdown on each running frame. The remaining handlers
 * let the ball be swallowed, give it an oracle reaction, seed scavenger treasuries with balls,
 * keep thrown balls out of attack tracking by default, and realize plain abstract objects of the
 * ball type as Pokeball objects.
 */
using System.Linq;

using UnityEngine;

namespace Pokéballs;

internal class Hooks
{
    public static void Apply()
    {
        // system hooks
        On.RainWorld.OnModsInit += RainWorldOnModsInitHook;
        On.SaveState.SessionEnded += SaveStateSessionEndedHook;
        On.RainWorldGame.RestartGame += RainWorldGameRestartGameHook;
        On.RainWorldGame.Update += RainWorldGameUpdateHook;

        // execution hooks
        On.Player.CanBeSwallowed += PlayerCanBeSwallowedHook;
        On.SLOracleBehaviorHasMark.MoonConversation.AddEvents += SLOracleBehaviorHasMarkMoonConversationAddEventsHook;
        On.SLOracleBehaviorHasMark.TypeOfMiscItem += SLOracleBehaviorHasMarkTypeOfMiscItemHook;
        On.ScavengerTreasury.ctor += ScavengerTreasuryCtorHook;
        On.SocialEventRecognizer.WeaponAttack += SocialEventRecognizerWeaponAttackHook;
        On.LizardAI.LizardPlayerRelationChange += LizardAILizardPlayerRelationChangeHook;

        // patch hooks
        On.AbstractPhysicalObject.Realize += AbstractPhysicalObjectRealizeHook;
    }

    public static void Unapply()
    {
        // system hooks
        On.RainWorld.OnModsInit -= RainWorldOnModsInitHook;
        On.SaveState.SessionEnded -= SaveStateSessionEndedHook;
        On.RainWorldGame.RestartGame -= RainWorldGameRestartGameHook;
        On.RainWorldGame.Update -= RainWorldGameUpdateHook;

        // execution hooks
        On.Player.CanBeSwallowed -= PlayerCanBeSwallowedHook;
        On.SLOracleBehaviorHasMark.MoonConversation.AddEvents -= SLOracleBehaviorHasMarkMoonConversationAddEventsHook;
        On.SLOracleBehaviorHasMark.TypeOfMiscItem -= SLOracleBehaviorHasMarkTypeOfMiscItemHook;
        On.ScavengerTreasury.ctor -= ScavengerTreasuryCtorHook;
        On.SocialEventRecognizer.WeaponAttack -= SocialEventRecognizerWeaponAttackHook;
        On.LizardAI.LizardPlayerRelationChange -= LizardAILizardPlayerRelationChangeHook;

        // patch hooks
        On.AbstractPhysicalObject.Realize -= AbstractPhysicalObjectRealizeHook;
    }
    #region system
    private static void RainWorldOnModsInitHook(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        orig(self);
        // Constructing Options fills its static configurables; before this they are null, which is
        // why the handlers below read them through ?. and each decides how a null counts.
        MachineConnector.SetRegisteredOI(Plugin.ME.GUID, new Options());
        Pokeball.LoadSprites();
    }

    private static void SaveStateSessionEndedHook(On.SaveState.orig_SessionEnded orig, SaveState self, RainWorldGame game, bool survived, bool newMalnourished)
    {
        orig(self, game, survived, newMalnourished);
        // Meltdown keeps its state in static fields, so it is cleared here to keep an event from
        // carrying into the next session; the restart hook below does the same.
        Meltdown.Reset();
    }

    private static void RainWorldGameRestartGameHook(On.RainWorldGame.orig_RestartGame orig, RainWorldGame self)
    {
        orig(self);
        Meltdown.Reset();
    }

    private static void RainWorldGameUpdateHook(On.RainWorldGame.orig_Update orig, RainWorldGame self)
    {
        orig(self);
        // Skipping paused or inactive frames means the Meltdown counter, and every timing keyed to
        // it, only advances while the game is running.
        if (self.GamePaused || self.pauseUpdate || !self.processActive)
            return;
        Meltdown.Update();
    }
    #endregion

    #region execution
    private static bool PlayerCanBeSwallowedHook(On.Player.orig_CanBeSwallowed orig, Player self, PhysicalObject testObj)
    {
        var canBeSwallowed = orig(self, testObj);
        // The game's answer is replaced with true only when both counters are below zero; in every
        // other case the original result is returned unchanged.
        if (testObj is Pokeball pb && pb.acceptCounter < 0 && pb.captureCounter < 0)
        {
            canBeSwallowed = true;
        }
        return canBeSwallowed;
    }

    private static void SLOracleBehaviorHasMarkMoonConversationAddEventsHook(On.SLOracleBehaviorHasMark.MoonConversation.orig_AddEvents orig, SLOracleBehaviorHasMark.MoonConversation self)
    {
        orig(self);
        // The line is added only to the misc-item conversation, and only when the item was
        // classified as PokeballMoonReaction by the TypeOfMiscItem hook below.
        if (self.id == Conversation.ID.Moon_Misc_Item)
        {
            if (self.describeItem == Enums.PokeballMoonReaction)
            {
                self.events.Add(new Conversation.TextEvent(self, 8, self.Translate("I'm not sure what this is, I have not seen it before..."), 0));
            }
        }
    }

    private static SLOracleBehaviorHasMark.MiscItemType SLOracleBehaviorHasMarkTypeOfMiscItemHook(On.SLOracleBehaviorHasMark.orig_TypeOfMiscItem orig, SLOracleBehaviorHasMark self, PhysicalObject testItem)
    {
        // The ?. chain lets a null item, or one without an abstract object, fall through to the
        // game's own classification.
        if (testItem?.abstractPhysicalObject?.type == PokeballFisob.Pokeball)
        {
            return Enums.PokeballMoonReaction;
        }
        return orig(self, testItem);
    }

    private static void ScavengerTreasuryCtorHook(On.ScavengerTreasury.orig_ctor orig, ScavengerTreasury self, Room room, PlacedObject placedObj)
    {
        orig(self, room, placedObj);
        if (room?.abstractRoom?.entities?.Count <= 0 || room.abstractRoom.firstTimeRealized && self.property?.Count <= 0)
            return;
        // A null option counts as enabled here, so treasuries still get balls if the options were
        // never built.
        if (Options.spawnInTreasury?.Value == false) return;

        // The first ball appears with chance 0.6, and a second only if the first did and a further
        // roll passes 0.1, so two balls come up 0.6 × 0.1 = 6% of the time; break stops at the
        // first failed roll.
        for (int i = 0; i < 2; i++)
        {
            if (Random.value > (i == 0 ? 0.6f : 0.1f)) break;

            // The two rolls are independent and the later one wins: Masterball 1%, Greatball 0.99
            // × 0.2 = 19.8%, otherwise Pokeball 79.2%.
            var type = PokeballAbstract.Type.Pokeball;
            if (Random.value < 0.2f)
                type = PokeballAbstract.Type.Greatball;
            if (Random.value < 0.01f)
                type = PokeballAbstract.Type.Masterball;

            // The ball is placed at the position of a random entity already in the room, which
            // needs the entity list to be non-empty.
            var pos = room.abstractRoom.entities[Random.Range(0, room.abstractRoom.entities.Count)].pos;
            var obj = new PokeballAbstract(room.world, pos, room.game.GetNewID());
            if (obj != null)
            {
                // Listing the ball in the treasury's property is what ties it to the steal penalty
                // option; with the option off the ball lies in the room unlisted, and a null
                // option counts as on.
                if (Options.stealPenalty?.Value == null || Options.stealPenalty.Value)
                    self.property.Add(obj);
                obj.pokeballType = type;
                room.abstractRoom.entities.Add(obj);
            }
            else Plugin.ME.Logger_p.LogWarning("ScavengerTreasuryCtorHook, Add Pokeball failed");
            Plugin.ME.Logger_p.LogDebug("ScavengerTreasuryCtorHook, Add Pokeball at " + pos.SaveToString());
        }
    }

    private static void SocialEventRecognizerWeaponAttackHook(On.SocialEventRecognizer.orig_WeaponAttack orig, SocialEventRecognizer self, PhysicalObject weapon, Creature thrower, Creature victim, bool hit)
    {
        // A null option counts as off here, so by default a thrown ball never reaches the game's
        // WeaponAttack and records no attack event.
        if (weapon is Pokeball && Options.throwIsViolence?.Value != true)
        {
            return;
        }
        orig(self, weapon, thrower, victim, hit);
    }
    #endregion

    #region patch
    private static void LizardAILizardPlayerRelationChangeHook(On.LizardAI.orig_LizardPlayerRelationChange orig, LizardAI self, float change, AbstractCreature player)
    {
        orig(self, change, player);
    }

    private static void AbstractPhysicalObjectRealizeHook(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
    {
        // Only an unrealized object of the ball type that is not already a PokeballAbstract is
        // handled; orig then runs with realizedObject already set.
        if (self.realizedObject == null && self.type == PokeballFisob.Pokeball && self is not PokeballAbstract)
        {
            // The new abstract copies the world, position and ID of self, so both describe the
            // same ball.
            var pokeballAbstract = new PokeballAbstract(self.world, self.pos, self.ID);
            // The ball's grade and catch stay on its own abstract, but the room's object is self,
            // so self follows the ball and is what the game moves and saves.
            self.realizedObject = new Pokeball(pokeballAbstract, self.pos.Tile.ToVector2(), default) { abstractPhysicalObject = self };
        }
        orig(self);
    }
    #endregion
}
