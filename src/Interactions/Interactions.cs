/*
 * Defines interaction structs that run when an entity is interacted with, through Interact(world,
 * interactor, interacted). They cover picking up and throwing items, quest and NPC-introduction
 * save updates, and NPC drink, emote, facing, movement, reaction and animation effects. Most of
 * them find their NPC by NpcId through NpcServices and return silently when it is not found. Timed
 * behaviour runs as coroutines that yield Wait values, and several of these freeze the player with
 * FreezeForCutscene until the coroutine ends. Picking and dropping share state through the
 * player's HoldingItemComponent: Interact chooses Pick or Drop from it, and Drop clears it.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using Road.Assets;
using Road.Components;
using Road.Components.Objects;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;
using static Bang.StateMachines.Wait;
using static Murder.Services.EntityServices;
using static Murder.Game;
using Murder.Core.Graphics;

namespace Road.Interactions;


/// <summary>
/// Pick an item with the hands and hold it in front of the player.
/// </summary>
[EventMessages(EventMessageAttributeFlags.CheckDisplayOnly, "pick", "drop")]
public readonly struct PickItemInteraction : IInteraction
{
    public PickItemInteraction() { }

    /// <summary>
    /// Toggles between picking up and dropping. If the interactor already holds something, this
    /// press drops the held item, even when a different item was interacted with. Otherwise it
    /// starts the Pick coroutine on the interacted item's root entity.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        GameLogger.Verify(interacted is not null);
        
        Entity? root = interacted.FindRootEntity();

        // Are we already holding something?
        if (interactor.TryGetHoldingItem() is HoldingItemComponent hold)
        {
            // We are already dropping the something...
            if (hold.Dropping)
            {
                // Repeated presses while a drop is already pending are ignored, so Drop is not
                // started twice for the same item.
                return;
            }

            // The root is reused when it is the held item; otherwise the held entity is looked up
            // by id, and it may be null if that entity no longer exists. Drop handles a null
            // target.
            Entity? heldEntity = root;
            if (hold.Item != heldEntity.EntityId)
            {
                heldEntity = world.TryGetEntity(hold.Item);
            }

            // Remove the item and start the coroutine
            interactor.SetHoldingItem(hold.Drop());
            world.RunCoroutine(Drop(world, interactor, heldEntity));
            return;
        }

        // The "solid" child is turned off while the item is carried and turned back on by DoDrop
        // once the item lands.
        Entity? child = root.TryFetchChild("solid");
        
        if (child is not null)
        {
            // Allow the player to walk over the item
            child.Deactivate();
        }
        
        // Blocks further button-press interaction on the interacted entity while it is being
        // picked up.
        interacted.SetDisableInteractOnButtonPress();

        // Initialize the coroutine for pick
        world.RunCoroutine(Pick(world, interactor, root));
    }

    /// <summary>
    /// Runs the pickup sequence. The player is frozen for the whole coroutine, because the
    /// using-disposal of FreezeForCutscene happens only when the iterator finishes. The coroutine
    /// waits for the pickup animation to complete, with a limit of 5 passed to ForMessage, and then
    /// attaches the item above the player.
    /// </summary>
    private IEnumerator<Wait> Pick(World world, Entity player, Entity target)
    {
        // Create freeze components and freeze everything!
        using var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);

        target.RemoveVelocity();

        player.Face(target);

        // Play animation...
        player.PlayAnimationOverload("pickup");

        var message = Wait.ForMessage<AnimationCompleteMessage>(player, 5);
        yield return message;
        
        // The holding component is set only after the animation wait, so the item counts as held
        // only once the animation has completed or the wait has run out.
        player.SetHoldingItem(target.EntityId);
        target.SendAnimationEventMessage("pick");
        target.SetVerticalPosition(17, 0, false);
        target.SetGlobalPosition(player.GetGlobalPosition());
        target.SetDisableDropShadow();

        if (!target.HasInteractMessage())
        {
            target.SendInteractMessage(interactor: player);
        }

        // Switches the player to the carry sprite for the backpack hoodie outfit when the library
        // provides one; otherwise the current sprite stays.
        if (LibraryServices.GetPlayerStyles().GetAgentSprite(PlayerClothes.PlayerHoodieWithBackpack, PlayerAnimation.Carry) is AgentSpriteComponent agentSprite)
        {
            player.SetAgentSprite(agentSprite);
        }

        // Enables the item's "Drop" child for button presses; Drop disables it again.
        target.TryFetchChild("Drop")?.RemoveDisableInteractOnButtonPress();

        var road = LibraryServices.GetRoadLibrary();
        // The Carrying buff added here is removed in Drop, so the two must stay paired.
        SaveServices.GetOrCreateSave().AddBuff(world, player, road.Buffs.Carrying);
    }

    /// <summary>
    /// Releases the item. It clears the holding state and reinitialises the player before anything
    /// else, so even with a null target the player ends up empty-handed and not stuck in the carry
    /// state. The item is then thrown, and the coroutine waits in two phases: first until the
    /// item's Z reaches 0, when it becomes solid again, then until its ZVelocity is 0, when pickup
    /// is re-enabled.
    /// </summary>
    public static IEnumerator<Wait> Drop(World world, Entity player, Entity? target, Vector2? direction = null)
    {
        player.RemoveHoldingItem();
        PlayerServices.InitializePlayer(world, player, NpcInitializeFlags.None);

        if (target is null)
        {
            yield return Wait.Stop;
            yield break;
        }

        // An explicit direction overrides the player's facing, which lets callers throw the item
        // elsewhere.
        ThrowItem(player, target, direction);

        if (!target.HasInteractMessage())
        {
            target.SendInteractMessage(player);
        }

        target.RemoveDisableDropShadow();
        target.TryFetchChild("Drop")?.SetDisableInteractOnButtonPress();

        target.SendAnimationEventMessage("drop");

        var library = LibraryServices.GetRoadLibrary();
        SaveServices.GetOrCreateSave().RemoveBuff(world, player, library.Buffs.Carrying);

        Entity? pickup = target.TryFetchChild("Pickup");

        // Wait for the item to land...
        while (target.HasVerticalPosition() && target.TryGetVerticalPosition() is not { Z: 0.0f })
        {
            yield return Wait.NextFrame;
        }

        DoDrop(target);

        while (target.HasVerticalPosition() && target.TryGetVerticalPosition() is not { ZVelocity: 0.0f })
        {
            yield return Wait.NextFrame;
        }

        // Pickup is re-enabled only after the item stops bouncing, so it cannot be grabbed
        // mid-air.
        pickup?.RemoveDisableInteractOnButtonPress();
    }

    /// <summary>
    /// Builds the throw velocity from the given direction or the interactor's facing, scaled by
    /// 150, plus 1.25 times the interactor's own velocity. For example, direction (1,0) with the
    /// player moving at (40,0) gives (150,0) + (50,0) = (200,0).
    /// </summary>
    public static void ThrowItem(Entity interactor, Entity itemEntity, Vector2? direction)
    {
        // Throw it over the head of the player
        itemEntity.SetVerticalPosition(15, -50, true);

        Vector2 v = direction ?? interactor.GetFacing().Direction.ToVector();
        v *= 150;

        if (interactor.TryGetVelocity() is { Velocity: var velocity })
        {
            v += velocity * 1.25f;
        }
        
        itemEntity.SetVelocity(v);
    }

    /// <summary>
    /// Reactivates the "solid" child that Interact deactivated at pickup; items without one are
    /// left untouched.
    /// </summary>
    public static void DoDrop(Entity itemEntity)
    {
        var solid = itemEntity.TryFetchChild("solid");
        if (solid is not null)
        {
            // Make the item solid again
            solid.Activate();
        }
    }
}


/// <summary>
/// Updates the quest state of one NPC. By default it advances the quest and does not start one;
/// when both flags are set, the advance happens before the quest is started.
/// </summary>
public readonly struct AdvanceQuestInteraction : IInteraction
{
    public readonly NpcId NpcId = NpcId.None;

    public readonly bool StartQuest;
    
    public readonly bool AdvanceQuest = true;

    public AdvanceQuestInteraction()
    {
    }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (AdvanceQuest)
        {
            StoryServices.AdvanceQuestForNpc(NpcId, world);
        }

        if (StartQuest)
        {
            SaveServices.GetOrCreateSave().StartNpcQuest(NpcId);
        }
    }
}

public readonly struct IntroduceNpcInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;
    
    public IntroduceNpcInteraction(){}

    /// <summary>
    /// Records in the save that the NPC with Id has been met; the interactor and interacted
    /// entities are not used.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        SaveServices.GetOrCreateSave().MeetNpc(world, Id);
    }
}

public readonly struct IntroduceNpcNameInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;
    public IntroduceNpcNameInteraction() { }

    /// <summary>
    /// Unlocks the NPC's name in the save and always plays the learned-name UI sound, whether or
    /// not the name was already known.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        SaveServices.GetOrCreateSave().UnlockNpcName(world, Id);
        SoundServices.Play(LibraryServices.GetUiSoundDatabase().DialogueSounds.LearnedCharacterName);
    }
}

public readonly struct JumpOnConversationInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;

    public JumpOnConversationInteraction() { }

    /// <summary>
    /// Makes the NPC with Id jump by setting its vertical position. The interacted entity only has
    /// to be non-null; it is not otherwise used.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? target = NpcServices.FindEntityWithNpcId(world, Id);

        if (interacted is null || target is null)
        {
            return;
        }

        target.SetVerticalPosition(2, -100, true);
    }
}

/// <summary>
/// Plays a drink effect on an NPC and afterwards runs the OnDone interactions.
/// </summary>
public readonly struct NpcDrinkInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;

    public readonly ImmutableArray<IInteractiveComponent> OnDone = ImmutableArray<IInteractiveComponent>.Empty;

    /// <summary>
    /// A null value is treated as 0, and 0 shows no floating text.
    /// </summary>
    public readonly int? FakeStaminaRecovered = 0;

    public NpcDrinkInteraction()
    {
    }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? target = NpcServices.FindEntityWithNpcId(world, Id);
        if (target is null)
        {
            return;
        }

        world.RunCoroutine(DoDrink(world, target, FakeStaminaRecovered ?? 0, OnDone));
    }

    /// <summary>
    /// Spawns the drink particle on the NPC and shows the stamina text. It then freezes the player
    /// under a cinematic border for 1.5 s, runs the pending effects, and holds for another 0.5 s.
    /// If the particle prefab cannot be created, the coroutine ends at once and the pending effects
    /// never run.
    /// </summary>
    public static IEnumerator<Wait> DoDrink(World world, Entity npc, int recoverStamina, ImmutableArray<IInteractiveComponent> pendingEffects)
    {
        var library = LibraryServices.GetRoadLibrary();
        Entity? reactorParticle = Game.Data.TryGetPrefab(library.Particles.Drink)?.CreateAndFetch(world);

        if (reactorParticle is null)
        {
            yield break;
        }

        reactorParticle.Reparent(npc);
        reactorParticle.SetGlobalPosition(npc.GetGlobalPosition());

        if (recoverStamina != 0)
        {
            Vector2 position = npc.GetPosition().ToVector2() + new Vector2(0, -10);
            RoadEffectServices.DrawText(world, position, $"+{recoverStamina}", new()
            {
                Color = Palette.Colors[8]
            });
        }

        using var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);
        using var cinematicEvent = new CinematicBorder(world);

        // Idle for 1.5s
        yield return Wait.ForSeconds(1.5f);

        foreach (IInteractiveComponent pending in pendingEffects)
        {
            // Pending effects receive the NPC as interactor and a null interacted entity, so any
            // component placed in OnDone has to cope with a null interacted.
            pending.Interact(world, npc, null!);
        }

        yield return Wait.ForSeconds(0.5f);
    }
}

/// <summary>
/// Plays an animation for a agentComponent
/// </summary>
public readonly struct PlayAgentAnimationInteraction : IInteraction
{
    public readonly ImmutableArray<string> Animations = ImmutableArray<string>.Empty;
    public readonly TargetEntity Target;
    public readonly AnimationOverloadProperties Flags = AnimationOverloadProperties.None;
    public readonly PlayAgentAnimationSettings Settings = PlayAgentAnimationSettings.None;
    public readonly float? Duration = null;
    public readonly SpriteFacingComponent? SupportedFacing;

    public PlayAgentAnimationInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        // Target is the interacted entity itself, or its parent when Target is Parent.
        Entity? target = interacted;
        if (Target == TargetEntity.Parent)
        {
            target = interacted?.TryFetchParent();
        }

        if (interacted is null || target is null)
        {
            return;
        }

        // Ignore animation if we are already animating...
        if (interacted!.HasStateMachine())
        {
            return;
        }
        
        if(Settings.HasFlag(PlayAgentAnimationSettings.Squish))
        {
            target.SetSquish(Murder.Utilities.EaseKind.BackInOut, Murder.Game.Now, 0.75f, 0.2f);
        }

        // With a Duration, the animation runs in a coroutine on the interacted entity and is
        // reverted afterwards; without one, the overload is set and left in place.
        if (Duration is float d)
        {
            interacted.RunCoroutine(AnimateForDuration(target!));
        }
        else
        {
            target!.PlayAnimationOverload(Animations, Flags);
        }
    }

    /// <summary>
    /// Plays the animations for Duration seconds, then restores whatever animation overload was
    /// there before, or removes the overload if there was none. The early stop only guards against
    /// a missing Duration.
    /// </summary>
    private IEnumerator<Wait> AnimateForDuration(Entity e)
    {
        if (Duration is not float d)
        {
            yield return Wait.Stop;
            yield break;
        }

        var previousAnimation = e.TryGetAnimationOverload();
        e.PlayAnimationOverload(Animations, Flags);

        // Idle for ...
        yield return Wait.ForSeconds(d);

        if (previousAnimation is AnimationOverloadComponent previous)
        {
            e.SetAnimationOverload(previous);
        }
        else
        {
            e.RemoveAnimationOverload();
        }
    }
}

public readonly struct PlayEmoteInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;
    public readonly EmoteKind Kind = EmoteKind.Gloom;

    public PlayEmoteInteraction() {}

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? target = NpcServices.FindEntityWithNpcId(world, Id);
        if (target is null)
        {
            return;
        }
        
        // Only the Gloom, Drop and Startled kinds have a case; any other kind finds the NPC and
        // does nothing.
        switch (Kind)
        {
            case EmoteKind.Gloom:
                RoadDialogueServices.PlayGloomEmote(target, world);
                break;
            case EmoteKind.Drop:
                RoadDialogueServices.PlayDropEmote(target, world);
                break;
            case EmoteKind.Startled:
                RoadDialogueServices.PlayStartledEmote(target, world);
                break;
        }
    }
}

public readonly struct ReactIfNearbyInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;

    public readonly ImmutableArray<IInteractiveComponent> Interactives = ImmutableArray<IInteractiveComponent>.Empty;

    [Tooltip("Other interactions if npc is not nearby...")]
    public readonly ImmutableArray<IInteractiveComponent>? Otherwise = null;

    public ReactIfNearbyInteraction()
    {
    }

    /// <summary>
    /// Runs Interactives only when the NPC can notice the player, and Otherwise when it can't. If
    /// the player or NPC is missing or the NPC is inactive, nothing runs at all, not even
    /// Otherwise.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        Entity? target = NpcServices.FindEntityWithNpcId(world, Id);
        if (interacted is null || player is null || target is null || !target.IsActive) return;
        
        // If I am too far away from the npc, play other effects
        if (!IsNpcNearby(world, player, target))
        {
            if (Otherwise is { } others)
            {
                foreach (IInteractiveComponent i in others)
                {
                    i.Interact(world, player, interacted);
                }
            }
            return;
        }

        // If the target has no dialogue for this situation, ignore this interaction...
        if(interacted.TryGetSituation() is { } s && !DialogueServices.HasDialogue(world, target, s))
        {
            return;
        }

        world.RunCoroutine(DoInteraction(world, player, target, interacted, Interactives));
    }

    /// <summary>
    /// The NPC counts as nearby only when it is active and in camera, and then either its squared
    /// cell offset from the player is below 16 or it has line of sight to the player. For example,
    /// an offset of (3,2) cells gives 13 and counts without line of sight, while (4,0) gives 16 and
    /// needs line of sight.
    /// </summary>
    public static bool IsNpcNearby(World world, Entity player, Entity npc)
    {
        if (!npc.IsActive)
        {
            return false;
        }

        Vector2 playerPosition = player.GetPosition().ToVector2();
        Point distance = npc.GetPosition().ToVector2().ToCellPoint() - playerPosition.ToCellPoint();

        if(!npc.HasInCamera())
        {
            return false;
        }

        // Way too close or the line of sight of the npc can see me...
        if (distance.LengthSquared() < 16 || PhysicsServices.HasLineOfSight(world, npc, player, 1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pauses the NPC, runs the reactions, turns the NPC toward the player while any dialogue line
    /// is active, then restores its facing and resumes it. SetOnReaction and PauseAgent are undone
    /// only at the end, so the coroutine has to run to completion.
    /// </summary>
    public static IEnumerator<Wait> DoInteraction(World world, Entity player, Entity npc, Entity interacted, ImmutableArray<IInteractiveComponent> interactives)
    {
        player.SetOnReaction();

        // Stop the npc
        npc.PauseAgent();

        // A moving NPC is stopped and given 0.5 s to settle before it reacts.
        if (npc.IsMoving())
        {
            npc.StopMoving();
            yield return Wait.ForSeconds(0.5f);
        }

        // Calculate what is the facing of this npc
        var facing = npc.TryGetFacing();
        Vector2 playerPosition = player.GetPosition().ToVector2();
        Vector2 npcPosition = npc.GetPosition().ToVector2();
        Vector2 distanceToNpc = playerPosition - npcPosition;
        Direction faceTowardsPlayer = DirectionHelper.FromVector(distanceToNpc);

        // Play the interaction of the two...
        foreach (IInteractiveComponent i in interactives)
        {
            i.Interact(world, player, interacted);
        }

        // Wait for 1 frame so all the interactions have played before checking for multiple lines.
        yield return Wait.NextFrame;

        // Wait for the line to end if any
        if (world.TryGetUniqueEntityLine() is not null)
        {
            // The NPC turns toward the player only when a line is actually spoken.
            npc.SetFacing(faceTowardsPlayer);

            while (world.TryGetUniqueEntityLine() is not null)
            {
                yield return Wait.NextFrame;
            }
        }

        // Wait for .5s
        yield return Wait.ForSeconds(0.5f);

        // Turn back to where we were facing
        if(facing is not null)
        {
            npc.SetFacing(facing.Value);
        }

        npc.UnpauseAgent();
        player.RemoveOnReaction();
    }
}

/// <summary>
/// General modifier for the "what does he says" value.
/// </summary>
public readonly struct ReactToConversationInteraction : IInteraction
{
    /// <summary>
    /// Amount of positive or negative interaction
    /// </summary>
    [Tooltip("Amount of positive or negative interaction")]
    [Range(-2, 2)]
    public readonly int Reaction = 0;

    public readonly NpcId Id = NpcId.None;

    public ReactToConversationInteraction()
    {
    }

    /// <summary>
    /// Adds charm for the NPC and shows a relationship feedback sprite, chosen by the Reaction
    /// value, over the NPC's speech balloon, or above the interacted position when there is no
    /// balloon.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? target = NpcServices.FindEntityWithNpcId(world, Id);
        if (interacted is null || target is null)
        {
            return;
        }

        var skin = LibraryServices.GetUiSkin();
        float startTime = NowUnscaled;
        string reaction = Reaction.ToString();

        // Add charm to the gameplay components
        if (NpcServices.GetCharmNameForNpc(Id) is string charmName)
        {
            // Negative reactions always cost exactly 1 charm, while other values are tripled. For
            // example, 2 gives 6, 0 gives 0, and -2 gives -1.
            SaveServices.GetOrCreateSave().AddCharmForNpc(Id, Reaction < 0 ? -1 : Reaction * 3);
        }

        // Draw the effect
        Entity targetToDraw = interacted!;
        Entity? speechBubble = RoadDialogueServices.FetchBalloonTarget(target);

        if (speechBubble is not null)
        {
            targetToDraw = speechBubble;
            targetToDraw!.Activate();
        }

        // The custom draw runs every frame until DrawSprite reports the animation complete. It
        // then removes itself and hides the balloon it activated. Capturing startTime once makes
        // the animation run from the moment of the interaction.
        targetToDraw.SetCustomDraw(new((render) =>
        {
            Vector2 position;
            if (speechBubble is not null)
            {
                position = speechBubble.GetGlobalPosition() + new Vector2(0, 5);
            }
            else
            {
                position = target.GetGlobalPosition() + new Vector2(0, -20);
            }

            if (RenderServices.DrawSprite(render.GameplayBatch, skin.FeedbackOnRelationship, position, new DrawInfo(0.6f)
            {
                Sort = RenderServices.YSort(position.Y + 40),
            }, new AnimationInfo()
            {
                Name = reaction,
                Start = startTime,
                Loop = true
            }).Complete)
            {
                targetToDraw!.RemoveCustomDraw();
                if (speechBubble is not null)
                {
                    speechBubble.Deactivate();
                }
            }
        }));
    }
}




public readonly struct SetNpcFacingAndMoveInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;
    public readonly Direction Direction = default;
    public readonly float MoveAfter = 0;
    public readonly Vector2 WhereToMove = Vector2.Zero;

    public SetNpcFacingAndMoveInteraction()
    {
    }

    /// <summary>
    /// Turns the NPC to Direction immediately and moves it after MoveAfter seconds.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? target = NpcServices.FindEntityWithNpcId(world, Id);
        if (target is null)
        {
            return;
        }

        target.SetFacing(Direction);

        world.RunCoroutine(WaitAndMove(target, MoveAfter, WhereToMove));
    }

    /// <summary>
    /// WhereToMove is an offset from the NPC's position after the wait, not from its position at
    /// the time of the interaction. For example, an NPC at (100,50) with offset (16,0) moves to
    /// (116,50). If the position is no longer valid, no move is issued.
    /// </summary>
    private static IEnumerator<Wait> WaitAndMove(Entity target, float moveAfter, Vector2 where)
    {
        yield return Wait.ForSeconds(moveAfter);

        if(EntityServices.GetGlobalPositionIfValid(target) is not Vector2 pos)
        {
            yield break;
        }

        Vector2 whereToMove = pos + where;
        target.SetMoveTo(whereToMove);
    }
}

/// <summary>
/// Sets NPC Facing.
/// </summary>
public readonly struct SetNpcFacingInteraction : IInteraction
{
    public readonly NpcId Id = NpcId.None;
    public readonly Direction Direction = default;
    public readonly FacingInteractionProperties Properties = FacingInteractionProperties.None;

    public SetNpcFacingInteraction()
    {
    }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? target;
        // In Player mode the player is turned and Id is ignored.
        if (Properties == FacingInteractionProperties.Player)
        {
            target = world.TryGetUniqueEntityPlayer();
        }
        else
        {
            target = NpcServices.FindEntityWithNpcId(world, Id);
        }
        if (target is null)
        {
            return;
        }

        target.TurnFaceTowards(Direction, 0.25f);
    }
}
