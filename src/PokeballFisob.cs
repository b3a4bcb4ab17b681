/*
 * Registers the ball item type with Fisobs and rebuilds balls from their save strings. The
 * constructor sets the icon and sandbox cost. It also registers three sandbox unlocks whose data
 * values 0, 1 and 2 match the Type enum. Parse splits custom data on semicolons. Field 0 is the
 * stored creature and goes to AbstractCreatureFromString. Fields 1–3 are the color, field 4 is the
 * tame flag and field 5 is the grade. Missing trailing fields leave the defaults, or the grade
 * that the unlock set.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Params;
using Fisobs.Properties;
using Fisobs.Sandbox;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Pokéballs
{
    sealed class PokeballFisob : Fisob
    {
        public PokeballFisob() : base(Pokeball)
        {
            Icon = new PokeballIcon();
            SandboxPerformanceCost = new(0.35f, 0);
            // The last argument becomes unlock.Data, which Parse casts straight to
            // PokeballAbstract.Type.
            RegisterUnlock(PokeballUnlock, MultiplayerUnlocks.SandboxUnlockID.Slugcat, 0);
            RegisterUnlock(GreatballUnlock, MultiplayerUnlocks.SandboxUnlockID.Slugcat, 1);
            RegisterUnlock(MasterballUnlock, MultiplayerUnlocks.SandboxUnlockID.Slugcat, 2);
        }
        public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock? unlock = null)
        {
            string[] parsedData = saveData.CustomData.Split(';');
            string customData = "";
            if (parsedData.Length != 0)
            {
                // This restores the angle brackets that PokeballAbstract.ToString turned into
                // braces.
                customData = parsedData[0].Replace('{', '<').Replace('}', '>');
            }

            PokeballAbstract abstractPokeball = new(world, saveData.Pos, saveData.ID)
            {
                storedCreature = AbstractCreatureFromString(world, customData, saveData.Pos)
            };

            if (abstractPokeball?.storedCreature != null)
            {
                Plugin.ME.Logger_p.LogDebug("PokeballFisob.Parse parsed creature: " + abstractPokeball.storedCreature.ToString());
            }

            // A sandbox unlock sets the grade first, but a sixth saved field overrides it at the
            // end of Parse.
            if (unlock != null)
            {
                abstractPokeball.pokeballType = (PokeballAbstract.Type)unlock.Data;
            }
            // With fewer than four fields, the color stays white, shouldTame stays false and the
            // grade stays as set above.
            if (parsedData.Length < 4)
                return abstractPokeball;

            // Each color component that fails to parse becomes 0. For example, "x;1;0.5;1" gives
            // the color (1, 0.5, 1).
            abstractPokeball.creatureColor = new Color(
                float.TryParse(parsedData[1], out float x) ? x : 0,
                float.TryParse(parsedData[2], out float y) ? y : 0,
                float.TryParse(parsedData[3], out float z) ? z : 0
                );

            // On failure, bool.TryParse writes false, so an unreadable flag means untamed.
            if (parsedData.Length < 5 || !bool.TryParse(parsedData[4], out abstractPokeball.shouldTame))
            {
                Plugin.ME.Logger_p.LogWarning("PokeballFisob.Parse failed parsing shouldTame value");
            }

            int type = (int)abstractPokeball.pokeballType;
            // On a failed parse, TryParse writes 0 into type, so the grade falls back to the basic
            // ball and not to the current grade.
            if (parsedData.Length < 6 || !int.TryParse(parsedData[5], out type))
            {
                Plugin.ME.Logger_p.LogWarning("PokeballFisob.Parse failed parsing pokeballType value");
            }

            // Without a sixth field, type still holds the grade read before the check, so an
            // unlock's grade survives.
            abstractPokeball.pokeballType = (PokeballAbstract.Type)type;

            return abstractPokeball;
        }
        /// <summary>
        /// Reads a "&lt;cA&gt;"-separated creature string. Part 0 is the template name, part 1 the
        /// entity ID, part 2 a room part whose first dot-separated piece names the room, and part 3
        /// the state, split again on "&lt;cB&gt;". Returns null for an unknown template.
        /// </summary>
        public static AbstractCreature AbstractCreatureFromString(World world, string creatureString, WorldCoordinate pos)
        {
            string[] parts = Regex.Split(creatureString, "<cA>");

            CreatureTemplate.Type type = new(parts[0], false);
            // The type is built without registering it, so a name that is not already a registered
            // creature type has index -1.
            if (type.Index == -1)
            {
                Plugin.ME.Logger_p.LogWarning("PokeballFisob.AbstractCreatureFromString unknown creature: " + parts[0] + " creature not spawning");
                return null;
            }

            string[] roomParts = parts[2].Split(new char[] { '.' });

            EntityID entityID = EntityID.FromString(parts[1]);

            AbstractCreature abstractCreature = new(world, StaticWorld.GetCreatureTemplate(type), null, pos, entityID);

            // With a null world, the creature keeps a fresh state and gets no custom flags.
            if (world != null)
            {
                abstractCreature.state.LoadFromString(Regex.Split(parts[3], "<cB>"));
                // A missing room is only logged; the creature is still returned, without custom
                // flags.
                if (abstractCreature.Room == null)
                {
                    Plugin.ME.Logger_p.LogWarning("PokeballFisob.AbstractCreatureFromString spawn room does not exist: " + roomParts[0] + " ~ " + entityID.spawner.ToString());
                }
                else
                {
                    abstractCreature.setCustomFlags();
                }
            }

            return abstractCreature;
        }

        public override ItemProperties Properties(PhysicalObject forObject) => properties;

        /// <summary>
        /// Every ball shares this single properties instance.
        /// </summary>
        private static readonly PokeballProperties properties = new();

        /// <summary>
        /// Registering the type makes it a known item type, which the base constructor and
        /// PokeballAbstract both use.
        /// </summary>
        public static readonly AbstractPhysicalObject.AbstractObjectType Pokeball = new("Pokeball", true);

        public static readonly MultiplayerUnlocks.SandboxUnlockID PokeballUnlock = new("PokeballUnlock", true);
        public static readonly MultiplayerUnlocks.SandboxUnlockID GreatballUnlock = new("GreatballUnlock", true);
        public static readonly MultiplayerUnlocks.SandboxUnlockID MasterballUnlock = new("MasterballUnlock", true);
    }
}
