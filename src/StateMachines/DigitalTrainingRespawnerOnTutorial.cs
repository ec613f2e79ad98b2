/*
 * Holds two cutscene state machines. The first starts in its Watch state and carries a prefab id.
 * The second checks once per second until the player is low on stamina, has no living enemy nearby
 * and the world is not frozen. It then points the camera at the "arrow" target for four seconds,
 * restores the camera, and waits for a StopMessage that hides the arrow and destroys the cutscene
 * entity.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using Road.StateMachines;
using Road.Systems;
using Road.Systems.Ui;
using Bang.Systems;

namespace Road.StateMachines;

public partial class DigitalTrainingRespawnerOnTutorial : CutsceneStateMachine
{
    [GameAssetId<Murder.Assets.PrefabAsset>]
    public readonly Guid SwordDigital = Guid.Empty;

    public DigitalTrainingRespawnerOnTutorial() : base()
    {
        State(Watch);
    }
}

/// <summary>
/// Watches for stamina and points the camera so player knows that they can return to the central area.
/// </summary>
public class DigitalTrainingStaminaWatcherCutscene : CutsceneStateMachine
{
    public DigitalTrainingStaminaWatcherCutscene() : base()
    {
        State(CheckEvery);
    }

    private IEnumerator<Wait> CheckEvery()
    {
        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();

        // The player is fetched once, so a player missing at the start stops the watcher for good.
        Entity? player = World.TryGetUniqueEntityPlayer();

        while(true)
        {
            if (player is null)
            {
                yield return Wait.Stop;
                yield break;
            }

            // All conditions must hold in the same check; stamina counts as low at 0.5 or below.
            if (player.IsActive && save.Stamina <= 0.5f &&
                !CombatServices.IsNearbyEnemyAlive(World, player) &&
                World.TryGetUniqueEntityFreezeWorld() is null)
                break;

            yield return Wait.ForSeconds(1);
        }

        yield return GoTo(WarnAboutArea);
    }

    private IEnumerator<Wait> WarnAboutArea()
    {
        // These using declarations keep the border and freeze in place until this routine ends.
        using var border = new CinematicBorder(World);
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        Entity camera = World.GetUniqueEntityCameraFollow();
        var oldFollow = camera.GetCameraFollow();
        // The previous follow setting and id target are stored so the camera can be returned to
        // them after it shows the arrow.
        var oldIdTarget = camera.TryGetIdTarget();

        Entity arrow = FetchRequiredTarget("arrow");
        arrow.Activate();

        camera.SetIdTarget(arrow.EntityId);
        camera.SetCameraFollow(true, CameraStyle.TowardsTarget);

        yield return Wait.ForSeconds(4f);

        camera.SetCameraFollow(oldFollow);
        // If the camera had no id target before, the arrow target is removed instead of being left
        // in place.
        if (oldIdTarget is IdTargetComponent oldIdTargetValue)
        {
            camera.SetIdTarget(oldIdTargetValue);
        }    
        else
        {
            camera.RemoveIdTarget();
        }

        yield return GoTo(WaitUntilRest);
    }

    private IEnumerator<Wait> WaitUntilRest()
    {
        // Only waits here, because the arrow cleanup and entity destruction are handled in
        // OnMessage.
        yield return Wait.ForMessage<StopMessage>();
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is StopMessage)
        {
            // The arrow is hidden before the cutscene entity is destroyed.
            FetchRequiredTarget("arrow").Deactivate();
            Entity.Destroy();
        }
    }
}
