/*
 * Destroys illuminated entities that carry DestroyOnIlluminate, or their parents when the
 * component asks for that. If an animation name is set, it plays the animation, removes
 * DestroyOnIlluminate so the entity no longer matches the filter, and marks the target to be
 * destroyed when the animation completes. Otherwise it destroys the target at once.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Diagnostics;
using Murder.Messages.Physics;
using Murder.Services;
using Road.Components;
using Road.Services;

namespace Road.Systems
{
    [Filter(ContextAccessorFilter.AllOf, typeof(DestroyOnIlluminateComponent), typeof(IlluminatedComponent))]
    class DestroyOnLightSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            foreach (var entity in context.Entities)
            {
                var destroy = entity.GetDestroyOnIlluminate();
                var e = entity;
                if (destroy.DestroyParent)
                {
                    // With DestroyParent set but no parent present, the entity itself remains the
                    // target.
                    if (e.TryFetchParent() is Entity parent)
                    {
                        e = parent;
                    }
                }

                if (!string.IsNullOrWhiteSpace(destroy.PlayAnimation))
                {
                    EntityServices.PlaySpriteAnimation(e, destroy.PlayAnimation);
                    // The component is removed from the filtered entity rather than from the
                    // target; without this, the animation would be restarted every frame.
                    entity.RemoveDestroyOnIlluminate();
                    e.SetDestroyOnAnimationComplete();
                }
                else
                {
                    e.Destroy();
                }
            }
        }
    }
}
