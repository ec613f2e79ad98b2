/*
 * A single use of the watering-can skill, run as a coroutine on a short-lived entity. It charges
 * stamina, freezes the player through a watering animation, then wets either the entity the player
 * targets or every collider in the grid cell ahead. Afterward it updates the watering to-do and
 * may have the player bark about unwatered crops. `RevertState` hands control back to the player,
 * and it runs on every exit path and on interrupt or skill-cast messages. The static
 * `_lastEntityThatWatered` is shared by all instances so only the newest cast can bark.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines.Skills;

public class WateringCan : StateMachine
{
    [GameAssetId<SpriteAsset>]
    [Serialize]
    private readonly Guid _playerWateringCanSprite = Guid.Empty;

    /// <summary>
    /// Keyed by the player's facing direction; a facing with no entry logs an error and ends the
    /// cast.
    /// </summary>
    [ChildId]
    [Serialize]
    private readonly ImmutableDictionary<Murder.Helpers.Direction, string> _particleChild = ImmutableDictionary<Murder.Helpers.Direction, string>.Empty;

    public WateringCan()
    {
        State(Water);
    }

    IEnumerator<Wait> Water()
    {
        var player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            Entity.Destroy();
            yield break;
        }

        var ui = LibraryServices.GetUiSkin();
        var saveData = SaveServices.GetOrCreateSave();

        // Each use costs 0.2 stamina. With 0.15 left, the tired warning plays, the machine waits
        // 0.25 s and the entity is destroyed without watering.
        if (!TrySpendStamina(World, 0.2f))
        {
            // You can't afford to do this!
            PlayerServices.PlayTooTiredWarning(ui, saveData, World, player);
            yield return Wait.ForSeconds(0.25f);
            Entity.Destroy();
            yield break;
        }

        // Make player stand still to perform the watering animation.
        player.RemoveMoveTo();
        player.SetVelocity(Vector2.Zero);
        player.AddDisableAgent();
        player.PlayAnimationOverload("process", 0, customSprite: _playerWateringCanSprite);
        player.SendAnimationEventMessage("water-action");

        yield return Wait.ForMessage<AnimationCompleteMessage>(player);

        // The player can be destroyed during the animation wait, so the cast ends here without
        // touching it.
        if (player.IsDestroyed)
        {
            Entity.Destroy();
            yield break;
        }

        var direction= player.GetFacing().Direction;

        if (!_particleChild.TryGetValue(direction, out string? value))
        {
            GameLogger.Error("Didn't find child direction for watering can");
            RevertState();
            Entity.Destroy();
            yield break;
        }

        var particle = Entity.TryFetchChild(value);
        particle?.Activate();

        // The cast also ends if the player's selected skills were stopped for interaction during
        // the animation.
        if (particle is null || player.IsDestroyed || player.HasStopSelectedSkillOf(StopSelectedFlags.Interact))
        {
            RevertState();
            Entity.Destroy();
            yield break;
        }

        // Find the collision we hit.
        Bang.Entities.Entity? target = player.HasIdTarget() ? World.TryGetEntity(player.GetIdTarget().Target) : null;

        var movingTowards = direction;

        bool success = false;
        // An explicit target takes priority over the grid. A crop belonging to Monica also sets a
        // gameplay flag, and any target counts as success.
        if (target is not null)
        {
            // Water specific crops
            if (target.TryGetIsNpcCrop() is { } npcCrop)
            {
                if (npcCrop.Id == Core.NpcId.Monica)
                {
                SaveServices.SetGameplayValue(nameof(Road.Core.Dialogs.GameplayBlackboard.WateredMonicaCrop), 1);
                }
            }
            target.SetWet(saveData.Time);
            success = true;
        }
        else
        {
            // Apply water to pot and pixel cells
            var delta = DirectionHelper.ToVector(movingTowards) * (Vector2)Grid.HalfCellDimensions * 1.2f;
            // The sample point is 1.2 half-cells ahead along the facing, 0.6 of a cell, so from a
            // cell's centre it lands in the neighbouring cell.
            var position = GridHelper.ToGrid(player.GetGlobalPosition() + delta);
            List<Murder.Core.Physics.NodeInfo<Entity>> cells = new();
            PhysicsServices.GetAllCollisionsAtGrid(World, position, ref cells);

            // Every entity colliding in that cell is wetted; success stays false only if the cell
            // is empty.
            foreach (var cell in cells)
            {
                // Anything that is wet - be it a crop or a pot or a pixel
                cell.EntityInfo.SetWet(saveData.Time);
                success = true;
            }
        }

        particle.SetDisableParticleSystem();
        RevertState();

        if (success)
        {
            // We watered the plant.
            SaveServices.SetStateValue("WateredPlants", true);
        }

        // Crops are queried after wetting, so anything just watered no longer counts as needing
        // water.
        var crops = World.GetEntitiesWith(typeof(CropComponent));
        CheckToCompleteWaterTodo(World, crops);
        // Records this cast as the latest; after 3 s only the most recent cast can trigger the
        // bark.
        _lastEntityThatWatered = Entity.EntityId;

        yield return Wait.ForSeconds(3f);
        // The bark only follows watering an explicit target that is not an NPC crop.
        if (target is not null && _lastEntityThatWatered == Entity.EntityId)
        {
            if (!target.HasIsNpcCrop())
            {
                PlayerServices.BarkForgotWater(saveData, World, crops);
            }
        }

        // The entity lives 10 s in total after watering before it is destroyed.
        yield return Wait.ForSeconds(7f);
        Entity.Destroy();
    }
    private static int _lastEntityThatWatered = -1;

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch(message)
        {
            // An interrupt releases the player but leaves the coroutine running.
            case InterruptMessage:
                RevertState();
                break;

            // Both deactivation and a new activation release the player the same way; deactivation
            // also ends this cast.
            case SkillCastMessage sk1 when sk1.State == SkillCastState.DeactivateAndDestroy:
                RevertState();
                Entity.Destroy();
                break;
            case SkillCastMessage sk2 when sk2.State == SkillCastState.Activate:
                RevertState();
                break;
        }
    }

    /// <summary>
    /// Safe with no player present; each step is skipped if the player is missing.
    /// </summary>
    private void RevertState()
    {
        var player = World.TryGetUniqueEntityPlayer();
        if (player is not null)
        {
            player.ResumeSelectedSkills(Components.StopSelectedSkillOrigin.Skill);
        }
        player?.RemoveAnimationOverload();
        player?.RemoveDisableAgent();
    }

    /// <summary>
    /// Returns at the first crop still needing water. Only when none remain, including for an empty
    /// array, is the to-do completed and the state flag set.
    /// </summary>
    public static void CheckToCompleteWaterTodo(World world, ImmutableArray<Entity> crops)
    {
        foreach(var crop in crops)
        {
            if (HasToWaterPlant(crop))
            {
                return;
            }
        }

        ToDoServices.CompleteTodo(world, LibraryServices.GetRoadLibrary().Todo.WaterPlants, false);
        SaveServices.SetStateValue("WateredCropsRecently", true);
    }

    public static bool HasToWaterPlant(Entity crop)
    {
        // Crops you interact with, NPC crops and crops already wet never count as needing water.
        if (crop.HasInteractOnButtonPress() || crop.HasIsNpcCrop() || crop.HasWet())
        {
            // never show these twice
            return false;
        }

        if(!crop.HasCrop())
        {
            return false;
        }

        return true;
    }

    private bool TrySpendStamina(World world, float amount)
    {
        var save = SaveServices.GetOrCreateSave();
        // The check uses `>=`, so exactly 0.2 stamina is enough for one use.
        if (save.Stamina >= amount)
        {
            save.SpendStamina(world, amount, Core.Ui.StaminaAlertStyle.AlertIfLow);
            return true;
        }

        return false;
    }
}
