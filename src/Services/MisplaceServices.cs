/*
 * Activates every entity that has an AfterMisplaceComponent when the tag is null. Otherwise it
 * activates only those whose tag matches exactly, as a case-sensitive string.Equals comparison.
 */
using Bang;
using Bang.Entities;

namespace Road.Services;

public static class MisplaceServices
{
    public static void ActivateMisplaceEffects(World world, string? tag = null)
    {
        foreach (var next in world.GetEntitiesWith(typeof(Components.AfterMisplaceComponent)))
        {
            if (tag is null || string.Equals(tag, next.GetAfterMisplace().Tag))
            {
                next.Activate();
            }
        }
    }
}
