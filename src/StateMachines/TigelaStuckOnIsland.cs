/*
 * Routine that puts Tigela at the "out-tree" anchor, switches her into pickup mode, plays a
 * looping meow and then idles every frame. The static helpers toggle her "Pickup", "Drop" and
 * "Interaction" children between pickup and normal interaction. Any child that is missing is
 * skipped through the null-conditional calls. Skip does nothing, so pickup mode stays on until
 * SwitchToNotPickup is called.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class TigelaStuckOnIsland:RoutineStateMachine
    {
        public TigelaStuckOnIsland()
        {
        }

        protected override IEnumerator<Wait> Go()
        {
            var actor = FetchRequiredActor(NpcId.Tigela, flags: NpcInitializeFlags.DoNotActivate);
            // Pickup mode is turned on before she is placed and animated.
            SwitchToPickup(actor);

            var anchor = FetchRequiredAnchor("out-tree");
            actor.SetGlobalPosition(anchor);
            actor.SetAnimationOverload("meow", true, true);

            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Activates both pickup children and turns off the normal interaction child.
        /// </summary>
        public static void SwitchToPickup(Bang.Entities.Entity e)
        {
            e.TryFetchChild("Pickup")?.Activate();
            e.TryFetchChild("Drop")?.Activate();
            e.TryFetchChild("Interaction")?.Deactivate();
        }

        /// <summary>
        /// Reverses SwitchToPickup and also removes any agent speed override on the entity.
        /// </summary>
        public static void SwitchToNotPickup(Bang.Entities.Entity e)
        {
            e.TryFetchChild("Pickup")?.Deactivate();
            e.TryFetchChild("Drop")?.Deactivate();
            e.TryFetchChild("Interaction")?.Activate();
            e.RemoveOverrideAgentSpeed();
        }
        protected override void Skip()
        {
        }
    }
}
