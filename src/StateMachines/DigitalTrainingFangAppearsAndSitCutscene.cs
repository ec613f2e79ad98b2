/*
 * Each time the bench reports being sat on, makes the Sword NPC appear on the opposite side from
 * the player and blocks that seat until the NPC moves. The player's IsSittingComponent decides the
 * side. Sitting on "Sit left" puts the NPC at "fang-right" and deactivates the right seat, and the
 * reverse; any other seat is ignored. If the NPC is already active on either spot, nothing moves.
 * After the appear animations and the optional OnAppear interaction, the loop polls each frame
 * until the NPC's position changes, then reactivates both seats.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using Murder.Components;

namespace Road.StateMachines;

public class DigitalTrainingFangAppearsAndSitCutscene : CutsceneStateMachine
{   
    public readonly NpcEventReactionInteraction? OnAppear;

    public DigitalTrainingFangAppearsAndSitCutscene() 
    {
        State(WaitUntilShowFang);
    }

    IEnumerator<Wait> WaitUntilShowFang()
    {
        // Anchors and seat children are resolved once, before the loop.
        Vector2 leftPosition = FetchRequiredAnchor("fang-left");
        Vector2 rightPosition = FetchRequiredAnchor("fang-right");

        Entity bench = FetchRequiredTarget("bench");
        Entity leftSit = FetchRequiredChild(bench, "Sit left");
        Entity rightSit = FetchRequiredChild(bench, "Sit right");

        while (true)
        {
            yield return Wait.ForMessage<IsBeingSitMessage>(bench);

            Entity fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.DoNotActivate);

            // Read before any move so it can be compared with both anchors.
            Vector2 fangPosition = fang.GetPosition().ToVector2();
            Entity? player = World.TryGetUniqueEntityPlayer();
            // A missing player, or a player without IsSittingComponent, skips this message and
            // leaves the dialog unchanged.
            if (player is null || player.TryGetIsSitting() is not IsSittingComponent isSitting)
            {
                yield return Wait.NextFrame;
                continue;
            }

            // The override comes after the sitting check but before the position check, so it is
            // applied even if the NPC stays where it is.
            DialogueServices.SetOverrideSituation(NpcServices.InteractionTarget(fang), SituationOrigin.Interaction, _dialogs[0]);

            if (fang.IsActive && (fangPosition == leftPosition || fangPosition == rightPosition))
            {
                yield return Wait.NextFrame;
                continue;
            }

            Vector2 targetPosition;

            // Example: the player is on "Sit left", so the NPC goes to rightPosition and "Sit
            // right" is deactivated.
            if (isSitting.EntityBeingSit == leftSit.EntityId)
            {
                targetPosition = rightPosition;
                rightSit.Deactivate();
            }
            else if (isSitting.EntityBeingSit == rightSit.EntityId)
            {
                targetPosition = leftPosition;
                leftSit.Deactivate();
            }
            else
            {
                yield return Wait.NextFrame;
                continue;
            }

            // An already active NPC plays disappear first; an inactive one is activated directly.
            if (fang.IsActive)
            {
                fang.SetDisableDropShadow();
                RoadEntityServices.PlayAnimationOrSprite(fang, "disappear", AnimationOverloadProperties.Destroy | AnimationOverloadProperties.UseColliderAsAnchor);
                yield return Wait.ForMessage<AnimationCompleteMessage>(fang, 0.7f);
            }
            else
            {
                fang.Activate();
            }

            fang.SetDisableDropShadow();
            fang.SetPosition(targetPosition);

            fang.PlayAnimationOverload(["appear", "lean_s", "lean_idle_s"], AnimationOverloadProperties.SyncAnimations | AnimationOverloadProperties.UseCaseInsensitiveAnimation);
            yield return Wait.ForMessage<AnimationCompleteMessage>(fang, 0.7f);

            if (OnAppear is { } onAppear)
            {
                // Here the NPC itself is the third argument. The player is known to be non-null
                // from the earlier check.
                onAppear.Interact(World, player, fang);
            }

            // Exact equality again, so any change of position, however small, ends this wait.
            while (fang.GetPosition().ToVector2() == targetPosition)
            {
                yield return Wait.NextFrame;
            }

            // Both seats are reactivated, including the one that was never deactivated.
            leftSit.Activate();
            rightSit.Activate();
        }

    }
}
