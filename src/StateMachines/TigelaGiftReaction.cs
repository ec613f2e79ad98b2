/*
 * Cutscene that sits in WaitUntilGifted until an OnGiftMessage arrives. OnMessage stores the
 * gifted item's Guid and switches to OnGiftReceived. That state freezes the player under cinematic
 * borders, pauses Tigela and records the gift in the save. It then plays one of two reactions
 * chosen by the amused flag from GiftNpc: a puke sequence that pushes a nearby player back, or a
 * heart effect with a charm point. Any dialogue reaction returned by GiftNpc is then played before
 * Tigela's agent resumes and the machine goes back to waiting.
 */
using System;
using System.Collections.Generic;
using Murder.Core.Ai;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Helpers;
using Road.Messages;
using Murder.Utilities.Attributes;
using System.Numerics;
using Murder.Messages;
using Bang.Components;
using Murder.Attributes;
using Murder.Core.Dialogs;
using System.Text.Json.Serialization;
using Road.Interactions;
using Murder.Components;

namespace Road.StateMachines;


public class TigelaGiftReaction : CutsceneStateMachine
{
    /// <summary>
    /// Set only by OnMessage right before the switch to OnGiftReceived, and kept out of JSON
    /// serialization.
    /// </summary>
    [JsonIgnore]
    private Guid _gift = Guid.Empty;
    public TigelaGiftReaction()
    {
        State(WaitUntilGifted);
    }

    /// <summary>
    /// The machine is not saved mid-reaction, so a load starts in WaitUntilGifted.
    /// </summary>
    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Idle state; all work is triggered from OnMessage.
    /// </summary>
    public IEnumerator<Wait> WaitUntilGifted()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    public IEnumerator<Wait> OnGiftReceived()
    {
        var player = World.TryGetUniqueEntityPlayer();
        var tigela = NpcServices.FindEntityWithNpcId(World, NpcId.Tigela);

        // If the player, Tigela or the gift asset can't be found, it logs an error and goes back
        // to waiting without changing the save.
        if (player is null || tigela is null || Game.Data.TryGetAsset<ItemAsset>(_gift) is not { } gift)
        {
            GameLogger.Error("Unable to find " + NpcId.Tigela + " or " + _gift + " on gift?");
            yield return GoTo(WaitUntilGifted);
            yield break;
        }

        // Both using scopes end when the iterator finishes or is disposed, releasing the borders
        // and the player freeze.
        using var borders = new CinematicBorder(World);
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        tigela.PauseAgent();

        var save = SaveServices.GetOrCreateSave();
        // amused picks the branch below; reaction, when not null, is the dialogue played at the
        // end.
        var reaction = save.GiftNpc(World, NpcId.Tigela, _gift, out var amused);

        var item = gift.Item;
        // Stores the lower-cased item name as the "GiftName" gameplay value before any dialogue
        // runs.
        SaveServices.SetGameplayValue("GiftName", item.FetchFormattedItemName().ToLower());

        GiveItemInteraction.Trigger(World, NpcId.Tigela, _gift, 1, false);

        yield return Wait.ForSeconds(0.5f);

        if (!amused)
        {
            EntityServices.PlayAnimationOverload(tigela, "puke-prepare", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
            yield return Wait.ForSeconds(0.25f);

            player.SetVerticalPosition(2f, -50f, true);

            var relative = tigela.GetGlobalPosition() - player.GetGlobalPosition();
            var direction = DirectionHelper.FromVector(relative);
            // Compares squared lengths to avoid a square root: a player 20 units away gives 400 <
            // 900, so they are moved 5 units back, away from Tigela.
            if (relative.LengthSquared() < 30 * 30)
            {
                player.SetMoveTo(player.GetGlobalPosition() - DirectionHelper.ToVector(direction) * 5f);
                yield return Wait.ForSeconds(0.5f);

                RoadEntityServices.StopMoving(player);
            }

            player.SetFacing(direction);
            yield return Wait.ForSeconds(3f);

            // Passes 3f to the wait for this entity's AnimationCompleteMessage.
            EntityServices.PlayAnimationOverload(tigela, "puke", AnimationOverloadProperties.Interruptable);
            yield return Wait.ForMessage<AnimationCompleteMessage>(tigela,3f);

            EntityServices.PlayAnimationOverload(tigela, "clean", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
            yield return Wait.ForSeconds(1f);
        }
        else
        {
            // The "Heart" child is optional; without it only the charm point is added.
            var heart = tigela.TryFetchChild("Heart");
            if (heart is not null)
            {
                heart.Activate();
                EntityServices.PlaySpriteAnimation(heart, "1");
                // The heart deactivates itself when its animation completes.
                heart.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Deactivate);
            }

            save.AddCharmForNpc(NpcId.Tigela, 1);
            yield return Wait.ForSeconds(1.5f);

            EntityServices.PlayAnimationOverload(tigela, "clean", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
            yield return Wait.ForSeconds(1f);
        }

        if (reaction is { } r)
        {
            // Runs the dialogue to the end before the agent is unpaused.
            yield return Wait.ForRoutine(Talk(r));
        }

        tigela.UnpauseAgent();
        yield return Wait.ForSeconds(0.5f);
        yield return GoTo(WaitUntilGifted);
    }

    protected override void OnMessage(global::Bang.Components.IMessage message)
    {
        // The base handling runs first, then a gift message replaces the current state.
        base.OnMessage(message);

        if (message is OnGiftMessage received)
        {
            this._gift = received.Item;
            SwitchState(OnGiftReceived);
        }
    }
}
