/*
 * Walks Helena, dressed in work clothes, to the p-sit1 anchor, then puts her on the sit1 anchor
 * playing a coffee animation until the routine is left. Go hands control to Work, which never ends
 * by itself. Skip undoes the seated pose: it clears the animation overload, moves her back to
 * p-sit1 facing left and restores her drop shadow.
 */
using System.Collections.Generic;
using Murder.Core.Ai;
using Bang.Entities;
using Bang.StateMachines;
using Road.Diagnostics;
using Murder.Services;
using Murder.Helpers;
using Road.Services;
using Murder.Utilities;
using Road.Core;
using Road.Assets;
using Bang.Components;
using Murder.Components;
using Bang.Contexts;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
    public class HelenaWorkOvertimeRoutine : RoutineStateMachine
    {
        public HelenaWorkOvertimeRoutine() { }

        protected override IEnumerator<Wait> Go()
        {
            Entity helena = FetchRequiredActor(NpcId.Helena, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Go");
            RoadEntityServices.SwitchNpcClothes(helena, World, NpcId.Helena, ClothesKind.Work);
            // Each fetch passes the calling state's name as its last argument. The walk ends at
            // p-sit1, which is not where she finally sits.
            helena.SetPathfind(FetchRequiredAnchor("p-sit1", "Go"), PathfindAlgorithmKind.Direct);

            // Polls once per frame until movement stops, so Work cannot begin while she is still
            // walking.
            while (RoadEntityServices.IsMoving(helena))
                yield return Wait.NextFrame;
                
            helena.SetFacing(Direction.Right);
            yield return GoTo(Work);
        }

        protected IEnumerator<Wait> Work()
        {
            Entity helena = FetchRequiredActor(NpcId.Helena, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Work");
            yield return Wait.ForSeconds(0.5f);
            
            // After a half-second pause she is placed on sit1 rather than walked there. Removing
            // the shadow and the Y-offset override belongs to this seated pose, and Skip restores
            // only the shadow.
            helena.SetPosition(FetchRequiredAnchor("sit1", "Work"));
            helena.PlayAnimationOverload("coffee");
            helena.SetDisableDropShadow();
            helena.RemoveOverrideYOffset();
            while (true)
            {
                yield return Wait.NextFrame;
            }
            
        }

        
        protected override void Skip()
        {
            Entity helena = FetchRequiredActor(NpcId.Helena, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Skip");
            helena.RemoveAnimationOverload();
            helena.SetPosition(FetchRequiredAnchor("p-sit1", "Skip"));
            helena.SetFacing(Direction.Left);
            helena.RemoveDisableDropShadow();
        }
    }
}
