/*
 * At startup, if a player entity exists, calls StopSelectedSkills on it with the Map origin and
 * the Pocket flag.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Services;
using Road.Components;
using Road.Services;

namespace Road.Systems.Player
{
    [Filter(ContextAccessorFilter.AllOf, typeof(PlayerComponent))]
    internal class BlockPlayerSkillsSystem : IStartupSystem
    {
        public void Start(Context context)
        {
            // A map without a player entity is left untouched.
            if (!context.HasAnyEntity)
            {
                return;
            }
            context.Entity.StopSelectedSkills(StopSelectedSkillOrigin.Map, StopSelectedFlags.Pocket);
        }
    }
}
