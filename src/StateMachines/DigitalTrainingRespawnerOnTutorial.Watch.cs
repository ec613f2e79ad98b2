using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Services;
using Murder.Utilities;
using Road.Core.Ui;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

public partial class DigitalTrainingRespawnerOnTutorial
{
    /// <summary>
    /// Digital sword created on the last respawn; a new one is made only once it is gone.
    /// </summary>
    [Serialize, HideInEditor]
    private int _swordId = -1;

    /// <summary>
    /// On each death (start message) the player fades out, comes back at the "reset" anchor with
    /// full health and stamina, and the digital sword is put back at the "sword" anchor.
    /// </summary>
    public IEnumerator<Wait> Watch()
    {
        Entity player = World.GetUniqueEntityPlayer();
        Vector2 respawnPosition = FetchRequiredAnchor("reset");
        RoadSaveData save = SaveServices.GetOrCreateSave();
        while (true)
        {
            yield return Wait.ForMessage<StartMessage>();
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

            player.PlayAnimationOverload("disappear", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.OverridePrevious);
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(player, 1);

            PlayerServices.InitializePlayer(World, player, NpcInitializeFlags.ForceReset);
            player.SetGlobalPosition(respawnPosition);
            player.PlayAnimationOverload("appear", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.OverridePrevious);
            player.SetFacing(Murder.Helpers.Direction.Up);

            yield return Wait.NextFrame;
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(player, 2);

            if (SwordDigital != Guid.Empty && World.TryGetEntity(_swordId) is null)
            {
                Entity sword = World.Create(SwordDigital);
                sword.SetGlobalPosition(FetchRequiredAnchor("sword"));
                _swordId = sword.EntityId;
            }

            save.SetPlayerHealth(World, save.MaxHealthWithModifier);
            save.SetStamina(World, (float)save.MaxStaminaWithModifiers, StaminaAlertStyle.NoAlert);
        }
    }
}
