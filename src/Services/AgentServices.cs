using Bang;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;
using Murder.Core;
using Murder.Diagnostics;
using Road.Assets;
using Road.Components;
using Road.Core;

namespace Road.Services;

public static class AgentServices
{
    public static bool RemoveAnimationOverloadWithId(this Entity entity, string animationId)
    {
        if (entity.TryGetAnimationOverload() is AnimationOverloadComponent overload)
        {
            // Only removes the overload when its current animation matches the id, so an overload
            // started by someone else stays in place.
            if (overload.CurrentAnimation == animationId)
            {
                return entity.RemoveAnimationOverload();
            }
        }

        return false;
    }
    /// <summary>
    /// Makes the <paramref name="from"/> entity face towards the <paramref name="to"/> entity.
    /// </summary>
    public static void Face(Entity from, Entity to)
    {
        if (from.HasIsSitting())
        {
            return; // Don't rotate if sitting
        }

        Direction target = DirectionHelper.LookAtEntity(from, to);

        // Sitting entities keep their facing; others turn towards the target over 0.2 seconds.
        from.TurnFaceTowards(target, duration: 0.2f);
    }
}
