/*
 * Holds the player's save-side state for spawning, buffs, stats, stamina, health and inventory,
 * and pushes changes out to the live world. Entrance lookup picks a spawn entity from a pending
 * teleporter place or from a stored entrance id. Buff, cosmetic and soulbond calls go through
 * CurrentBuffs, and most successful changes end with SkillServices.UpdatePlayerPassives. Health
 * and stamina setters clamp to modifier-adjusted maxima, then update the player's Health child
 * entity, blackboard flags and threshold buffs such as low health and exhaustion. Chest lookups
 * build item lists once per asset guid and cache both the stored list and its runtime items.
 */
using Bang;
using Bang.Entities;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Core.Dialogs;
using Road.Core.Inventory;
using Road.Core.Runtime;
using Road.Core.Sounds;
using Road.Core.Ui;
using Road.Interactions;
using Road.Services;
using Road.StateMachines;
using System.Collections.Immutable;
using System.Numerics;
using System.Text.Json.Serialization;

namespace Road.Assets;

public partial class RoadSaveData : SaveData
{
    #region Entrances

    /// <summary>
    /// Returns null when neither a pending teleporter nor an entrance id leads to an entity in this
    /// world.
    /// </summary>
    public PlayerSpawnInformation? TryGetTargetEntrance(World world)
    {
        Guid uniqueLevel = world.Guid();
        if (_pendingTeleporter is { } targetPlace)
        {
            // Cleared before the search, so a pending teleport is consumed even when no teleporter
            // in this world has that place and control falls through to the entrance lookup.
            _pendingTeleporter = null;

            foreach (Entity teleporter in world.GetEntitiesWith<TeleporterIdComponent>())
            {
                if (teleporter.GetTeleporterId().Place == targetPlace)
                {
                    return new PlayerSpawnInformation(teleporter, teleporter.GetGlobalPosition());
                }
            }
        }

        // LastEntrance is a fallback only when the dictionary has no entry for this world, holds
        // no entries at all, and LastEntrance belongs to this same world; any stored id for
        // another world disables it.
        if (!_entranceIds.TryGetValue(uniqueLevel, out string? id) && _entranceIds.Count == 0 &&
            LastEntrance?.World == uniqueLevel)
        {
            id = LastEntrance.Value.EntranceId;
        }

        if (id == null)
        {
            return null;
        }

        Entity? entranceEntity = null;
        EntranceIdComponent? entranceComponentMatch = null;

        foreach (Entity potentialEntrance in world.GetEntitiesWith<EntranceIdComponent>())
        {
            EntranceIdComponent current = potentialEntrance.GetEntranceId();
            // Ids match ignoring case under the current culture, and the first match in
            // enumeration order wins.
            if (string.Equals(current.Id, id, StringComparison.CurrentCultureIgnoreCase))
            {
                entranceEntity = potentialEntrance;
                entranceComponentMatch = current;
                break;
            }
        }

        if (entranceEntity is null || entranceComponentMatch is not { } entranceComponent)
        {
            return null;
        }

        Entity actualEntity = entranceEntity;

        // Without a custom cutscene the entrance's IdTarget can redirect the spawn to another
        // entity; if that id no longer resolves, the entrance itself supplies the position.
        if (!entranceComponent.UseCustomCutscene)
        {
            int? idToFetch = entranceEntity.TryGetIdTarget()?.Target;
            if (idToFetch is int id2)
            {
                Entity? other = world.TryGetEntity(id2);
                if (other != null)
                {
                    actualEntity = other;
                }
            }
        }

        // Position priority is the "SpawnPosition" anchor, then the "Start" anchor, then the
        // entity's global position.
        Vector2 spawnPosition = CinematicServices.TryGetAnchorPosition(actualEntity, "SpawnPosition") ??
                                CinematicServices.TryGetAnchorPosition(actualEntity, "Start") ??
                                actualEntity.GetGlobalPosition();

        // The third argument is null for custom-cutscene entrances; otherwise it is the entity
        // that supplied the position, which may be the IdTarget entity rather than the entrance.
        return new PlayerSpawnInformation(
            entranceEntity,
            spawnPosition,
            entranceComponent.UseCustomCutscene ? null : actualEntity);
    }

    #endregion

    /// <summary>
    /// While a temporary set exists (see SwitchToTemporaryBuffs), every buff read and write below
    /// goes to that copy and _buffs stays untouched until a revert copies settings back.
    /// </summary>
    private BuffsData CurrentBuffs => _tempBuffs ?? _buffs;

    #region Buffs Access

