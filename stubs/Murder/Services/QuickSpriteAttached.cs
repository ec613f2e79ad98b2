// Stand-in for the engine's effect services (Murder.Services.EffectsServices), written from this game's calls:
// a quick sprite that can follow the entity it is made on.
using System.Numerics;
using Bang;
using Bang.Entities;

namespace Murder.Services
{
    public static class QuickSpriteAttachedExtensions
    {
        /// <summary>Plays the sprite once on <paramref name="parent"/>; when <paramref name="followParent"/>, it is the parent's child and moves with it.</summary>
        public static Entity CreateQuickSprite(this World world, QuickSpriteInfo info, Entity parent, bool followParent)
        {
            Entity e = world.CreateQuickSprite(info, parent);
            if (followParent)
            {
                parent.AddChild(e.EntityId);
                e.SetPosition(info.Offset);
            }
            return e;
        }
    }
}
