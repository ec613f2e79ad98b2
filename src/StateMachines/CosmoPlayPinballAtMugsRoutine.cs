using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Generic;

namespace Road.StateMachines
{
    /// <summary>
    /// Routine that walks Cosmo to the pinball machine and plays a playing animation on him in
    /// place of the machine's own.
    /// </summary>
    public class CosmoPlayPinballAtMugsRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            cosmo.SetPathfind(FetchRequiredAnchor("p-pinball", nameof(Go)), PathfindAlgorithmKind.Astar);
            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            // Faces the machine before the playing state moves him onto it.
            cosmo.SetFacing(Direction.UpRight);

            yield return GoTo(PlayPinball);
        }

        protected IEnumerator<Wait> PlayPinball()
        {
            Entity playArea = FetchRequiredTarget("pinball", nameof(PlayPinball));
            playArea.Deactivate(); // We just visualize when we're playing so do not waste time updating the animation
            
            // Find the playing area to check where we are playing it
            {
                Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(PlayPinball));

                // Find the current sprite animation of the playing sprite to play as an overlay
                Guid? previousAnimation = playArea.TryGetSprite()?.AnimationGuid;
                // The playing area's current animation is handed in so the overlay continues from
                // where the machine's sprite was.
                cosmo.PlayAnimationOverload("cosmo", AnimationOverloadProperties.OverridePrevious, 11, previousAnimation);
                
                // Snap him towards the point, and set the dialog overwrite.
                cosmo.SetPosition(playArea.GetGlobalPosition());
                // While playing, talking to him plays these look-back animations in place of the
                // usual speaking animation.
                cosmo.SetOverrideOnSpeakAnimation("cosmo-look-back", "cosmo-looking-back-idle", "cosmo-look-back-return");
            }

            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            Entity playArea = FetchRequiredTarget("pinball", nameof(Skip));
            playArea.Activate();

            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
            // He is only moved back when he is still at the machine; elsewhere his position and
            // animation are left alone.
            if (IsNear(cosmo, playArea.GetGlobalPosition()))
            {
                cosmo.SetPosition(FetchRequiredAnchor("p-pinball", nameof(Skip)));
                cosmo.RemoveAnimationOverload();
            }
        }
    }
}
