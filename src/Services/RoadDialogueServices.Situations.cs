using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Services;
using Road.Assets;
using Road.Components.Interactions;
using Road.Core;

namespace Road.Services
{
    public static partial class RoadDialogueServices
    {
        /// <summary>
        /// The situation an npc interaction plays. A situation pushed on the entity by a cutscene,
        /// routine or map (OverrideSituation) wins and counts as a scripted event. Otherwise, for a
        /// known npc: its new important dialogue, then the entity's own situation when it has
        /// something to say, then the filler and finally the fallback dialogue of its profile.
        /// Without a profile, the entity's own situation.
        /// </summary>
        public static SituationComponent? GetSituationForNpc(this World world, NpcId? npcId, Entity interacted, out bool isScriptedEvent)
        {
            isScriptedEvent = false;
            if (interacted.TryGetOverrideSituation()?.Peek is SituationComponent scripted)
            {
                isScriptedEvent = true;
                return scripted;
            }

            SituationComponent? own = interacted.TryGetSituation();
            if (npcId is not NpcId id || NpcServices.TryMatchNpcProfile(LibraryServices.GetRoadLibrary(), id) is not NpcProfileAsset profile)
            {
                return own;
            }

            if (DialogueServices.HasNewDialogue(world, interacted, profile.ImportantDialogue))
            {
                return profile.ImportantDialogue;
            }

            if (own is SituationComponent scene && DialogueServices.HasDialogue(world, interacted, scene))
            {
                return scene;
            }

            if (DialogueServices.HasDialogue(world, interacted, profile.FillerDialogue))
            {
                return profile.FillerDialogue;
            }

            return profile.FallbackDialogue;
        }

        /// <summary>
        /// Shows the "Balloon" child as the highlight when the interaction has something to say (or
        /// skips that check, see SkipDialogueCheck). <paramref name="applyHighlight"/> tells whether
        /// the balloon now stands for the highlight.
        /// </summary>
        public static void ApplyDialogueBalloonHighlight(World world, Entity interactionEntity, InteractOnRangeProperties properties, out bool applyHighlight)
        {
            applyHighlight = false;

            Entity? balloon = FetchBalloonTarget(interactionEntity);
            if (balloon is null)
            {
                return;
            }

            if (!properties.HasFlag(InteractOnRangeProperties.SkipDialogueCheck) &&
                !ShouldShowBalloon(world, interactionEntity, out _, out _))
            {
                return;
            }

            applyHighlight = true;

            // Already shown and not fading out: leave it as it is.
            if (!balloon.IsDeactivated && !balloon.HasDestroyOnAnimationComplete())
            {
                return;
            }

            balloon.RemoveDestroyOnAnimationComplete();
            balloon.Activate();
            EntityServices.PlaySpriteAnimationOnce(balloon, "appear");
        }
    }
}
