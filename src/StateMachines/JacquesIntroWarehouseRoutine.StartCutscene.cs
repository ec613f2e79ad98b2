using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.StateMachines
{
    public partial class JacquesIntroWarehouseRoutine
    {
        /// <summary>
        /// After the player talks to him: Jacques says he is off, puts the boxes down, closes the
        /// warehouse (undoing what Go set up) and goes back to work.
        /// </summary>
        protected IEnumerator<Wait> StartCutscene()
        {
            Entity jacques = FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(StartCutscene));
            using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
            using (new CinematicBorder(World))
            {
                yield return Wait.ForRoutine(Talk(HereIGo));
                jacques.RemoveAnimationOverload();

                jacques.SetPathfind(FetchRequiredAnchor("pick-boxes", nameof(StartCutscene)), PathfindAlgorithmKind.Astar);
                while (RoadEntityServices.IsMoving(jacques))
                {
                    yield return Wait.NextFrame;
                }
            }

            Revert();
            FetchRequiredTarget("door", nameof(StartCutscene)).SendCloseMessage();
            FetchRequiredTarget("buzzer", nameof(StartCutscene)).RemoveDisableInteractOnButtonPress();
            FetchRequiredTarget("outside-boxes", nameof(StartCutscene)).Deactivate();
            RecordPlayed = true;

            yield return GoTo(ContinueWork);
        }
    }
}
