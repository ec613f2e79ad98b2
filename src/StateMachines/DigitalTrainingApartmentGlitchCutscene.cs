/*
 * Runs a one-time scene where an NPC appears and talks, after the player has interacted and then
 * stayed inside this entity's area for over two seconds. The NPC is fetched and set up on each
 * interaction, then placed at the "fang1" anchor. The player is frozen under cinematic borders
 * while the camera pans to the "camera" anchor for the first dialog. Once the player leaves, the
 * NPC plays its disappear animation, loses its interaction child and is deactivated.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

public class DigitalTrainingApartmentGlitchCutscene : CutsceneStateMachine
{
    public DigitalTrainingApartmentGlitchCutscene()
    {
        State(WaitUntilGo);
    }

    private IEnumerator<Wait> WaitUntilGo()
    {
        Entity fang;
        // Wait until the player enters interacts with the couch
        while (true)
        {
            yield return Wait.ForMessage<InteractMessage>();
            fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.None);

            // Once the player interacts we wait until they're inside for a certain number of seconds
            float triggerAfterInsideFor = 2f;
            float enteredAt = Game.Now;
            bool start = false;
            // If the player leaves before the delay passes, start stays false and the outer loop
            // waits for a fresh interaction. For example, entering at Now = 10 starts the scene on
            // the first frame where Now exceeds 12.
            while (Entity.HasPlayerInside())
            {
                if (Game.Now > enteredAt + triggerAfterInsideFor)
                {
                    start = true;
                    break;
                }
                yield return Wait.NextFrame;
            }

            // We cut off here!
            if (start) break;

            yield return Wait.NextFrame;
        }

        // Wait a bit after the player interacted with the couch
        yield return Wait.ForSeconds(1f);

        fang.SetPosition(FetchRequiredAnchor("fang1"));
        fang.PlayAnimationOrSprite("appear");
        fang.SetFacing(Direction.Left);

        yield return Wait.ForSeconds(0.5f);

        // Both using blocks end before the wait for the player to leave, so the freeze and borders
        // are lifted by then and the player can walk out.
        var camera = World.GetUniqueEntityCameraFollow();
        var player = World.GetUniqueEntityPlayer();

        using (FreezeForCutscene _ = new(World, FreezeForCutsceneFlags.StopPlayer))
        using (CinematicBorder __ = new(World))
        {
            // Start dialog
            yield return Wait.ForSeconds(0.75f);
            
            player.SetFacing(Direction.Left);
            yield return Wait.ForSeconds(0.25f);
            camera.SetCameraFollow(FetchRequiredAnchor("camera").ToPoint());

            yield return Wait.ForSeconds(0.75f);
            yield return Wait.ForRoutine(Talk(_dialogs[0]));

            yield return Wait.ForSeconds(0.25f);
            fang.SetFacing(Direction.Left);

            camera.SetCameraFollow(true);
        }

        // Wait until the player leaves.
        while (Entity.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        // Fang will disappear
        fang.PlayAnimationOverload("disappear", AnimationOverloadProperties.PauseUntilComplete
            | AnimationOverloadProperties.Destroy);

        // Remove its interaction!
        fang.TryFetchChild("Interaction")?.Deactivate();

        yield return Wait.ForMessage<AnimationCompleteMessage>(fang);

        fang.Deactivate();

    }
}
