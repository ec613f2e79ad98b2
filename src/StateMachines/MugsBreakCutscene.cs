/*
 * Runs a nap cutscene during the bar break. Idle polls each frame until OnMessage stores a chosen
 * activity id in _activityTaken. PassTime then seats the player on the sit child of the "stool"
 * target. It branches to PassWithGunter when Gunter is active and nearby, and to PassByHerself
 * otherwise. Both nap states freeze the player under cinematic borders and wait for the
 * advance-time UI to close. They then call PlayerServices.AfterSlotAdvance, clear _activityTaken
 * and return to Idle, so the cutscene can run again on the next choice.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System.Numerics;

namespace Road.StateMachines;

public class MugsBreakCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Null means no activity has been chosen and Idle keeps waiting. The value is only tested for
    /// presence, never read.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private Guid? _activityTaken;

    /// <summary>
    /// Dialogue situation that PassWithGunter plays through Talk after the player's emote stops.
    /// </summary>
    public readonly SituationComponent GunterWakeUp = new();

    public MugsBreakCutscene()
    {
        State(Idle);
    }

    /// <summary>
    /// Wait until we chose an activity during the break.
    /// </summary>
    public IEnumerator<Wait> Idle()
    {
        while (_activityTaken is null)
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(PassTime);
    }

    /// <summary>
    /// Here we deal with the case we're taking a nap at the bar.
    /// </summary>
    public IEnumerator<Wait> PassTime()
    {
        // The seat is the sit child of the required "stool" target. If it is null, the state
        // clears _activityTaken and returns to Idle, so a later choice can try again.
        Entity? stool = SitDownSystem.TryGetSitChild(FetchRequiredTarget("stool", nameof(PassTime)));
        if (stool is null)
        {
            GameLogger.Warning("Missing targets for MugsBreakCutscene.", nameof(PassTime));
            _activityTaken = null;
            yield return GoTo(Idle);
            yield break;
        }

        // Grab the player and move them.
        Entity player = World.GetUniqueEntityPlayer();

        // Make player sit down.
        player.SetIsSitting(stool.EntityId);
        // The player is placed on the stool's global position before SitDown applies the stool's
        // sit data.
        player.SetPosition(stool.GetGlobalPosition());
        SitDownSystem.SitDown(player, stool.GetSitDown());

        // One frame passes after seating before Gunter's proximity is checked.
        yield return Wait.NextFrame;

        // See if we're next to Gunter.
        Entity? gunter = NpcServices.FindEntityWithNpcId(World, NpcId.Gunter);
        // Gunter must exist, be active and pass IsCloseBy with a limit of 2.
        if (gunter != null && gunter.IsActive && IsCloseBy(player, gunter, 2))
        {
            yield return GoTo(PassWithGunter);
        }

        yield return GoTo(PassByHerself);
    }

    public IEnumerator<Wait> PassByHerself()
    {
        using CinematicBorder _ = new(World);
        using FreezeForCutscene __ = new(World, FreezeForCutsceneFlags.StopPlayer);

        Entity player = World.GetUniqueEntityPlayer();

        // Play the animation!
        Guid? overrideSit = Road.Services.LibraryServices.TryGetAnimation(PlayerAnimation.Sit);
        // The nap animation ignores facing and freezes. overrideSit may be null and is passed
        // through as given.
        player.PlayAnimationOverload("closer_se_idle", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.Freeze, 0, overrideSit);

        // Play the Zzz.
        RoadDialogueServices.PlayZzzEmote(player, World);

        // While the advance-time UI is showing, this loop yields every frame. The wake-up steps
        // start only after the UI closes.
        while (World.TryGetUniqueAdvanceTimeUiShowing().HasValue)
        {
            yield return Wait.NextFrame;
        }

        yield return Wait.ForSeconds(1);
        RoadDialogueServices.StopEmote(player);

        yield return Wait.ForSeconds(1);

        PlayerServices.AfterSlotAdvance();

        // Clearing the id keeps Idle waiting for the next OnBreakActivityChosenMessage instead of
        // replaying the nap at once.
        _activityTaken = null;
        yield return GoTo(Idle);
    }

    public IEnumerator<Wait> PassWithGunter()
    {
        // The parent supplies the "gunter" anchor that Gunter is moved to.
        Entity myEntity = Entity.TryFetchParent()!;
        Entity? gunter = NpcServices.FindEntityWithNpcId(World, NpcId.Gunter);

        if (myEntity is null || gunter == null)
        {
            GameLogger.Warning("Missing targets for MugsBreakCutscene.", nameof(PassWithGunter));
            _activityTaken = null;
            yield return GoTo(Idle);
            yield break;
        }

        using CinematicBorder _ = new(World);
        using FreezeForCutscene __ = new(World, FreezeForCutsceneFlags.StopPlayer);

        Entity player = World.GetUniqueEntityPlayer();

        // Play the animation!
        Guid? overrideSit = Road.Services.LibraryServices.TryGetAnimation(PlayerAnimation.Sit);
        player.PlayAnimationOverload("closer_se_idle", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.Freeze, 0, overrideSit);

        // Play the Zzz.
        RoadDialogueServices.PlayZzzEmote(player, World);

        // Gunter's starting position is captured here so he can walk back to it after the talk.
        Vector2 gunterPosition = gunter.GetGlobalPosition();
        // The using block ends only after Gunter has walked back, so the suspension covers the
        // whole scene.
        using (SuspendNpcState suspendGunter = new(gunter)) // Keep gunter in our pocket until cutscene is over.
        {
            gunter.SetPosition(FetchRequiredAnchor(myEntity, "gunter", nameof(PassWithGunter)));
            gunter.PlayAnimationOverload(["lean_se", "leaned_se"], AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.Freeze, 15);

            while (World.TryGetUniqueAdvanceTimeUiShowing().HasValue)
            {
                yield return Wait.NextFrame;
            }

            yield return Wait.ForSeconds(2);
            RoadDialogueServices.StopEmote(player);

            yield return Wait.ForSeconds(1);

            yield return Wait.ForRoutine(Talk(GunterWakeUp));

            yield return Wait.ForSeconds(.5f);

            gunter.PlayAnimationOverload("lean_return_se", AnimationOverloadProperties.Freeze, 15);
            gunter.SetFacing(Direction.Down);

            // Waits for Gunter's AnimationCompleteMessage, bounded by 0.6 seconds.
            yield return Wait.ForMessage<AnimationCompleteMessage>(gunter, 0.6f);

            // The Y offset override is held while he walks back. It is removed once IsMoving turns
            // false.
            gunter.SetOverrideYOffset(-60);
            gunter.SetMoveTo(gunterPosition);

            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            gunter.RemoveOverrideYOffset();
        }

        PlayerServices.AfterSlotAdvance();

        _activityTaken = null;
        yield return GoTo(Idle);
    }

    protected override void OnMessage(IMessage message)
    {
        // base.OnMessage runs first. A later OnBreakActivityChosenMessage overwrites any choice
        // that is still pending.
        base.OnMessage(message);
        if (message is OnBreakActivityChosenMessage onActivitySelected)
        {
            _activityTaken = onActivitySelected.Activity;
        }
    }
}
