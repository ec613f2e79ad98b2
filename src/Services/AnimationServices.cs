using Bang;
using Bang.Entities;
using Murder;
using Murder.Components;
using Road.Assets;
using Road.Components;

namespace Road.Services;

/// <summary>
/// Builds the animation overloads that routines play on their actors.
/// </summary>
public static class AnimationServices
{
    /// <summary>
    /// A looping overload of <paramref name="animation"/> from now. With <paramref name="clothes"/> other than None, it
    /// plays on the sprite of those clothes of the NPC in <paramref name="world"/> who wears them.
    /// </summary>
    public static AnimationOverloadComponent CreateAnimation(World world, string animation, ClothesKind clothes = ClothesKind.None)
    {
        Guid? sprite = null;
        if (clothes != ClothesKind.None)
        {
            foreach (Entity npc in world.GetEntitiesWith(typeof(NpcClothingComponent), typeof(NpcIdComponent)))
            {
                if (npc.GetNpcClothing().Kind == clothes)
                {
                    sprite = RoadEntityServices.GetSpriteGuidForNpc(npc.GetNpcId().Id, clothes);
                    break;
                }
            }
        }

        return new AnimationOverloadComponent([animation], loop: true, ignoreFacing: false, Game.Now, -1, sprite);
    }
}
