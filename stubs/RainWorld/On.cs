// Stand-in for MonoMod HookGen's generated On.* hooks of the game's methods: each game method
// below runs the hooks added to its event around its own plain body, the last added outermost and
// each given the next as orig; -= takes one off again.
using System;

namespace On
{
    /// <summary>
    /// Builds the call for a game method by wrapping the plain body in each hook of the event's
    /// invocation list in turn. The hook added last therefore ends up outermost and receives the
    /// chain of earlier hooks as orig, and with no hooks the body itself is returned. HookGen
    /// detours the game method at runtime, but nothing here takes effect unless the imitated method
    /// calls its Chain_ helper, and the chain is rebuilt on every such call.
    /// </summary>
    internal static class HookChain
    {
        internal static TOrig Build<TOrig, THook>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> wrap) where THook : Delegate
        {
            if (hooks != null)
                foreach (THook hook in hooks.GetInvocationList())
                    body = wrap(hook, body);
            return body;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static orig_OnModsInit Chain_OnModsInit(orig_OnModsInit body) => HookChain.Build(OnModsInit, body, (h, o) => s => h(o, s));
    }

    public static class SaveState
    {
        public delegate void orig_SessionEnded(global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished);
        public delegate void hook_SessionEnded(orig_SessionEnded orig, global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished);
        public static event hook_SessionEnded SessionEnded;
        internal static orig_SessionEnded Chain_SessionEnded(orig_SessionEnded body) => HookChain.Build(SessionEnded, body, (h, o) => (s, g, a, b) => h(o, s, g, a, b));
    }

    public static class RainWorldGame
    {
        public delegate void orig_RestartGame(global::RainWorldGame self);
        public delegate void hook_RestartGame(orig_RestartGame orig, global::RainWorldGame self);
        public static event hook_RestartGame RestartGame;
        internal static orig_RestartGame Chain_RestartGame(orig_RestartGame body) => HookChain.Build(RestartGame, body, (h, o) => s => h(o, s));

        public delegate void orig_Update(global::RainWorldGame self);
        public delegate void hook_Update(orig_Update orig, global::RainWorldGame self);
        public static event hook_Update Update;
        internal static orig_Update Chain_Update(orig_Update body) => HookChain.Build(Update, body, (h, o) => s => h(o, s));
    }

    public static class Player
    {
        public delegate bool orig_CanBeSwallowed(global::Player self, global::PhysicalObject testObj);
        public delegate bool hook_CanBeSwallowed(orig_CanBeSwallowed orig, global::Player self, global::PhysicalObject testObj);
        public static event hook_CanBeSwallowed CanBeSwallowed;
        internal static orig_CanBeSwallowed Chain_CanBeSwallowed(orig_CanBeSwallowed body) => HookChain.Build(CanBeSwallowed, body, (h, o) => (s, t) => h(o, s, t));
    }

    public static class SLOracleBehaviorHasMark
    {
        public delegate global::SLOracleBehaviorHasMark.MiscItemType orig_TypeOfMiscItem(global::SLOracleBehaviorHasMark self, global::PhysicalObject testItem);
        public delegate global::SLOracleBehaviorHasMark.MiscItemType hook_TypeOfMiscItem(orig_TypeOfMiscItem orig, global::SLOracleBehaviorHasMark self, global::PhysicalObject testItem);
        public static event hook_TypeOfMiscItem TypeOfMiscItem;
        internal static orig_TypeOfMiscItem Chain_TypeOfMiscItem(orig_TypeOfMiscItem body) => HookChain.Build(TypeOfMiscItem, body, (h, o) => (s, t) => h(o, s, t));

        public static class MoonConversation
        {
            public delegate void orig_AddEvents(global::SLOracleBehaviorHasMark.MoonConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SLOracleBehaviorHasMark.MoonConversation self);
            public static event hook_AddEvents AddEvents;
            internal static orig_AddEvents Chain_AddEvents(orig_AddEvents body) => HookChain.Build(AddEvents, body, (h, o) => s => h(o, s));
        }
    }

    public static class ScavengerTreasury
    {
        public delegate void orig_ctor(global::ScavengerTreasury self, global::Room room, global::PlacedObject placedObj);
        public delegate void hook_ctor(orig_ctor orig, global::ScavengerTreasury self, global::Room room, global::PlacedObject placedObj);
        public static event hook_ctor ctor;
        internal static orig_ctor Chain_ctor(orig_ctor body) => HookChain.Build(ctor, body, (h, o) => (s, r, p) => h(o, s, r, p));
    }

    public static class SocialEventRecognizer
    {
        public delegate void orig_WeaponAttack(global::SocialEventRecognizer self, global::PhysicalObject weapon, global::Creature thrower, global::Creature victim, bool hit);
        public delegate void hook_WeaponAttack(orig_WeaponAttack orig, global::SocialEventRecognizer self, global::PhysicalObject weapon, global::Creature thrower, global::Creature victim, bool hit);
        public static event hook_WeaponAttack WeaponAttack;
        internal static orig_WeaponAttack Chain_WeaponAttack(orig_WeaponAttack body) => HookChain.Build(WeaponAttack, body, (h, o) => (s, w, t, v, hit) => h(o, s, w, t, v, hit));
    }

    public static class LizardAI
    {
        public delegate void orig_LizardPlayerRelationChange(global::LizardAI self, float change, global::AbstractCreature player);
        public delegate void hook_LizardPlayerRelationChange(orig_LizardPlayerRelationChange orig, global::LizardAI self, float change, global::AbstractCreature player);
        public static event hook_LizardPlayerRelationChange LizardPlayerRelationChange;
        internal static orig_LizardPlayerRelationChange Chain_LizardPlayerRelationChange(orig_LizardPlayerRelationChange body) => HookChain.Build(LizardPlayerRelationChange, body, (h, o) => (s, c, p) => h(o, s, c, p));
    }

    public static class AbstractPhysicalObject
    {
        public delegate void orig_Realize(global::AbstractPhysicalObject self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
        public static event hook_Realize Realize;
        internal static orig_Realize Chain_Realize(orig_Realize body) => HookChain.Build(Realize, body, (h, o) => s => h(o, s));
    }
}
