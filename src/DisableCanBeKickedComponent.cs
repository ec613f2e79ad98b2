/*
 * A component hidden in the editor that carries one flag, ExceptByPlayer, which is false unless it
 * is passed to the second constructor.
 */
using Murder.Attributes;
using Bang.Components;
using System.Numerics;

namespace Road
{
    [HideInEditor]
    public readonly struct DisableCanBeKickedComponent : IComponent
    {
        public readonly bool ExceptByPlayer = false;

        public DisableCanBeKickedComponent()
        {
        }

        public DisableCanBeKickedComponent(bool exceptByPlayer)
        {
            this.ExceptByPlayer = exceptByPlayer;
        }
    }
}
