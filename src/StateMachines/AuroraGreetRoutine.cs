/*
 * Runs Aurora's first meeting with the player as a scripted cutscene. It opens the door's Sign
 * child and waits for an interaction. Then it freezes the world, adds cinematic borders, walks the
 * player in and plays Aurora's surprise. Dialogs 0 to 4 follow in order, with the camera moving to
 * the table for dialog 2 and Aurora walking to a prop and back. After the using blocks close, it
 * sets RecordPlayed, walks Aurora to anchor 2 and goes to Finish. Skip does nothing.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang;
using Bang.Entities;
using Murder;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class AuroraGreetRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    { 
        // TryFetchChild can return null, so the open message is only sent when the Door target has
        // a Sign child.
        var sign = FetchRequiredTarget("Door").TryFetchChild("Sign");
        sign?.SendOpenMessage();
        // Nothing below runs, including the freeze, until an InteractMessage arrives.
        yield return Wait.ForMessage<InteractMessage>();
        
        var player = World.GetUniqueEntityPlayer();
        var camera = World.GetUniqueEntityCameraFollow();
        var aurora = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var desk = FetchRequiredTarget("Table");
        FetchRequiredTarget("Story");

        aurora.InteractionTarget();

        // Both disposables are released when the block ends. The freeze and borders therefore last
        // through dialog 4 and are gone before Aurora walks to anchor 2.
        using (var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.Cutscene))
        using (var __ = new CinematicBorder(World))
        {
            player.SetMoveTo(Entity.GetAnchorPosition("1"));
            // The camera gets Aurora's id as its target and follows the player during the walk to
            // anchor 1.
            camera.SetIdTarget(aurora.EntityId);
            camera.SetCameraFollow(true, player);
            while (player.IsMoving())
                yield return Wait.NextFrame;
            
            // Short facing changes, 0.15 and 0.75 seconds apart, make Aurora glance around before
            // she turns down with the surprise animation.
            aurora.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.15f);
            aurora.SetFacing(Direction.Down);
            yield return Wait.ForSeconds(0.75f);
            aurora.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.15f);
            aurora.SetFacing(Direction.Up);
            yield return Wait.ForSeconds(0.75f);
            aurora.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.075f);
            aurora.SetFacing(Direction.Down);
            aurora.SendAnimationEventMessage("surprise");
            aurora.SetVerticalPosition(0, -100);

            yield return Wait.ForSeconds(1f);
            var dialogue = StartTalkOn(_dialogs[0]);
            // Skipping is blocked only until this dialogue's first NextDialogMessage, then allowed
            // again. The loop after that waits for the dialogue's state machine to finish.
            dialogue.SetDoNotAllowToSkipDialogue();
            aurora.SendAnimationEventMessage("words/intro");
            yield return Wait.ForMessage<NextDialogMessage>(dialogue);
            dialogue.RemoveDoNotAllowToSkipDialogue();

            while (dialogue.HasStateMachine())
                yield return Wait.NextFrame;

            // After the dialog, come towards player
            var auroraTalkToPlayerPosition = FetchRequiredAnchor("0");
            // The anchor is kept in a local because Aurora returns to the same spot after fetching
            // the prop.
            aurora.SetMoveTo(auroraTalkToPlayerPosition);
            while (aurora.IsMoving())
                yield return Wait.NextFrame;
            aurora.SetFacing(Direction.Down);
            
            // Talk with the player
            player.SetFacing(Direction.Up);
            // Talk runs as a nested routine, so the cutscene resumes only when that dialog has
            // ended.
            yield return Wait.ForRoutine(Talk(_dialogs[1]));
            
            // Make aurora have "a quick idea"
            aurora.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.1f);
            aurora.SetFacing(Direction.Up);

            // For dialog 2 the camera targets the table with Perfect style. Afterwards the id
            // target is removed and the style goes back to DeadZone.
            camera.SetIdTarget(desk.EntityId);
            camera.SetCameraFollow(true, CameraStyle.Perfect);
            
            yield return Wait.ForSeconds(1f);
            yield return Wait.ForRoutine(Talk(_dialogs[2]));
            
            camera.RemoveIdTarget();
            camera.SetCameraFollow(true, CameraStyle.DeadZone);
            
            yield return Wait.ForSeconds(1f);

            // Make aurora thinking again...
            aurora.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.1f);
            aurora.SetFacing(Direction.Down);

            // Keep the conversation with the player
            yield return Wait.ForRoutine(Talk(_dialogs[3]));
            
            var propPosition = FetchRequiredAnchor("3");
            aurora.SetMoveTo(propPosition);
            while (aurora.IsMoving())
                yield return Wait.NextFrame;
            
            aurora.SetFacing(Direction.Up);
            aurora.PlayAnimationOverload("reach", properties: 
                AnimationOverloadProperties.PauseUntilComplete);
            // PauseUntilComplete together with waiting for AnimationCompleteMessage on Aurora
            // holds the cutscene until the reach animation has finished.
            yield return Wait.ForMessage<AnimationCompleteMessage>(aurora);
            
            // Continue to talk to the player
            aurora.SetMoveTo(auroraTalkToPlayerPosition);
            while (aurora.IsMoving())
                yield return Wait.NextFrame;
            
            aurora.SetFacing(Direction.Down);
            yield return Wait.ForRoutine(Talk(_dialogs[4]));
        }
        
        // Set after the using blocks, so the freeze and borders are already released when the
        // routine counts as played.
        RecordPlayed = true;
        
        aurora.SetMoveTo(Entity.GetAnchorPosition("2"));
        while (aurora.IsMoving())
            yield return Wait.NextFrame;

        aurora.SetFacing(Direction.Up);

        // GoTo hands control to the Finish state once Aurora faces up at anchor 2.
        yield return GoTo(Finish);
    }

    protected override void Skip()
    { }
}
