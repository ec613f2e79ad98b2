/*
 * Moves Jacques to his painting anchor at home and keeps him in a painting animation drawn with
 * the Painting sprite until the routine is left. With the in-camera component he walks there by A*
 * and Go waits for the walk to end; without it he is placed there directly. Skip only clears the
 * animation overload, leaving his position unchanged.
 */
using System;
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Core.Ai;
using Murder.Assets.Graphics;
using Road.Assets;
using Road.Diagnostics;
using Bang.Entities;
using Road.Services;
using Murder.Utilities;
using Murder.Helpers;
using Murder.Services;
using Road.Core;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class JacquesMakeArtAtHomeRoutine : RoutineStateMachine
    {
        /// <summary>
        /// Sprite asset used as the custom sprite for the painting overload, Guid.Empty unless set
        /// as data.
        /// </summary>
        [GameAssetId<SpriteAsset>]
        public readonly Guid Painting = Guid.Empty;

        public JacquesMakeArtAtHomeRoutine() { }

        protected override IEnumerator<Wait> Go()
        {
            Entity jacques = FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Go");
            // Both branches end at the same painting anchor, so the overload always starts from
            // there.
            if (jacques.HasInCamera())
            { 
                jacques.SetPathfind(FetchRequiredAnchor("painting", "Go"), PathfindAlgorithmKind.Astar);

                while (RoadEntityServices.IsMoving(jacques))
                   yield return Wait.NextFrame;
            }
            else
            {
                jacques.SetGlobalPosition(FetchRequiredAnchor("painting", "Go"));
            }
             
            jacques.PlayAnimationOverload("painting", customSprite: Painting);
            
            yield return GoTo(Paint);
        }

        /// <summary>
        /// Paint never finishes on its own, so the routine only leaves it from outside, with Skip
        /// clearing the overload.
        /// </summary>
        protected IEnumerator<Wait> Paint()
        {
            while(true)
                yield return Wait.NextFrame;
        }

        protected override void Skip()
        {
            FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Skip").RemoveAnimationOverload();
        }
    }
}
