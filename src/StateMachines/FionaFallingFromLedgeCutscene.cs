/*
 * Drives the player's fall off a ledge into another world as a cutscene. The machine starts in
 * WaitUntilStart, which reads the save's FellIntoVillageRiver flag and then waits for a
 * StartMessage before running Fall. OnMessage also switches to Fall whenever a StartMessage
 * arrives. Fall freezes the player and shows cinematic borders, records the fall in the save,
 * plays the jump-down animation, then triggers a map transition to TargetWorld at EntranceId.
 */
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Serialization;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using System;
using System.Collections.Generic;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Messages;
using Road.Services;
using static Road.Services.MapServices;
using Road.Core;

namespace Road.StateMachines;

public partial class FionaFallingFromLedgeCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Entrance in TargetWorld where the player arrives after the transition.
    /// </summary>
    public readonly string EntranceId;

    [GameAssetId<WorldAsset>]
    public readonly Guid TargetWorld = Guid.Empty;

    [Serialize]
    [HideInEditor]
    private bool _gaveAnotherHint = false;

    [Serialize]
    [HideInEditor]
    private int _totalTimesCloseToEdge = 0;

    /// <summary>
    /// False keeps the current state out of saved data, so the save flag FellIntoVillageRiver is
    /// what records that the fall happened.
    /// </summary>
    protected override bool PersistStateOnSave => false;

    public FionaFallingFromLedgeCutscene()
    {
        State(WaitUntilStart);
    }

    private IEnumerator<Wait> WaitUntilStart()
    {
        // The first-lean state is entered only while the flag is still false; once Fall has set
        // it, the machine goes straight to waiting for StartMessage.
        if (!SaveServices.GetOrCreateSave().GameplayBlackboard.FellIntoVillageRiver)
        {
            yield return GoTo(WaitUntilLeanForTheFirstTime);
        }
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(Fall);
    }

    private IEnumerator<Wait> WatchForTutorial()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        while (!_gaveAnotherHint)
        {
            if (player is null || !player.IsActive)
            {
                yield return GoTo(Death);
                yield break;
            }

            if (player.HasIsLeaning())
            {
                while (true)
                {
                    if (!player.IsActive)
                    {
                        yield return GoTo(WaitUntilStart);
                    }

                    if (!player.HasIsLeaning())
                    {
                        break;
                    }
                    yield return Wait.NextFrame;
                }

                _totalTimesCloseToEdge++;
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Fall()
    {
        // These using declarations hold the freeze and borders until this enumerator is disposed,
        // and the loop at the end keeps Fall running, so they stay active for the rest of this
        // state.
        using var freezePlayer = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var cinematicBorders = new CinematicBorder(World);

        // Play the falling animation
        Entity? player = World.TryGetUniqueEntityPlayer();
        // With no player, the machine waits one frame and then parks in Death.
        if (player == null)
        {
            yield return Wait.NextFrame;
            yield return GoTo(Death);
            yield break;
        }
        
        // The jump animation starts only after the lean has ended.
        while (player.HasIsLeaning())
        {
            yield return Wait.NextFrame;
        }
        
        // This sets the flag that WaitUntilStart checks, so later runs skip the first-lean branch.
        SaveServices.SetGameplayValue("FellIntoVillageRiver", true);
        
        var jumpDown = LibraryServices.TryGetAnimation(PlayerAnimation.JumpOnLedge);
        EntityServices.PlayAnimationOverload(player, "jump_down", AnimationOverloadProperties.IgnoreFacing, 0, jumpDown);
        // When the animation completes, the renderer and mover are removed.
        player.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.RemoveRenderer | DestroyOnAnimationCompleteFlags.RemoveMover);

        // The drop shadow goes off 0.6 seconds in, and the transition fires at 1.5 seconds in
        // total.
        yield return Wait.ForSeconds(0.6f);

        player.SetDisableDropShadow();
        yield return Wait.ForSeconds(0.9f);
        
        // Trigger the transition
        MapServices.TriggerTransition(World, player, null, new TransitionInfo() { NextWorld = TargetWorld, NextEntrance = EntranceId });

        // The state idles here, so its using scopes stay open while the transition runs.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Terminal idle state with no way out.
    /// </summary>
    private IEnumerator<Wait> Death()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is StartMessage)
        {
            SwitchState(Fall);
        }
    }
}
