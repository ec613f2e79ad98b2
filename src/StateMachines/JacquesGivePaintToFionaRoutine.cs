/*
 * Puts Jacques at his painting anchor, waits for the player to enter his interaction area, plays a
 * two-dialogue cutscene and then lets him resume painting. Go walks him there by A* if he has the
 * in-camera component, otherwise it sets his global position, and it starts the painting overload
 * with the Painting sprite and disables button interaction. WaitForFiona runs the cutscene inside
 * a freeze and a cinematic border, re-enables interaction, sets RecordPlayed and hands over to the
 * endless Paint state. Skip clears the overload and re-enables interaction.
 */
using System;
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
using Murder.Attributes;
using Murder.Assets;
using Bang.Components;
using Murder.Components;
using Murder.Messages;
using Bang;
using Bang.Systems;
using Bang.Contexts;
using Murder.Core.Geometry;
using Murder.Assets.Graphics;
using Road.Components;
using Murder.Core.Input;
using Murder.Diagnostics;
using Road.Messages;
using Murder.Core;


namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class JacquesGivePaintToFionaRoutine : RoutineStateMachine
    {
        /// <summary>
        /// Sprite asset passed as the custom sprite for the painting overload. It stays Guid.Empty
        /// unless set as data.
        /// </summary>
        [GameAssetId<SpriteAsset>]
        public readonly Guid Painting = Guid.Empty;

        protected override IEnumerator<Wait> Go()
        {
            Entity jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Go");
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
            // Button interaction stays off until the cutscene ends. WaitForFiona starts the scene
            // when the player is inside the area, not on a button press.
            NpcServices.InteractionTarget(jacques).SetDisableInteractOnButtonPress();

            yield return GoTo(WaitForFiona);
        }

        protected IEnumerator<Wait> WaitForFiona()
        {
            Entity jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "WaitForFiona");
            Entity interaction = NpcServices.InteractionTarget(jacques);
            while (!interaction.HasPlayerInside())
            {
                yield return Wait.NextFrame;
            }
            // Both disposables end only when the using block exits, so the freeze and the border
            // stay in place across every wait inside it, including both dialogue routines.
            using (FreezeForCutscene freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.Cutscene))
            using (CinematicBorder border = new CinematicBorder(World))
            {
                Entity player = World.GetUniqueEntityPlayer()!;
                
                yield return Wait.ForRoutine(Talk(_dialogs[0]));
                jacques.SetFacing(Direction.Right);
                jacques.RemoveAnimationOverload();
                
                yield return Wait.ForSeconds(1f);
                DirectionHelper.Face(jacques, player);
                yield return Wait.ForSeconds(1f);
                
                // _dialogs[1] is read after _dialogs[0], so the routine needs at least two dialog
                // entries.
                yield return Wait.ForRoutine(Talk(_dialogs[1]));
                
                yield return Wait.ForSeconds(0.5f);
                jacques.SetFacing(Direction.Right);

                // The painting overload is restored before interaction is re-enabled, which
                // returns him to the same pose Go left him in.
                jacques.PlayAnimationOverload("painting", customSprite: Painting);
                interaction.RemoveDisableInteractOnButtonPress();
            }

            // RecordPlayed is set only after the using block closes, so it stays false if the
            // routine is left mid-cutscene.
            RecordPlayed = true;
            yield return GoTo(Paint);
        }

        protected IEnumerator<Wait> Paint()
        {
            while(true)
                yield return Wait.NextFrame;
        }

        protected override void Skip()
        {
            Entity jacques = FetchRequiredActor(NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Skip");
            jacques.RemoveAnimationOverload();
            NpcServices.InteractionTarget(jacques)!.RemoveDisableInteractOnButtonPress();
        }
    }
}
