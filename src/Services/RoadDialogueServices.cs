/*
 * Provides the dialogue-side presentation helpers for entities. It turns item and activity
 * descriptions into display text, decides whether an NPC speech balloon should show, and finds or
 * creates the named "Balloon", "Emote" and "Reaction" children. It also sets text speed and plays
 * start or empty-dialogue sound events and emote animations. The target lookups resolve the root
 * entity, falling back to the interaction entity, and fetch a named child from it. Emotes instead
 * live on the given entity itself. GetOrCreateEmote reuses an existing "Emote" child and clears
 * its leftover scale, alpha, fade and destroy state, so one-shot and looping emotes can follow
 * each other on the same child.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.Core.Inventory;
using Road.Messages;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;


namespace Road.Services
{
    public static partial class RoadDialogueServices
    {
        public static string GetBreakActivityDescription(BreakActivityAsset asset)
        {
            // A missing description yields an empty string rather than null, so callers can
            // display the result directly.
            string? description = asset.FetchDescription();

            if (description is not null)
            {
                return StringHelper.Cleanup(description);
            }

            return string.Empty;
        }

        public static string GetItemDescription(Item item)
        {
            // A localized description wins over a dialogue description when both are set.
            if (item.LocalizedDescription is not null)
            {
                return StringHelper.Cleanup(item.LocalizedDescription.Value);
            }

            if (item.DialogueDescription is SituationComponent situation)
            {
                // All lines of the situation are joined with four newlines into one block of text.
                return DialogueServices.FetchAllLinesSeparatedBy(null, null, situation, "\n\n\n\n");
            }

            return string.Empty;
        }

        /// <summary>
        /// Both out values are assigned on every path, including when false is returned.
        /// </summary>
        public static bool ShouldShowBalloon(World world, Entity interactionEntity, out NpcId? npcId, out SituationComponent? situation)
        {
            Entity entity = interactionEntity.FindRootEntity();

            // The NPC id comes from the root entity first; a propagated id on the interaction
            // entity is only used when the root has none.
            npcId = entity.TryGetNpcId()?.Id;

            npcId ??= interactionEntity.TryGetPropagateNpcId()?.Id;
            situation = GetSituationForNpc(world, npcId, interactionEntity, out _);
            if (situation is null)
            {
                // This reassigns interactionEntity, so every check below uses the parent when the
                // situation was found there, or when neither entity has one.
                interactionEntity = interactionEntity.TryFetchParent() ?? interactionEntity;
                situation = GetSituationForNpc(world, npcId, interactionEntity, out _);
            }

            // With no situation and no NPC there is nothing to speak for.
            if (situation is null && npcId is null)
            {
                return false;
            }

            // Waiting-for-quest and generic NPCs show a balloon even when no dialogue is currently
            // available.
            if (entity.HasWaitingForQuest() || interactionEntity.HasGenericNpcId())
            {
                return true;
            }

            // Hiding needs all three: a hide reason (a hide or ignore flag, or no NPC id), no
            // event to play on empty dialogue, and no available dialogue. For example, a null
            // npcId with a situation that has dialogue still shows the balloon.
            if ((interactionEntity.HasHideBalloonOnNoDialogue() ||
                entity.HasIgnoreNpcUi() ||
                interactionEntity.HasIgnoreNpcUi() ||
                npcId is null) &&
                interactionEntity.HasPlayEventOnEmptyDialogue() == false &&
                (situation is null ||
                DialogueServices.HasDialogue(world, interactionEntity, situation.Value) == false))
            {
                return false;
            }

            return true;
        }

        public static bool CanHighlight(World world, Entity interactionEntity, InteractOnRangeProperties properties)
        {
            // When the flag is set but the entity has no situation, highlighting is still allowed.
            if (properties.HasFlag(InteractOnRangeProperties.OnlyHighlightWithSituation))
            {
                if (interactionEntity.TryGetSituation() is SituationComponent situation)
                {
                    return DialogueServices.HasDialogue(world, interactionEntity, situation);
                }
            }

            return true;
        }

        public static void RemoveDialogueBalloonHighlight(Entity interactionEntity)
        {
            Entity? highlightRoot = FetchBalloonTarget(interactionEntity);

            // An entity that already has DestroyOnAnimationComplete is mid-disappear, so returning
            // avoids restarting the "disappear" animation.
            if (highlightRoot is null || highlightRoot.IsDeactivated || highlightRoot.HasDestroyOnAnimationComplete())
            {
                return;
            }

            EntityServices.PlaySpriteAnimationOnce(highlightRoot, "disappear");
            // The balloon is deactivated rather than destroyed once the animation ends, so the
            // same child can be found and shown again.
            highlightRoot.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Deactivate);
        }

        public static Entity? FetchBalloonTarget(Entity interactionEntity)
        {
            // The root is preferred so every part of a composite entity shares the same balloon.
            Entity? entity = interactionEntity.FindRootEntity() ?? interactionEntity;
            return entity?.TryFetchChild("Balloon");
        }

        public static Entity? FetchEmoteTarget(Entity interactionEntity)
        {
            Entity? entity = interactionEntity.FindRootEntity() ?? interactionEntity;
            return entity?.TryFetchChild("Emote");
        }

        public static Entity? FetchReactionTarget(Entity interactionEntity)
        {
            Entity? entity = interactionEntity.FindRootEntity() ?? interactionEntity;
            return entity?.TryFetchChild("Reaction");
        }

        /// <summary>
        /// The reaction child is looked up on the root and, when missing, created on the root as
        /// well.
        /// </summary>
        public static Entity FetchOrCreateReactionTarget(World world, Entity interactionEntity)
        {
            Entity? reaction = FetchReactionTarget(interactionEntity);
            if (reaction is null)
            {
                // The new reaction entity starts with no components; callers add what they need.
                reaction = world.AddEntity();
                (interactionEntity.FindRootEntity() ?? interactionEntity).AddChild(reaction.EntityId, "Reaction");
            }

            return reaction;
        }

        public static System.Guid GetSpeakerForNpc(NpcId id)
        {
            // Guid.Empty signals "no speaker" both when the NPC has no profile mapping and when
            // the profile asset cannot be loaded.
            if (!LibraryServices.GetRoadLibrary().NpcProfiles.TryGetValue(id, out Guid library))
            {
                return Guid.Empty;
            }
            var asset = Murder.Game.Data.TryGetAsset<NpcProfileAsset>(library);
            if (asset is null)
            {
                return Guid.Empty;
            }
            return asset.SpeakerAsset;
        }


        public static float GetTextSpeedMultiplier()
        {
            // The lower bound keeps text moving when the preference is zero or negative; a
            // preference of 0 becomes 0.1.
            return Math.Max(0.1f, RoadGame.Preferences.TextSpeed);
        }

        /// <summary>
        /// How quick should the dialogue appear based on the given localization.
        /// </summary>
        public static float LocalizationSpeakerTimeModifier()
        {

            var preferenceSpeed = RoadDialogueServices.GetTextSpeedMultiplier();
            // Spanish and Brazilian Portuguese get three times the preference value; with a
            // preference of 1.5 the result is 4.5, otherwise 1.5.
            if (Game.Data.CurrentLocalization.Id == Murder.Assets.Localization.LanguageId.es ||
                Game.Data.CurrentLocalization.Id == Murder.Assets.Localization.LanguageId.pt_BR)
            {
                return 3.0f * preferenceSpeed;
            }
            return 1f * preferenceSpeed;
        }

        public static void CheckPlayEventOnDialogueEmpty(Entity e)
        {
            if (e.TryGetPlayEventOnEmptyDialogue() is PlayEventOnEmptyDialogueComponent component)
            {
                if (component.Events.Length > 0)
                {
                    // The presence of WaitForSecondsBefore marks an active cooldown, and it is
                    // only checked when a cooldown is configured.
                    if (component.WaitInSecondsUntilPlayAgain > 0 && e.HasWaitForSecondsBefore())
                    {
                        // It's waiting to play again
                        return;
                    }

                    _ = SoundServices.Play(component.Events.GetRandom(Game.Random));
                    // Removing the component turns every later call on this entity into a no-op.
                    if (component.Flags.HasFlag(PlayEventOnEmptyFlags.OnlyOnce))
                    {
                        e.RemovePlayEventOnEmptyDialogue();
                    }

                    if (component.WaitInSecondsUntilPlayAgain > 0)
                    {
                        // The cooldown starts only after an event has actually played.
                        e.SetWaitForSecondsBefore(component.WaitInSecondsUntilPlayAgain);
                    }
                }
            }
        }

        public static void CheckPlayEventOnDialogueStart(Entity e)
        {
            if (e.TryGetPlayEventOnStartDialogue() is PlayEventOnStartDialogueComponent component)
            {
                if (component.Events.Length > 0)
                {
                    _ = SoundServices.Play(component.Events.GetRandom(Game.Random));
                    // Unlike the empty-dialogue variant, start events have no cooldown and play on
                    // every call until OnlyOnce removes them.
                    if (component.Flags.HasFlag(PlayEventOnStartFlags.OnlyOnce))
                    {
                        e.RemovePlayEventOnStartDialogue();
                    }
                }
            }
        }

        public static void PlayDropEmote(this Entity e, World world)
        {
            PlayEmoteOnce(world, e, "drop");
        }

        public static void PlayStartledEmote(this Entity e, World world)
        {
            PlayEmoteOnce(world, e, "startled");
        }

        public static void PlayGloomEmote(this Entity e, World world)
        {
            PlayEmoteOnce(world, e, "gloom");
        }

        public static void PlaySingEmote(this Entity e, World world)
        {
            PlayEmoteLoop(world, e, "music");
        }

        public static void PlayZzzEmote(this Entity e, World world)
        {
            PlayEmoteLoop(world, e, "zzz");
        }

        public static void StopEmote(this Entity e)
        {
            Entity? emote = TryFetchEmote(e);
            if (emote is null)
            {
                return;
            }

            // Clearing the animation-complete state before fading keeps the ending animation from
            // acting on the emote while it fades out over half a second and deactivates.
            emote.RemoveAnimationComplete();
            emote.SetFadeSprite(0.5f, FadeSpriteFlags.Alpha | FadeSpriteFlags.DeactivateOnEnd);
        }

        private static void PlayEmoteOnce(World world, Entity e, string animation)
        {
            Entity emote = GetOrCreateEmote(world, e);
            emote.PlaySpriteAnimation(animation);
            // One-shot emotes deactivate when their animation ends, leaving the child in place for
            // GetOrCreateEmote to reuse.
            emote.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Deactivate);
        }

        private static void PlayEmoteLoop(World world, Entity e, string animation)
        {
            Entity emote = GetOrCreateEmote(world, e);
            emote.PlaySpriteAnimation(animation);

            // Looping emotes fade in from zero to full alpha over half a second and have no end
            // trigger; they stay visible until StopEmote fades them out.
            emote.SetFadeSprite(Game.Now, Game.Now + 0.5f, 0f, 1f, FadeSpriteFlags.Alpha);
        }

        private static Entity GetOrCreateEmote(World world, Entity e)
        {
            Entity? emote = TryFetchEmote(e);
            if (emote is not null)
            {
                // Each reset removes state a previous one-shot, loop or stop may have left, so the
                // new animation starts visible and is not cut short by an old destroy or fade.
                emote.Activate();
                emote.RemoveScale();
                emote.RemoveAlpha();
                emote.RemoveFadeSprite();
                emote.RemoveDestroyOnAnimationComplete();
                return emote;
            }

            RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
            // New emotes are instantiated from the emote effect prefab in the game's library
            // asset.
            emote = AssetServices.Create(world, library.Effects.Emote.Guid);
            e.AddChild(emote.EntityId, "Emote");
            return emote;
        }

        public static Entity? TryFetchEmote(this Entity e)
        {
            // The lookup is on the entity itself, not its root, matching where GetOrCreateEmote
            // attaches the child.
            if (e.TryFetchChild("Emote") is Entity emote)
            {
                return emote;
            }

            return null;
        }
    }
}
