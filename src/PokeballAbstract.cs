/*
 * Holds the save-side state of a ball item: the creature stored inside it, a tame flag, its grade
 * and a color. It turns that state into a save string. Realize builds the in-room Pokeball when
 * the base call leaves none. ToString writes the stored creature as the first field, with angle
 * brackets swapped for braces, then appends r;g;b;tame;grade separated by semicolons.
 * PokeballFisob.Parse splits that string back apart in the same order.
 */
using System;
using Fisobs.Core;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace Pokéballs
{
    sealed class PokeballAbstract : AbstractPhysicalObject
    {
        public AbstractCreature storedCreature;
        public bool shouldTame;
        public enum Type
        {
            Pokeball,
            Greatball,
            Masterball,
        }
        public Type pokeballType;
        public Color creatureColor = Color.white;
        /// <summary>
        /// Leaves pokeballType at its default, Pokeball (0).
        /// </summary>
        public PokeballAbstract(World world, WorldCoordinate pos, EntityID ID) : base(world, PokeballFisob.Pokeball, null, pos, ID) { }
        public PokeballAbstract(World world, WorldCoordinate pos, EntityID ID, Type type) : base(world, PokeballFisob.Pokeball, null, pos, ID)
        {
            this.pokeballType = type;
        }
        public override void Realize()
        {
            base.Realize();
            if (realizedObject is null)
            {
                // If the room is not realized, the ball is placed at the zero vector instead of
                // the middle of its tile.
                this.realizedObject = new Pokeball(this, this.Room?.realizedRoom?.MiddleOfTile(this.pos.Tile) ?? new(), new ());
            }
        }
        public override string ToString()
        {
            string customData = "";
            try
            {
                // Story sessions use the story-world creature string and arena sessions the
                // single-room one; any other session leaves customData empty.
                if (this.storedCreature != null && this.world!.game.IsStorySession)
                {
                    customData = SaveState.AbstractCreatureToStringStoryWorld(storedCreature);
                }
                else if (this.storedCreature != null && this.world!.game.IsArenaSession)
                {
                    customData = SaveState.AbstractCreatureToStringSingleRoomWorld(storedCreature);
                }
                // Parse reverses this swap before it reads the creature back.
                customData = customData.Replace('<', '{').Replace('>', '}');
            }
            catch (Exception ex)
            {
                // On an exception, customData keeps whatever was set before the failure, and the
                // trailing fields are still appended below.
                Plugin.ME.Logger_p.LogWarning("PokeballAbstract.ToString exception: " + ex.ToString());
            }

            // For example, a white, untamed basic ball with no creature yields ";1;1;1;False;0".
            customData += ";" + creatureColor.r.ToString() + ";" + creatureColor.g.ToString() + ";" + creatureColor.b.ToString() +
                ";" + shouldTame.ToString() + ";" + ((int)pokeballType).ToString();
            Plugin.ME.Logger_p.LogDebug("PokeballAbstract customData: " + customData);
            return this.SaveToString(customData);
        }
    }
}