    public ImmutableDictionary<Guid, int> UniqueModifiers => CurrentBuffs.UniqueModifiers;
    public ImmutableArray<RuntimeModifierInfo> VisibleModifiers => CurrentBuffs.VisibleModifiers;
    public ImmutableArray<RuntimeModifierInfo> Modifiers => CurrentBuffs.Modifiers;
    public ImmutableDictionary<Cosmetic, CosmeticInfo> Cosmetics => CurrentBuffs.Cosmetics;

    internal bool HasBuff(Guid guid) => CurrentBuffs.HasBuff(guid);
    internal bool HasBuff(ModifierSlot slot) => CurrentBuffs.HasBuff(slot);
    internal bool TryGetBuff(ModifierSlot slot, out Guid buff) => CurrentBuffs.TryGetBuff(slot, out buff);

    public float GetTimeSinceAdded(Guid guid) => CurrentBuffs.GetBuffTimeAddedAt(guid);

    /// <summary>
    /// Returns false for an empty array; stops at the first buff found.
    /// </summary>
    internal bool HasAnyBuff(ImmutableArray<Guid> buffs)
    {
        foreach (var b in buffs)
        {
            if (HasBuff(b))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Buffs Modify

    /// <summary>
    /// If the buff is already present and has a stack rule, the requested guid is swapped for the
    /// rule's target, optionally removing the existing buff first. Returns false when the final
    /// guid has no BuffAsset; removal notifications are not requested for the added buff.
    /// </summary>
    public bool AddBuff(World world, Entity player, Guid buffAssetGuid, bool notifyOnAdded = true)
    {
        var tracker = LibraryServices.GetBuffTracker();
        if (HasBuff(buffAssetGuid))
        {
            if (tracker.BuffsToActOnStack.TryGetValue(buffAssetGuid, out var stackInfo))
            {
                if (stackInfo.Flags.HasFlag(BuffStackFlags.ReplaceBuffOnStackAdd))
                {
                    RemoveBuff(world, player, buffAssetGuid, false);
                }

                // Example: adding A while A is active, with a rule A to B flagged
                // ReplaceBuffOnStackAdd, removes A and goes on to add B; without the flag A stays
                // and B is added alongside.
                buffAssetGuid = stackInfo.To;
            }
        }

        // Looked up with the guid after the stack substitution, so the remove-on-stack rule of the
        // resulting buff applies, and only when the buff it names is active.
        if (tracker.BuffsToRemoveOnStack.TryGetValue(buffAssetGuid, out var s) && HasBuff(s.ToRemove))
        {
            RemoveBuff(world, player, s.ToRemove, false);
        }

        if (Game.Data.TryGetAsset<BuffAsset>(buffAssetGuid) is not { } asset)
        {
            return false;
        }

        return AddBuff(asset, world, player, notifyOnAdded, false);
    }

    /// <summary>
    /// The buff is stamped with TimeInSlots; passives refresh only when the buff set accepted the
    /// buff.
    /// </summary>
    public bool AddBuff(BuffAsset buff, World world, Entity entity, bool notifyOnAdded, bool notifyOnRemoved)
    {
        int time = TimeInSlots;
        if (!CurrentBuffs.AddBuff(world, entity, buff, time, notifyOnAdded, notifyOnRemoved))
        {
            return false;
        }

        SkillServices.UpdatePlayerPassives(world);
        return true;
    }

    public bool AddCosmetic(Cosmetic cosmetic, World world)
    {
        if (!CurrentBuffs.AddCosmetic(cosmetic))
        {
            return false;
        }

        SkillServices.UpdatePlayerPassives(world);
        return true;
    }

    public bool RemoveCosmetic(Cosmetic cosmetic, World world)
    {
        if (!CurrentBuffs.RemoveCosmetic(cosmetic))
        {
            return false;
        }

        SkillServices.UpdatePlayerPassives(world);
        return true;
    }

    public void DelayTimeSensitiveBuffs(float delay) => CurrentBuffs.DelayTimeSensitiveBuffs(delay);

    public void CheckTimeSensitiveBuffs(World world)
    {
        // Passives refresh only when the check reports that something changed.
        if (CurrentBuffs.CheckTimeSensitiveBuffs(world, Time))
        {
            SkillServices.UpdatePlayerPassives(world);
        }
    }

    /// <summary>
    /// Unlike CheckTimeSensitiveBuffs, this leaves the passive refresh to the caller.
    /// </summary>
    private bool CheckPermanentBuffsOnDaySwitch(World world) =>
        CurrentBuffs.CheckTimeSensitiveBuffs(world, Time);

    /// <summary>
    /// Clears the buff cache after a removal but does not refresh passives.
    /// </summary>
    private bool RemoveAllTimeSensitivePermanentBuffs(World world)
    {
        if (CurrentBuffs.RemoveAllTimeSensitivePermanentBuffs(world))
        {
            CurrentBuffs.ClearCache();
            return true;
        }

        return false;
    }

    public void RemoveAllTimeSensitiveBuffs(World world, bool forceForeverBuffs)
    {
        if (CurrentBuffs.RemoveAllTimeSensitiveBuffs(world, Time, forceForeverBuffs))
        {
            SkillServices.UpdatePlayerPassives(world);
        }
    }

    /// <summary>
    /// The result starts as whether the buff itself was removed. For buffs tracked as creating
    /// others, a successful removal adds a random one of ToAnyOf, while a failed one tries removing
    /// each of ToAnyOf and counts as success if any went away. Passives refresh only on success.
    /// </summary>
    public bool RemoveBuff(World world, Entity target, Guid guid, bool removeAllFromStack = false)
    {
        bool canAddAll = CurrentBuffs.RemoveBuff(world, target, guid, removeAllFromStack);

        var tracker = LibraryServices.GetBuffTracker();
        if (tracker.BuffThatCreatesOtherBuffs.TryGetValue(guid, out var buffInfo))
        {
            if (!canAddAll)
            {
                // Try to remove all the buffs, if none are removed then just don't remove anything.
                foreach (var buff in buffInfo.ToAnyOf)
                {
                    // Each member goes through this same method, so its own spawning rules and
                    // passive refresh apply; the |= keeps success once any member is removed.
                    canAddAll |= RemoveBuff(world, target, buff, false);
                }
            }
            else
            {
                // All buffs were removed, lets bring a new buff in.
                AddRandomBuffInteraction.AddRandom(world, buffInfo.ToAnyOf);
            }
        }

        if (!canAddAll)
        {
            return false;
        }

        SkillServices.UpdatePlayerPassives(world);
        return true;
    }

    public bool RemovePermanentOrTimedModifier(World world, Entity target, Guid guid)
    {
        if (!CurrentBuffs.RemovePermanentOrTimedModifier(world, target, guid))
        {
            return false;
        }

        SkillServices.UpdatePlayerPassives(world);
        return true;
    }

    /// <summary>
    /// Recomputes item modifiers from the equipped items at the current time slot; passives are not
    /// refreshed here.
    /// </summary>
    private void UpdateEquippedItemModifiers() =>
        CurrentBuffs.UpdateEquippedItemModifiers(_equippedItems, TimeInSlots);

    #endregion

    #region Soulbond Registry

    public ImmutableArray<SoulbondAsset> FetchSoulbonds() => CurrentBuffs.FetchSoulbonds();

    /// <summary>
    /// After slotting, the soulbond's buff goes through the guid overload of AddBuff, so stacking
    /// rules apply; no player entity is passed and no added notification is sent.
    /// </summary>
    public void EquipSoulbond(World world, int index, SoulbondAsset soulbond)
    {
        CurrentBuffs.EquipSoulbond(world, index, soulbond);
        AddBuff(world, null!, soulbond.Buff, false);
    }

    public bool UnequipSoulbond(World world, int index) => CurrentBuffs.UnequipSoulbond(world, index);

    public Guid GetSoulbondAt(int index) => CurrentBuffs.GetSoulbondAt(index);

    public int IsSoulbondEquipped(Guid soulbondGuid) => CurrentBuffs.IsSoulbondEquipped(soulbondGuid);

    public bool IsBuffFromSoulbond(Guid buffGuid) => CurrentBuffs.IsBuffFromSoulbond(buffGuid);

    public bool HasUnlockedSoulSlot(int index) => CurrentBuffs.HasUnlockedSoulSlot(index);

    /// <summary>
    /// The index is only checked against the end of the price list: with three prices, index 3
    /// returns false. Gems are spent before the slot unlock call, whose result is returned.
    /// </summary>
    public bool UnlockSoulSlot(int index)
    {
        var road = LibraryServices.GetRoadLibrary();

        if (index >= road.SoulbondInfo.SlotPrices.Length)
        {
            return false;
        }

        int slotPrice = road.SoulbondInfo.SlotPrices[index];
        if (GemPoints < slotPrice)
        {
            return false;
        }

        SpendGem(slotPrice);
        return CurrentBuffs.UnlockSoulSlot(index);
    }

    #endregion

    /// <summary>
    /// Reverting copies settings from the temporary buffs into _buffs and drops the copy; entering
    /// creates a copy of _buffs only if none exists. The cache clear and passive refresh run on
    /// revert only when a copy existed, and on entering only when _tempInventory is null.
    /// </summary>
    public void SwitchToTemporaryBuffs(World world, bool revert)
    {
        bool shouldClearCache = false;

        if (revert)
        {
            if (_tempBuffs != null)
            {
                shouldClearCache = true;
                _buffs.CopySettingsFrom(_tempBuffs);
            }

            _tempBuffs = null;
        }
        else
        {
            if (_tempInventory == null)
            {
                shouldClearCache = true;
            }

            if (_tempBuffs == null)
            {
                _tempBuffs = new BuffsData(_buffs);
            }
        }

        if (shouldClearCache)
        {
            CurrentBuffs.ClearCache();
            SkillServices.UpdatePlayerPassives(world);
        }
    }

    #region Temporary Stats

    public int StaminaRounded =>
        Calculator.FloorOrCeilFromThreshold(Stamina, 1);

    public int PoisonRounded =>
        Calculator.FloorOrCeilFromThreshold(Poison, 1);

    /// <summary>
    /// Kept within 0..1 by SetPoisonResistance and used by IncreasePoison to scale incoming poison.
    /// </summary>
    [Serialize] public float PoisonResistance { get; private set; } = 0;

    #endregion

    #region Permanent Stats

    public float MaxHealthWithoutModifiers => _maxHealth;

    /// <summary>
    /// Floored sum of base and modifier, never below 1: base 10 with modifier -9.5 floors 0.5 to 0,
    /// giving 1.
    /// </summary>
    public int MaxHealthWithModifier => Math.Max(1, Calculator.FloorToInt(_maxHealth + _healthModifier));

    public float StaminaDrainingPerSecond { get; private set; } = 0;
    public int HealthRegenPerSecond { get; private set; } = 0;
    public int HealthDrainingPerSecond { get; private set; } = 0;

    public float MaxStaminaWithoutModifiers => _maxStaminaBase;

    /// <summary>
    /// Unlike max health, the lower bound is 0 rather than 1, so the stamina clamp range stays
    /// valid.
    /// </summary>
    public int MaxStaminaWithModifiers =>
        Math.Max(0, Calculator.FloorToInt(_maxStaminaBase + _staminaModifier));

    /// <summary>
    /// Base recovery of 2 plus the stamina recover modifier set in SetStaminaModifiers.
    /// </summary>
    public float StaminaRecover => 2 + _staminaRecoverModifier;

    /// <summary>
    /// SetAttackModifier keeps the two bounds ordered, so Min never exceeds Max.
    /// </summary>
    public IntRange Attack
        => new IntRange(_attackModifierMin, _attackModifierMax);

    public float ChanceOfExtraProduce { get; private set; } = 0;
    public float ChanceOfRecoveringCrafting { get; private set; } = 0;
    public float ExtraRecoveryForHealthAndStaminaOnFood { get; private set; } = 0;

    /// <summary>
    /// Critical and stun chances start at 0.1 and add their modifiers; the critical multiplier
    /// starts at 1.5, so an extra of 0.5 gives 2.0.
    /// </summary>
    public float CriticalChance => 0.1f + _criticalChanceModifier;

    public float MissChance => _missChanceModifier;

    public float StunChance => 0.1f + _staggerImpactModifier;

    public float CriticalModifier => 1.5f + _criticalAttackExtraMultiplier;

    /// <summary>
    /// Only a rise in the modifier adds health: going from 2 to 5 adds 3. Lowering it adds nothing,
    /// and SetPlayerHealth then clamps health to the new, smaller maximum.
    /// </summary>
    public void SetPlayerHealthModifier(World world, float modifier)
    {
        var increase = Math.Max(0, modifier - _healthModifier);
        _healthModifier = modifier;

        SetPlayerHealth(world, Health + Calculator.RoundToInt(increase));
    }

    /// <summary>
    /// Stored per second: 30 per minute becomes 0.5.
    /// </summary>
    public void SetStaminaDrainingPerMinute(float value)
    {
        this.StaminaDrainingPerSecond = value / 60;
    }

    public void SetHealthRegenPerSecond(int value)
    {
        HealthRegenPerSecond = value;
    }

    public void SetHealthDrainingPerSecond(int value)
    {
        HealthDrainingPerSecond = value;
    }

    /// <summary>
    /// Bounds given out of order are swapped: (5, 2) stores min 2 and max 5.
    /// </summary>
    public void SetAttackModifier(int valueMin, int valueMax)
    {
        _attackModifierMin = Math.Min(valueMin, valueMax);
        _attackModifierMax = Math.Max(valueMin, valueMax);
    }

    public void SetCriticalChanceModifier(float value)
    {
        _criticalChanceModifier = value;
    }

    public void SetMissChanceModifier(float value)
    {
        _missChanceModifier = value;
    }

    public void SetStaggerImpactModifier(float value)
    {
        _staggerImpactModifier = value;
    }

    public void SetExperienceMultiplier(float value)
    {
        _experienceMultiplier = value;
    }

    public void SetPoisonResistance(float value)
    {
        PoisonResistance = Calculator.Clamp01(value);
    }

    public void SetExtraRecoveryForHealthAndStaminaOnFood(float value)
    {
        ExtraRecoveryForHealthAndStaminaOnFood = value;
    }

    public void SetChanceOfRecoveringCraft(float value)
    {
        ChanceOfRecoveringCrafting = value;
    }

    public void SetChanceOfExtraProduce(float value)
    {
        ChanceOfExtraProduce = value;
    }

    public void SetCriticalAttackModifier(float value)
    {
        _criticalAttackExtraMultiplier = value;
    }

    /// <summary>
    /// Sets the modifier so base plus modifier equals the value, then re-clamps current health:
    /// base 10 forced to 6 gives modifier -4, and health 8 drops to 6.
    /// </summary>
    public void ForceMaxHealthTo(World world, float value)
    {
        _healthModifier = value - _maxHealth;
        SetPlayerHealth(world, Health);
    }

    /// <summary>
    /// The lower bound of 1 keeps this damage from killing: health 3 with damage 10 ends at 1.
    /// </summary>
    public void NonLethalDamagePlayer(World world, int damage)
    {
        if (damage <= 0)
        {
            GameLogger.Warning("Dropping damage, since the damage amount is negative or zero");
            return;
        }

        int newHealth = Math.Clamp(Health - damage, 1, MaxHealthWithModifier);

        SetPlayerHealth(world, newHealth);
    }

    /// <summary>
    /// Only raises HealthTarget, capped at the modified maximum; Health itself is not changed here.
    /// </summary>
    public void HealPlayerSlowly(World world, int healedAmount)
    {
        if (healedAmount <= 0)
        {
            GameLogger.Warning("Dropping heal, since the healed amount is negative or zero");
            return;
        }

        HealthTarget = Math.Clamp(HealthTarget + healedAmount, 0, MaxHealthWithModifier);
    }

    public void HealPlayerInstantly(World world, int healedAmount)
    {
        if (healedAmount <= 0)
        {
            GameLogger.Warning("Dropping heal, since the healed amount is negative or zero");
            return;
        }

        int newHealth = Math.Clamp(Health + healedAmount, 0, MaxHealthWithModifier);

        SetPlayerHealth(world, newHealth);
    }

    /// <summary>
    /// When health drops, HealthTarget drops by the same amount: Health 10 to 6 moves a target of
    /// 12 to 8. Raising health leaves HealthTarget as it is.
    /// </summary>
    public void SetPlayerHealth(World world, int value)
    {
        int previousHealth = Health;

        Health = Math.Clamp(value, 0, MaxHealthWithModifier);
        if (Health < previousHealth)
        {
            int damaged = previousHealth - Health;
            HealthTarget = Math.Clamp(HealthTarget - damaged, 0, MaxHealthWithModifier);
        }

        SyncPlayerHealthAndUpdateTrackers(world, previousHealth);
    }

    /// <summary>
    /// Copies Health and the modified maximum onto the HealthComponent of the player's child named
    /// "Health", logging when either entity is missing. The blackboard update always runs, while
    /// the low-health buff check runs only when the value changed.
    /// </summary>
    private void SyncPlayerHealthAndUpdateTrackers(World world, int previousHealth)
    {
        if (world.TryGetUniqueEntityPlayer() is Entity player)
        {
            if (player.TryFetchChild("Health") is Entity healthEntity)
            {
                if (healthEntity.TryGetHealth() is HealthComponent healthComponent)
                {
                    healthComponent.Health = Health;
                    healthComponent.MaxHealth = MaxHealthWithModifier;

                    healthEntity.SetHealth(healthComponent);
                }
                else
                {
                    GameLogger.Warning("Why does player do not have a health component? We will manually add one.");
                    healthEntity.SetHealth(Health, MaxHealthWithModifier);
                }
            }
            else
            {
                GameLogger.Error("Player entity does not have a child entity named 'Health'. Cannot sync health value.");
            }
        }
        else
        {
            GameLogger.Error("Player entity was not found when trying to sync health.");
        }

        UpdateBlackboardHealthStatus();

        if (previousHealth != Health)
        {
            AfterModifyingHealth(world);
        }
    }

    /// <summary>
    /// The "State" blackboard health is written only when it differs.
    /// </summary>
    private void UpdateBlackboardHealthStatus()
    {
        int healthRounded = Calculator.RoundToInt(Health);
        if (StateBlackboard.Health != healthRounded)
        {
            BlackboardTracker.SetInt("State", "Health", BlackboardActionKind.Set, healthRounded, null);
        }

        // At 3 or less the stress sound value moves from None to LowHealth; above 3 it returns to
        // None only from LowHealth, so any other stress level is left in place.
        if (healthRounded <= 3)
        {
            if (SoundBlackboard.FionaStressLevel == FionaStressLevel.None)
            {
                SaveServices.SetSoundValue("FionaStressLevel", FionaStressLevel.LowHealth);
            }
        }
        else
        {
            if (SoundBlackboard.FionaStressLevel == FionaStressLevel.LowHealth)
            {
                SaveServices.SetSoundValue("FionaStressLevel", FionaStressLevel.None);
            }
        }
    }

    /// <summary>
    /// The threshold is half the modified maximum: with max 9 it is 4.5, so health 4 gains the
    /// low-health buff and 5 loses it. Health 0 neither adds nor removes it. A refresh message goes
    /// out only when an add or remove was attempted.
    /// </summary>
    private void AfterModifyingHealth(World world)
    {
        Entity? targetPlayer = null;

        RoadLibraryAsset roadLibraryAsset = LibraryServices.GetRoadLibrary();

        var lowHealth = MaxHealthWithModifier / 2f;
        if (Health > 0 && Health < lowHealth)
        {
            if (!HasBuff(roadLibraryAsset.Buffs.LowHealthBuff))
            {
                targetPlayer = world.TryGetUniqueEntityPlayer();
                AddBuff(world, targetPlayer, roadLibraryAsset.Buffs.LowHealthBuff, true);
            }
        }
        else if (Health >= lowHealth)
        {
            if (HasBuff(roadLibraryAsset.Buffs.LowHealthBuff))
            {
                targetPlayer = world.TryGetUniqueEntityPlayer();
                RemoveBuff(world, targetPlayer, roadLibraryAsset.Buffs.LowHealthBuff);
            }
        }

        if (targetPlayer is not null)
        {
            targetPlayer.SendRefreshMessage();
        }
    }

    #endregion

    /// <summary>
    /// Base maximum and current stamina rise by the same amount, and the fill kind sets TempStamina
    /// equal to the new stamina; a negative amount lowers both.
    /// </summary>
    public void AddPermanentMaxStaminaBase(Entity player, int amount)
    {
        _maxStaminaBase += amount;
        SetStamina(player, Stamina + amount, StaminaAlertStyle.NoAlert, SetStaminaKind.ImmediatelyFillTempStamina);
    }

    public void SetStaminaModifiers(
        Entity player,
        float staminaModifier,
        float staminaRecover,
        float staminaRegeneration,
        SetStaminaKind kind)
    {
        // Only a rise in the stamina modifier tops up current stamina; a drop is handled by the
        // clamp to the new maximum inside SetStamina.
        float increase = staminaModifier - _staminaModifier;
        if (increase < 0)
        {
            increase = 0;
        }

        _staminaModifier = staminaModifier;
        _staminaRecoverModifier = staminaRecover;
        _staminaRegen = staminaRegeneration;

        SetStamina(player, Stamina + increase, StaminaAlertStyle.NoAlert, kind);
    }

    public void SpendStamina(World world, float value = 0, StaminaAlertStyle style = StaminaAlertStyle.AlertIfLow)
    {
        SetStamina(world, Stamina - value, style);
    }

    /// <summary>
    /// A null world yields no player and skips the exhaustion logic. Exhausted is added whenever
    /// stamina is at or below 0 at night, and removed only by an increase that leaves stamina above
    /// 0.
    /// </summary>
    public void SetStamina(World world, float value, StaminaAlertStyle style)
    {
        bool isIncrease = value > Stamina;
        var player = world?.TryGetUniqueEntityPlayer();

        SetStamina(player, value, style, SetStaminaKind.KeepTempStamina);

        Guid exhaustedAssetGuid = LibraryServices.GetRoadLibrary().Buffs.Exhausted.Guid;

        if (world is not null && Stamina <= 0 && (Time.Slot == TimeSlot.Night))
        {
            AddBuff(world, player, exhaustedAssetGuid);
        }
        else if (world is not null && Stamina > 0 && isIncrease && HasBuff(exhaustedAssetGuid))
        {
            RemoveBuff(world, player, exhaustedAssetGuid);
        }
    }

    /// <summary>
    /// Clamps to 0..MaxStaminaWithModifiers. KeepTempStamina pulls TempStamina under the new
    /// stamina; any other kind sets it equal. The low-stamina flag is set below 3 and cleared at 3
    /// or more, written only on change.
    /// </summary>
    private void SetStamina(Entity? player, float value, StaminaAlertStyle style, SetStaminaKind kind)
    {
        float clampedValue = Math.Clamp(value, 0, MaxStaminaWithModifiers);
        if (player is not null)
        {
            if (style != StaminaAlertStyle.Passive)
            {
                // Sent before Stamina and TempStamina are updated, so the message carries the
                // previous TempStamina.
                player.SendStaminaChangedMessage(clampedValue, TempStamina, style);
            }

            // Compares against the old Stamina, so the tired reaction plays only on the transition
            // to 0 at night, not on repeated zero values.
            if (clampedValue == 0 && Stamina != 0 && Time.Slot == TimeSlot.Night)
            {
                player.SendAnimationEventMessage("reaction-tired");
            }
        }

        Stamina = clampedValue;

        if (kind == SetStaminaKind.KeepTempStamina)
        {
            TempStamina = Math.Clamp(TempStamina, 0, Stamina);
        }
        else
        {
            TempStamina = Stamina;
        }

        if (Stamina < 3)
        {
            if (!GameplayBlackboard.StaminaIsLow)
            {
                BlackboardTracker.SetBool("Gameplay", "StaminaIsLow", BlackboardActionKind.Set, true, null);
            }
        }
        else
        {
            if (GameplayBlackboard.StaminaIsLow)
            {
                BlackboardTracker.SetBool("Gameplay", "StaminaIsLow", BlackboardActionKind.Set, false, null);
            }
        }
    }

    /// <summary>
    /// Clamped to 0..Stamina; no message is sent when TempStamina ends equal to Stamina.
    /// </summary>
    public void SetTempStamina(Entity? player, float value)
    {
        TempStamina = Math.Clamp(value, 0, Stamina);

        if (TempStamina == Stamina)
        {
            return;
        }

        player?.SendStaminaChangedMessage(Stamina, TempStamina, StaminaAlertStyle.Passive);
    }

    /// <summary>
    /// Incoming poison is scaled by the remaining resistance: 0.4 with resistance 0.25 adds 0.3.
    /// The result is clamped to 0..1, so negative amounts lower poison down to 0.
    /// </summary>
    internal void IncreasePoison(float poisonIncrease)
    {
        poisonIncrease = poisonIncrease * (1 - PoisonResistance);
        this.Poison = Calculator.Clamp01(this.Poison + poisonIncrease);
    }

    public void DownloadSoftware(Guid software)
    {
        DownloadedSoftwareAtHome = DownloadedSoftwareAtHome.Add(software);
    }

    public void RemoveSoftware(Guid software)
    {
        DownloadedSoftwareAtHome = DownloadedSoftwareAtHome.Remove(software);
    }

    /// <summary>
    /// Creates the per-user collection on first use and returns the result of its Add.
    /// </summary>
    public bool AddRecordsAtCross(int user, int index)
    {
        if (!_crossRecordsRead.TryGetValue(user, out var records))
        {
            records = [];
            _crossRecordsRead[user] = records;
        }

        return records.Add(index);
    }

    /// <summary>
    /// An unknown user is a no-op; the user's collection is kept even once emptied.
    /// </summary>
    public void RemoveRecordsAtCross(int user, int index)
    {
        if (!_crossRecordsRead.TryGetValue(user, out var records))
        {
            return;
        }

        records.Remove(index);
    }

    public bool HasReadRecordsAtCross(int user, int index)
    {
        if (!_crossRecordsRead.TryGetValue(user, out var records))
        {
            return false;
        }

        return records.Contains(index);
    }

    #region Inventory

    public int InventoryBaseLimit => 7;

    /// <summary>
    /// Base 7 plus both size modifiers, never below 1: modifiers of -5 and -4 give -2, raised to 1.
    /// </summary>
    public int InventoryLimit =>
        Math.Max(InventoryBaseLimit + InventoryPermanentSizeModifier + InventoryTemporarySizeModifier, 1);

    /// <summary>
    /// Never smaller than the item count, so an over-limit inventory still has room for every item
    /// held.
    /// </summary>
    public int InventorySize =>
        Math.Max(InventoryLimit, FetchItems().Length);

    public int InventoryPermanentSizeModifier { get; private set; }

    public int InventoryTemporarySizeModifier { get; private set; }

    /// <summary>
    /// Like CurrentBuffs, this uses the temporary inventory whenever one exists.
    /// </summary>
    private InventoryData CurrentInventory => _tempInventory ?? _inventory;

    /// <summary>
    /// Not written to the save.
    /// </summary>
    [JsonIgnore]
    public float LastTimeItemDropped { get; private set; }

    /// <summary>
    /// Only strictly more items than the limit counts as encumbered; exactly at the limit is not.
    /// </summary>
    public bool IsEncumbered()
    {
        if (FetchItems().Length <= InventoryLimit)
        {
            return false;
        }

        return true;
    }

    public bool FoundItemBefore(Guid item)
    {
        return _itemsFound.Contains(item);
    }

    /// <summary>
    /// Below the limit there is always room. At the limit, an existing stack may still take more:
    /// with MaxStack 5, quantity 7 leaves 7 % 5 = 2 and room, while 10 leaves 0 and counts as full.
    /// An item not held or without an asset counts as full.
    /// </summary>
    public bool IsInventoryFull(Guid guid)
    {
        ImmutableArray<RuntimeItem> items = FetchItems();
        if (items.Length < InventoryLimit)
        {
            return false;
        }

        if (!TryGetItem(guid, out ItemInfo info) ||
            Game.Data.TryGetAsset<ItemAsset>(guid)?.Item is not { } aItem)
        {
            return true;
        }

        if (info.Quantity % aItem.MaxStack == 0)
        {
            return true;
        }

        return false;
    }

    private bool TryGetItem(Guid guid, out ItemInfo info) =>
        CurrentInventory.TryGetItem(guid, out info);

    /// <summary>
    /// Checks only the cache keyed by world entity info, not the guid-keyed chest caches.
    /// </summary>
    public bool HasInitializedChest(WorldEntityInfo info) =>
        _savedChestCache.ContainsKey(info);

    /// <summary>
    /// Fetch the items from a chest based on its asset <see cref="Guid"/> (<see cref="Murder.Assets.Asset"/>), this can include dynamic chests. <br/>
    /// However, if you guarantee you're fetching from a non-dynamic chest, it's better to call <see cref="FetchAndInitializeChestItems(WorldEntityInfo?, Guid, ImmutableArray{OpenChestInteraction.ItemsInChestWithChance}?)"/>,
    /// which has nullable parameters that enable it to fetch from dynamic chests. This function fetches items from:<br/>
    /// - <c>_chests</c>: The asset dictionary. <br/>
    /// - <c>_guidChestCache</c>: The RuntimeItems dictionary. <br/><br/>
    /// The last overload function <b>also</b> fetches items from those two, but gives the option they'll be <b>cached</b> (or not).
    /// </summary>
    /// <param name="chestAssetGuid">The asset <see cref="Guid"/> of a chest.</param>
    /// <param name="startingItems">A list of items considered when initializing the chest asset the first time, if any.</param>
    internal ImmutableArray<RuntimeItem> FetchAndInitializeChestItems(Guid chestAssetGuid,
        ImmutableArray<OpenChestInteraction.ItemsInChestWithChance>? startingItems = default)
    {
        // An empty guid returns an empty array and creates no cache entry.
        if (chestAssetGuid == Guid.Empty)
        {
            return ImmutableArray<RuntimeItem>.Empty;
        }

        // Runtime items cached earlier win, so later startingItems are ignored for this chest.
        if (_guidChestCache.TryGetValue(chestAssetGuid, out var found))
        {
            return found;
        }

        // The item list is built only once per guid: from the asset, plus the starting items that
        // ItemServices.ShouldAddItem accepts, then stored in _chests.
        if (!_chests.TryGetValue(chestAssetGuid, out List<ItemInfo>? itemInfo))
        {
            itemInfo = FetchChestItemsFromAsset(chestAssetGuid);

            if (startingItems is { } items)
            {
                foreach (var item in items)
                {
                    if (ItemServices.ShouldAddItem(this, item))
                    {
                        itemInfo.Add(new ItemInfo(item.Guid, item.Quantity));
                    }
                }
            }

            _chests[chestAssetGuid] = itemInfo;
        }

        found = FetchRuntimeItems(itemInfo);
        // TryAdd keeps any entry already present under this guid; the freshly built array is still
        // returned.
        _guidChestCache.TryAdd(chestAssetGuid, found);
        return found;
    }

    /// <summary>
    /// If <paramref name="chestAssetGuid"/> has a guid (signifying it's retrieving an existing asset), it calls the first chest overload and returns early.<br/>
    /// Otherwise, it checks if <paramref name="entityInfo"/> has a value, calling the second overload (<see cref="FetchAndInitializeChestItems(WorldEntityInfo, ImmutableArray{OpenChestInteraction.ItemsInChestWithChance}?)"/>) if so, or returning an empty <see cref="ImmutableArray{RuntimeItem}"/> in all other cases.
    /// </summary>
    internal ImmutableArray<RuntimeItem> FetchAndInitializeChestItems(WorldEntityInfo? entityInfo,
        Guid chestAssetGuid,
        ImmutableArray<OpenChestInteraction.ItemsInChestWithChance>? startingItems = default)
    {
        if (chestAssetGuid != Guid.Empty)
        {
            return FetchAndInitializeChestItems(chestAssetGuid, startingItems);
        }

        return entityInfo is not null ?
               FetchAndInitializeChestItems(entityInfo.Value, startingItems) :
               ImmutableArray<RuntimeItem>.Empty;
    }
    #endregion
}
