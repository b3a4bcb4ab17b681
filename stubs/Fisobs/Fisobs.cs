// A small working replacement for Fisobs, the library that adds custom items to the game, written
// from the plug-in's calls: Content.Register keeps each fisob under its object type, a fisob keeps
// its icon, sandbox cost and unlocks, and the game's stand-in hands saved objects of that type to
// its Parse and asks it for the item's properties.
using System.Collections.Generic;
using UnityEngine;

namespace Fisobs.Core
{
    public interface IContent { }

    public static class Content
    {
        private static readonly Dictionary<string, Items.Fisob> fisobs = new();

        /// <summary>
        /// Anything that is not a Fisob, such as a Fisobs Critob, is dropped silently here, though
        /// Fisobs registers those too.
        /// </summary>
        public static void Register(params IContent[] content)
        {
            foreach (var entry in content)
                if (entry is Items.Fisob fisob)
                    fisobs[fisob.Type.value] = fisob;
        }

        /// <summary>The fisob registered for this type, or null.</summary>
        public static Items.Fisob FisobFor(AbstractPhysicalObject.AbstractObjectType type) =>
            type != null && fisobs.TryGetValue(type.value, out var fisob) ? fisob : null;
    }

    public abstract class Icon
    {
        public abstract int Data(AbstractPhysicalObject apo);
        public abstract Color SpriteColor(int data);
        public abstract string SpriteName(int data);
    }

    public readonly struct EntitySaveData
    {
        public readonly AbstractPhysicalObject.AbstractObjectType Type;
        public readonly EntityID ID;
        public readonly WorldCoordinate Pos;
        public readonly string CustomData;

        public EntitySaveData(AbstractPhysicalObject.AbstractObjectType type, EntityID id, WorldCoordinate pos, string customData)
        {
            Type = type;
            ID = id;
            Pos = pos;
            CustomData = customData;
        }
    }
}

namespace Fisobs.Params
{
    public readonly struct SandboxPerformanceCost
    {
        public readonly float Linear, Exponential;
        public SandboxPerformanceCost(float linear, float exponential) { Linear = linear; Exponential = exponential; }
    }
}

namespace Fisobs.Sandbox
{
    public sealed class SandboxUnlock
    {
        public readonly MultiplayerUnlocks.SandboxUnlockID Type, Parent;
        public readonly int Data;
        public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data) { Type = type; Parent = parent; Data = data; }
    }
}

namespace Fisobs.Properties
{
    public abstract class ItemProperties
    {
        public virtual void Throwable(Player player, ref bool throwable) { }
        public virtual void ScavCollectScore(Scavenger scav, ref int score) { }
        public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score) { }
        public virtual void ScavWeaponUseScore(Scavenger scav, ref int score) { }
        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
    }
}

namespace Fisobs.Items
{
    using Fisobs.Core;
    using Fisobs.Params;
    using Fisobs.Properties;
    using Fisobs.Sandbox;

    public abstract class Fisob : IContent
    {
        private readonly List<SandboxUnlock> sandboxUnlocks = new();

        protected Fisob(AbstractPhysicalObject.AbstractObjectType type) => Type = type;

        public AbstractPhysicalObject.AbstractObjectType Type { get; }
        public Icon Icon { get; set; }
        public SandboxPerformanceCost SandboxPerformanceCost { get; set; }
        public IReadOnlyList<SandboxUnlock> SandboxUnlocks => sandboxUnlocks;

        public void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent = null, int data = 0) =>
            sandboxUnlocks.Add(new SandboxUnlock(type, parent, data));

        public abstract AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock);

        public virtual ItemProperties Properties(PhysicalObject forObject) => null;
    }
}
