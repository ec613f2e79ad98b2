/*
 * Cutscene state machine that waits for the "bridge" target to receive a CloseMessage. It then has
 * the NPC fetched as NpcId.Sword appear beside the player and plays the first dialog, with
 * cinematic borders shown and the player frozen. A StartMessage arriving at any time switches to
 * WarnAfterIgnoring, which replays the appearance, plays the second dialog and makes the NPC
 * vanish again. Both routines scope the border and freeze objects with using, so they are disposed
 * when their scope ends or the enumerator is disposed. The NPC is fetched with DoNotActivate and
 * activated only once the frozen part begins.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using System.Collections.Generic;
using Road.Messages;
using Murder.Components;
using System.Collections.Immutable;
using Bang;
using Murder.Helpers;
using Road.Components;
using Murder.Utilities;
using Murder.Messages;
using Murder.Core.Dialogs;
using Road.Services;
using Road.Core;
using Murder.Utilities.Attributes;
using Road.Assets;
using Murder.Data;

namespace Road.StateMachines;

public class DigitalTrainingCommentAboutBridge : CutsceneStateMachine
{
    public DigitalTrainingCommentAboutBridge() 
    {
        // WaitUntilGetCloser is the initial state; WarnAfterIgnoring is reached only through
        // OnMessage.
        State(WaitUntilGetCloser);
    }

    IEnumerator<Wait> WaitUntilGetCloser()
    {
        // Resolved before waiting so the routine listens for the close message on that specific
        // entity.
        Entity bridge = FetchRequiredTarget("bridge");

        yield return Wait.ForMessage<CloseMessage>(bridge);

        Entity fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.DoNotActivate);
        
        Entity player = World.GetUniqueEntityPlayer();
        Entity camera = World.GetUniqueEntityCameraFollow();

        var enemiesToPause = World.GetEntitiesWith(typeof(PauseEnemyOnCutsceneComponent));
        // Both using blocks end at the closing brace, so border and freeze are released before the
        // final one-second pause and before the bridge is re-enabled.
        using (var border = new CinematicBorder(World))
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            // Interaction with the bridge stays off for the whole cutscene and is restored only as
            // the last step of the routine.
            bridge.SetDisableInteractOnButtonPress();
            fang.Activate();
            // The drop shadow stays off while the appear animation plays and comes back only after
            // AnimationCompleteMessage arrives.
            fang.SetDisableDropShadow();
            // Places the NPC 30 units to the right of the player, which is why the NPC then faces
            // left and the player faces right.
            fang.SetPosition(player.GetPosition().ToVector2() + new System.Numerics.Vector2(30, 0));

            fang.PlayAnimationOverload("appear", AnimationOverloadProperties.Once);
            yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
            fang.RemoveDisableDropShadow();
            fang.SetFacing(Direction.Left);

            yield return Wait.ForSeconds(0.5f);

            player.SendAnimationEventMessage("surprise");
            player.SetVerticalPosition(0, -100, true);
            player.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(1f);

            // Waits for the whole dialog routine, so camera following is restored only after the
            // talk ends.
            yield return Wait.ForRoutine(Talk(_dialogs[0]));

            camera.SetCameraFollow(true);
        }


        yield return Wait.ForSeconds(1f);

        bridge.RemoveDisableInteractOnButtonPress();
    }

    /// <summary>
    /// Runs until it returns, with no further state switch, and ends with the NPC deactivated.
    /// </summary>
    IEnumerator<Wait> WarnAfterIgnoring()
    {
        Entity fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.DoNotActivate);
        
        Entity player = World.GetUniqueEntityPlayer();
        Entity camera = World.GetUniqueEntityCameraFollow();

        var enemiesToPause = World.GetEntitiesWith(typeof(PauseEnemyOnCutsceneComponent));
        // Declared with using, so border and freeze last until the routine returns and cover the
        // NPC's disappearance as well.
        using var border = new CinematicBorder(World);
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        {
            player.SetFacing(Direction.Right);

            
            fang.Activate();
            fang.SetDisableDropShadow();
            fang.SetPosition(player.GetPosition().ToVector2() + new System.Numerics.Vector2(30, 0));

            fang.PlayAnimationOverload("appear", AnimationOverloadProperties.Once);
            yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
            fang.RemoveDisableDropShadow();

            player.SetFacing(Direction.Right);
            fang.SetFacing(Direction.Left);

            yield return Wait.ForSeconds(0.5f);

            player.SendAnimationEventMessage("surprise");
            player.SetVerticalPosition(0, -100, true);
            yield return Wait.ForSeconds(1f);

            yield return Wait.ForRoutine(Talk(_dialogs[1]));
            camera.SetCameraFollow(true);

            fang.SetDisableDropShadow();
            RoadEntityServices.PlayAnimationOrSprite(fang, "disappear", AnimationOverloadProperties.Destroy | AnimationOverloadProperties.UseColliderAsAnchor);
            // The drop shadow is restored and the NPC deactivated only after this wait, which
            // follows the disappear animation played with the Destroy flag.
            yield return Wait.ForMessage<AnimationCompleteMessage>(fang, 0.7f);
            fang.RemoveDisableDropShadow();
            fang.Deactivate();
        }


    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // Base handling runs first, then any StartMessage replaces the current state with
        // WarnAfterIgnoring, even partway through a cutscene.
        if (message is StartMessage)
        {
            SwitchState(WarnAfterIgnoring);
        }
    }
}
