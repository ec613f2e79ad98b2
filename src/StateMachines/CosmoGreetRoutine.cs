/*
 * Wakes everything in the world, then plays Cosmo's intro dialog inside a cutscene that stops
 * time, freezes movement, adds borders and hides the UI. After that it runs GoHome to walk him to
 * the "5a_Home" anchor, which then goes to Finish. Skip stops any movement, places Cosmo at
 * "5a_Home" facing up, and resets the "Bed" target through WakeupServices.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Murder.Utilities;
using System.Collections.Generic;
using Murder.Core.Dialogs;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class CosmoGreetRoutine : RoutineStateMachine
    {
        [Bang.Serialize] private readonly SoundEventId _completeRepairSound;
        [Bang.Serialize] private readonly SoundEventId _sinkBurstSound;
        [Bang.Serialize] private readonly MagicDoorFullStateMachine _peep = new MagicDoorFullStateMachine();

        protected override IEnumerator<Wait> Go()
        {            
            WakeupServices.WakeupAll(World, true);
            
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
            Entity bed = FetchRequiredTarget("Bed", nameof(Go));
            
            // first wait until the fade in finished.
            {
                // The four scopes are disposed in reverse order when the block ends, only after
                // the minimum cutscene time has passed.
                using var stopTime = new StopTimeForCutscene(World);
                using var freezeMovement = new FreezeForCutscene(World);
                using var cinematicBorder = new CinematicBorder(World);
                using var hideUi = new HideUiForCutscene(World);

                yield return Wait.ForSeconds(0.5f);

                float talkStart = Game.Now;
                yield return TalkOnce("npc_intro_cosmo_01");

                // The cutscene lasts at least 2.2 seconds from the start of the dialog.
                yield return Wait.ForSeconds(MathF.Max(0, 2.2f - (Game.Now - talkStart)));
            }
            
            // GoHome is waited on as a nested routine here rather than entered with GoTo.
            yield return Wait.ForRoutine(GoHome());
        }
        
        protected IEnumerator<Wait> GoHome()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(GoHome));

            // Walk to home
            cosmo.SetPathfind(FetchRequiredAnchor("5a_Home", nameof(GoHome)), PathfindAlgorithmKind.Astar);
            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            yield return GoTo(Finish);
        }

        protected override void Skip()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

            // Clear any pending movement
            cosmo.RemovePathfind();
            // Both the pathfind and the move target are removed, so neither can move him off the
            // anchor he is set on next.
            cosmo.RemoveMoveTo();
            
            // Snap towards his final destination
            cosmo.SetPosition(FetchRequiredAnchor("5a_Home", nameof(Skip)));
            cosmo.SetFacing(Direction.Up);

            // Delete any bedroll
            Entity bed = FetchRequiredTarget("Bed", nameof(Skip));
            // Skip never gets this reset from Go, so the bed is handled here.
            WakeupServices.Reset(World, bed);
        }
    }
}
