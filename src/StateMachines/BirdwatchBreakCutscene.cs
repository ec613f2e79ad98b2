/*
 * Drives a break activity at a bench. Idle polls each frame until an OnBreakActivityChosenMessage
 * sets _activityTaken, then PassTime seats the player on the bench's "Sit down" child and waits
 * out the advance-time UI. If the entity that was interacted with still exists, it plays a
 * fly-away animation and moves and fades that entity, then hides it and restores its sprite and
 * position. PassTime then sends the player a "relief" animation event, advances the slot, clears
 * all fields through ResetWatch and returns to Idle. _activityTaken and _source are serialized;
 * the cached sprite and position are not.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using System.Numerics;
using Bang.Entities;
using Road.Messages;
using Murder.Serialization;
using Bang.Components;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using Road.Systems;
using Murder.Messages;
using Murder.Components;
using Murder.Services;
using Murder.Attributes;

namespace Road.StateMachines;

public class BirdwatchBreakCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Null means no activity is pending, and Idle keeps waiting while it stays null.
    /// </summary>
    [Serialize, HideInEditor]
    private Guid? _activityTaken = null;

    /// <summary>
    /// Entity id of what the player interacted with to choose the activity; -1 when there is none.
    /// </summary>
    [Serialize, HideInEditor]
    private int _source = -1;

    /// <summary>
    /// Original position and sprite of the source, captured before the fly-away so they can be put
    /// back afterwards.
    /// </summary>
    private Vector2? _sourcePosition;
    private SpriteComponent? _sourceSprite;
    public BirdwatchBreakCutscene() : base()
    {
        State(Idle);
    }
    public IEnumerator<Wait> Idle()
    {
        while (_activityTaken is null)
        {
            yield return Wait.NextFrame;
        }
        yield return GoTo(PassTime);
    }

    public IEnumerator<Wait> PassTime()
    {
        Entity bench = FetchRequiredTarget("bench");
        Entity? playerAnchor = bench.TryFetchChild("Sit down");

        // Without the seat anchor the activity is dropped and the machine returns to Idle, so it
        // can be triggered again.
        if (playerAnchor is null)
        {
            GameLogger.Warning($"Missing targets for {GetType().Name}.");
            _activityTaken = null;
            yield return GoTo(Idle);
            yield break;
        }

        // entity that was interacted with
        Entity? source = World.TryGetEntity(_source);
        source?.RemoveAlpha();
        // The source stays busy for the whole cutscene; RemoveBusy near the end releases it.
        source?.SetBusy();

        Entity player = World.GetUniqueEntityPlayer();
        player.SetIsSitting(playerAnchor.EntityId);
        player.SetPosition(playerAnchor.GetGlobalPosition());

        // The sit routine is started here but not awaited, unlike in AfterDinnerTableCutscene.
        SitDownSystem.SitDown(player, playerAnchor.GetSitDown());

        yield return Wait.NextFrame;

        // These using declarations live until PassTime ends, so the border and freeze cover the
        // whole fly-away.
        using var border = new CinematicBorder(World);
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);



        while (World.TryGetUniqueAdvanceTimeUiShowing() is not null)
        {
            yield return Wait.NextFrame;
        }

        yield return Wait.ForSeconds(1);

        // A second border is created with the extra flag set and is held alongside the first.
        using var border2 = new CinematicBorder(World, true);

        if (source is not null)
        {
            Entity? effects = source?.TryFetchChild("Effects");

            effects?.SetAlpha(0);
            // Captures the sprite and position before the animation and the move change them.
            SpriteComponent sprite = _sourceSprite ?? source!.GetSprite();
            _sourceSprite = sprite;

            Vector2 sourcePosition = _sourcePosition ?? (source!.GetGlobalPosition());
            _sourcePosition = sourcePosition;
            source!.PlaySpriteAnimationWithOffset(50, "fly-prepare", "fly");

            // Waits at most one second for the preparation animation to complete.
            yield return Wait.ForMessage<AnimationCompleteMessage>(source!, 1f);

            // Moves the source 50 units right and 70 up over 3 seconds; after 2 seconds the fade
            // starts, and the following 1-second wait covers the fade.
            source!.SetMoveToPerfect(source!.GetGlobalPosition() + new Vector2(50, -70), 3f, Murder.Utilities.EaseKind.BackIn);

            yield return Wait.ForSeconds(2);

            source.SetFadeSprite(1f);


            yield return Wait.ForSeconds(1);
            effects?.RemoveAlpha();

            // The source ends at alpha 0 with its original sprite and position, so it sits hidden
            // at its starting spot.
            source!.SetAlpha(0);
            source.RemoveBusy();

            source!.SetSprite(_sourceSprite.Value);
            source!.SetPosition(_sourcePosition.Value);
            effects = null;
        }

        
        player.SendAnimationEventMessage("relief");

        PlayerServices.AfterSlotAdvance();
        ResetWatch();
        yield return GoTo(Idle);
    }

    private void ResetWatch()
    {
        _activityTaken = null;
        _source = -1;
        _sourceSprite = null;
        _sourcePosition = null;
    }

    /// <summary>
    /// Each new choice first clears any earlier state and then records the activity and its source;
    /// setting _activityTaken is what releases Idle's loop.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is OnBreakActivityChosenMessage takeActivity)
        {
            ResetWatch();

            _activityTaken = takeActivity.Activity;
            _source = takeActivity.From;
        }
    }
}
