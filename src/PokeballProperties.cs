/*
 * Sets how players and scavengers treat a ball. Players can always throw it and hold it in one
 * hand. Scavengers value it according to two options.
 */
using Fisobs.Core;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace Pokéballs
{
    sealed class PokeballProperties : ItemProperties
    {
        public override void Throwable(Player player, ref bool throwable)
        {
            throwable = true;
        }
        public override void ScavCollectScore(Scavenger scav, ref int score)
        {
            // A null option counts as enabled and gives a score of 3; turning the option off drops
            // the score to 0.
            if (Pokéballs.Options.scavLikes == null || Pokéballs.Options.scavLikes.Value)
            {
                score = 3;
            }
            else score = 0;
        }
        public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
        {
            // scavThrows controls both the pickup score and the use score, so the two always
            // match.
            if (Pokéballs.Options.scavThrows == null || Pokéballs.Options.scavThrows.Value)
            {
                score = 3;
            }
            else score = 0;
        }
        public override void ScavWeaponUseScore(Scavenger scav, ref int score)
        {
            if (Pokéballs.Options.scavThrows == null || Pokéballs.Options.scavThrows.Value)
            {
                score = 3;
            }
            else score = 0;
        }
        public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
        {
            grabability = Player.ObjectGrabability.OneHand;
        }
    }
}
