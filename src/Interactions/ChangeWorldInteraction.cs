using Bang.Interactions;

using System;
using Bang;
using Bang.Entities;

using Murder;
using Murder.Diagnostics;
using Murder.Attributes;
using Murder.Assets;

using Road.Services;
using Murder.Systems;

namespace Road.Interactions
{
    /// <summary>
    /// Causes a transition into a new world.
    /// </summary>
    /// <param name="TargetWorld">World we are going to.</param>
    /// <param name="EntranceId">Door we are entering through.</param>
    public readonly struct ChangeWorldInteraction : IInteraction
    {
        [GameAssetId<WorldAsset>, Serialize]
        public readonly Guid TargetWorld;
        public readonly string? EntranceId;

        public ChangeWorldInteraction() {}

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // The interactor and interacted are passed along with the destination; EntranceId may
            // be null.
            MapServices.TriggerTransition(world, interactor, interacted,
            new MapServices.TransitionInfo()
            {
                NextWorld = TargetWorld,
                NextEntrance = EntranceId
            });
        }
    }
}
