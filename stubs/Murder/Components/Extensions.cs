// Stand-in for the engine's hand-written Entity helpers that sit beside its generated ones (Bang.Entities), written from this game's calls.
using Murder.Components;

namespace Bang.Entities
{
    public static partial class MurderEntityExtensions
    {
        /// <summary>Has the entity's sprite play <paramref name="animations"/> from now on, in order.</summary>
        public static void PlaySprite(this Entity e, params string[] animations)
        {
            if (!e.HasSprite()) return;
            e.SetSprite(e.GetSprite() with { NextAnimations = [.. animations] });
            e.SetAnimationStarted(Murder.Game.Now);
        }
    }
}
