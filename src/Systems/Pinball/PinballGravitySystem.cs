/*
 * Pulls every pinball actor along positive Y by adding 200 times the fixed step to its velocity
 * each fixed update, which is about 3.33 per step at 1/60 second.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Services;
using Road.Components.Pinball;
using System.Numerics;

namespace Road.Systems.Pinball;

[Filter(ContextAccessorFilter.AllOf, typeof(PinballActorComponent))]
internal class PinballGravitySystem : IFixedUpdateSystem
{
    public void FixedUpdate(Context context)
    {
        foreach (var e in context.Entities)
        {
            PhysicsServices.AddVelocity(e, new Vector2(0, 200 * Game.FixedDeltaTime));
        }
    }
}
