/*
 * Supplies the sandbox icon for a ball: its grade is the icon data, and the sprite is picked by
 * that grade's name.
 */
using Fisobs.Core;
using RWCustom;
using UnityEngine;

namespace Pokéballs
{
    sealed class PokeballIcon : Icon
    {
        public override int Data(AbstractPhysicalObject apo)
        {
            if (apo is not PokeballAbstract pokeballAbstract)
            {
                // Any non-ball object maps to 0, which is the basic ball's icon.
                return 0;
            }
            return (int)pokeballAbstract.pokeballType;
        }
        public override Color SpriteColor(int data)
        {
            return Custom.HSL2RGB(1, 1, 1);
        }

        public override string SpriteName(int data)
        {
            // For example, data 2 gives "pokeballsMasterball".
            return "pokeballs" + ((PokeballAbstract.Type)data).ToString();
        }
    }
}
