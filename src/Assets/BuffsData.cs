/*
 * Holds a character's buffs, soulbonds, unlocked chakra slots and cosmetics, and keeps cached
 * views built from them. Buffs live in three stores: a list of timed entries kept sorted by end
 * time, a dictionary holding one buff per modifier slot, and a list of permanent entries. AddBuff
 * picks the store, and the Remove and Check methods take entries out, with OnAddedBuff and
 * OnRemovedBuff running the asset's interactions, playing sounds and keeping the add-time table in
 * step. Modifiers, VisibleModifiers and UniqueModifiers are built lazily from the three stores and
 * stay cached until ClearCache, so code that changes a store must call it before they are read
 * again. Soulbond equipping is kept in two mirrored dictionaries, and CopySettingsFrom merges
 * Permanent-style buffs and available soulbonds from another instance.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using System.Collections.Immutable;
using Murder;
using Road.Core;
using Murder.Components;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core.Blackboards.Sounds;
using Road.Core.Runtime;
using Road.Services;
using Bang.Systems;
using Bang.Interactions;
using System.Collections.Frozen;
using Murder.Core.Sounds;
using Road.Systems;

namespace Road.Assets
{
    [Serializable]
    public class BuffsData
    {
        /// <summary>
        /// Soulbonds the character may equip. EnableSoulbond adds each id at most once, and
        /// CopySettingsFrom unions in the ids of another instance.
        /// </summary>
        [Serialize]
        private readonly List<Guid> _availableSoulbonds = new();

        /// <summary>
        /// Chakra slot indices unlocked so far; slot 0 is unlocked from the start.
        /// </summary>
        [Serialize]
        private readonly HashSet<int> _unlockedChakras = new(){ 0 };

        /// <summary>
        /// Mirror of _equippedSoulbondToSlot. EquipSoulbond and UnequipSoulbond write and remove
        /// both together, so each equipped soulbond has one slot and each slot has one soulbond.
        /// </summary>
        [Serialize]
        private readonly Dictionary<int, Guid> _equippedSlotToSoulbond = new();

        [Serialize]
        private readonly Dictionary<Guid, int> _equippedSoulbondToSlot = new();

        /// <summary>
        /// Buff ids of the equipped soulbonds, read by IsBuffFromSoulbond. Because it is a set, it
        /// holds one entry per buff id.
        /// </summary>
        [Serialize]
        private readonly HashSet<Guid> _equippedSoulbondBuffs = new();

        /// <summary>
        /// Last time passed to CheckTimeSensitiveBuffs or RemoveAllTimeSensitiveBuffs. It stays
        /// null until the first such call, which makes that first check run the day-switch pass.
        /// </summary>
        [Serialize]
        private DayTime? _lastTimeCheckedForModifiers;

        [Serialize]
        private readonly HashSet<Cosmetic> _cosmetics = new();

        /// <summary>
        /// Built by the Cosmetics property and reset to null by AddCosmetic and RemoveCosmetic. It
        /// is not marked for serialization.
        /// </summary>
        private ImmutableDictionary<Cosmetic, CosmeticInfo>? _cosmeticsCache = null;

        public BuffsData() { }
        
        /// <summary>
        /// A new instance starts empty, so CopySettingsFrom here simply takes the other instance's
        /// Permanent-style modifiers and its available soulbonds. Slots, timed buffs, chakras and
        /// cosmetics are not copied.
        /// </summary>
        public BuffsData(BuffsData from)
        {
            CopySettingsFrom(from);
        }
        
        /// <summary>
        /// Keeps track of the buffs and the amount of stacks asociated with them
        /// </summary>
        public ImmutableDictionary<Guid, int> UniqueModifiers
        {
            get
            {
                // The cached dictionary lives until ClearCache.
                if (_uniqueModifiersCache is not null)
                {
                    return _uniqueModifiersCache;
                }
                
                var uniqueModifiers = ImmutableDictionary.CreateBuilder<Guid, int>();

                // Counts instances per buff id across all three stores and skips entries with an
                // empty id. Example: a timed buff present twice, plus the same id once in the
                // permanent list, gives a count of 3.
                foreach (var modifier in _orderedTimeSensitiveModifiers)
                {
                    var m = modifier;
                    if (m.Info.Id == Guid.Empty)
                    {
                        continue;
                    }

                    if (uniqueModifiers.TryGetValue(m.Info.Id, out var amountOfStacks))
                    {
                        uniqueModifiers[m.Info.Id] = amountOfStacks + 1;
                    }
                    else
                    {
                        uniqueModifiers[m.Info.Id] = 1;
                    }
                }
                
                foreach (var modifier in _slottedPermanentModifiers.Values)
                {
                    if (modifier.Id == Guid.Empty)
                    {
                        continue;
                    }

                    if (uniqueModifiers.TryGetValue(modifier.Id, out var amountOfStacks))
                    {
                        uniqueModifiers[modifier.Id] = amountOfStacks + 1;
                    }
                    else
                    {
                        uniqueModifiers[modifier.Id] = 1;
                    }
                }
                
                foreach (var modifier in _permanentModifiers)
                {
                    if (modifier.Id == Guid.Empty)
                    {
                        continue;
                    }

                    if (uniqueModifiers.TryGetValue(modifier.Id, out var amountOfStacks))
                    {
                        uniqueModifiers[modifier.Id] = amountOfStacks + 1;
                    }
                    else
                    {
                        uniqueModifiers[modifier.Id] = 1;
                    }
                }

                // Cached until ClearCache. AddBuff's stack limit and HasBuff both read these
                // counts.
                _uniqueModifiersCache = uniqueModifiers.ToImmutable();

                return _uniqueModifiersCache;
            }
        }

        /// <summary>
        /// Keeps track of the modifiers that do not have the IsHidden flag/
        /// </summary>
        public ImmutableArray<RuntimeModifierInfo> VisibleModifiers
        {
            get
            {
                if (_visibleModifiersCache is not null)
                {
                    return _visibleModifiersCache.Value;
                }
                
                // Reading Modifiers here also builds that cache, only to size the builder with the
                // total number of entries.
                var modifierInfos = ImmutableArray.CreateBuilder<RuntimeModifierInfo>(Modifiers.Length);

                // Loop through _orderedTimeSensitiveModifiers (no need to worry about equipment since they're not time sensitive)
                // These are buffs that will not stack, just duplicate, since they are time sensitive
                foreach (var runtimeModifier in _orderedTimeSensitiveModifiers)
                {
                    modifierInfos.Add(runtimeModifier);
                }
                
                // Loop through our permanent modifiers (use their asset's Modifier.Stack setting to decide how to handle them)
                // First, we go through the equipment modifiers, because they are also 
                // automatically added to _permanentModifiers, so if we go through _permanentModifiers first and then _slottedPermanentModifiers
                // the _permanentModifiers count will always show 2x of what's expected when factoring in equipment.
                foreach (var modifier in _slottedPermanentModifiers.Values)
                {
                    // Immediately add modifier infos for equipments to the data
                    if (!_addedAt.TryGetValue(modifier.Id, out var addedOn))
                    {
                        // If we don't already know the time the buff was added, assume it right now
                        addedOn = Game.Now;
                    }
                    modifierInfos.Add(new RuntimeModifierInfo(modifier, addedOn));
                }
                
                // Scratch set reused by every build of this property; it records which permanent
                // ids have already been listed.
                _showedGuidsCache.Clear();
                // These buffs need further processing to decide if they will show only 1, stack, or even duplicate
                foreach (var modifier in _permanentModifiers)
                {
                    // Permanent entries whose asset can't be found are left out of this view,
                    // though Modifiers still lists them.
                    var asset = Game.Data.TryGetAsset<BuffAsset>(modifier.Id);
                    if (asset is null)
                    {
                        continue;
                    }

                    // HashSet.Add returns false for a repeat id. Repeats of DoNotStack buffs are
                    // logged and still listed; any other stack style shows only its first
                    // instance.
                    bool alreadyAdded = !_showedGuidsCache.Add(modifier.Id);
                    if (alreadyAdded)
                    {
                        switch (asset.Modifier.Stack)
                        {
                            case PassiveModifier.StackStyle.DoNotStack:
                                GameLogger.Error($"Buff {asset.Name} is set to not stack but is being stacked.");
                                break;
                            default:
                                // Ignore this modifier if we've already seen it
                                continue;
                        }
                    }
                    
                    if (!_addedAt.TryGetValue(modifier.Id, out var addedOn))
                    {
                        // If we don't already know the time the buff was added, assume it right now
                        addedOn = Game.Now;
                    }
                    
                    modifierInfos.Add(new RuntimeModifierInfo(modifier, addedOn));
                }

                // The sort runs after all three stores are added, so the store order above does
                // not decide the final order.
                modifierInfos.Sort(RuntimePassiveModifierComparer.Instance);

                // Sometimes we need to add some new runtimemodifiers to the _addedAt
                // to keep track of their add time (such as equipment slot changes)
                if (_addedAt.Count < modifierInfos.Count)
                {
                    // The table is keyed by id, so when an id repeats, the last instance in sorted
                    // order sets its time. The write only runs when the table holds fewer entries
                    // than the list. It makes later builds reuse these times instead of a newer
                    // Game.Now.
                    foreach (var runtimeModifier in modifierInfos)
                    {
                        var m = runtimeModifier;
                        _addedAt[m.Info.Id] = m.AddedOn;
                    }
                }
                
                // Cached until ClearCache. The _addedAt writes above happen only while this view
                // is being built.
                _visibleModifiersCache = modifierInfos.ToImmutableArray();
                return _visibleModifiersCache.Value;
            }
        }

        /// <summary>
        /// This is the list of modifiers of the character.
        /// </summary>
        public ImmutableArray<RuntimeModifierInfo> Modifiers
        {
            get
            {
                if (_modifiersCache is not null)
                {
                    return _modifiersCache.Value;
                }

                // Unlike VisibleModifiers, this lists every instance from the three stores in
                // store order (timed, slotted, permanent), with no dedup and no sort. Missing add
                // times fall back to Game.Now but are not recorded.
                var modifierInfos = ImmutableArray.CreateBuilder<RuntimeModifierInfo>();
                
                foreach (var runtimeModifier in _orderedTimeSensitiveModifiers)
                {
                    modifierInfos.Add(runtimeModifier);
                }

                foreach (var modifier in _slottedPermanentModifiers.Values)
                {
                    if (!_addedAt.TryGetValue(modifier.Id, out var addedOn))
                    {
                        // If we don't already know the time the buff was added, assume it right now
                        addedOn = Game.Now;
                    }
                    modifierInfos.Add(new RuntimeModifierInfo(modifier, addedOn));
                }
                
                foreach (var modifier in _permanentModifiers)
                {
                    if (!_addedAt.TryGetValue(modifier.Id, out var addedOn))
                    {
                        // If we don't already know the time the buff was added, assume it right now
                        addedOn = Game.Now;
                    }
                    modifierInfos.Add(new RuntimeModifierInfo(modifier, addedOn));
                }

                _modifiersCache = modifierInfos.ToImmutable();

                return _modifiersCache.Value;
            }
        }
        
        /// <summary>
        /// Scratch set for VisibleModifiers, cleared at the start of each build.
        /// </summary>
        private readonly HashSet<Guid> _showedGuidsCache = new();
        
        // Variable used as a buffer for removing regular modifiers from slots (different than buffs)
        private readonly HashSet<ModifierSlot> _modifiersToRemoveCache = new();

        /// <summary>
        /// Timed buffs, kept sorted by ascending EndTime through AddBuff's insertion.
        /// CheckTimeSensitiveBuffs relies on that order to stop at the first unexpired entry. This
        /// list is not marked for serialization.
        /// </summary>
        private readonly List<RuntimeModifierInfo> _orderedTimeSensitiveModifiers = new List<RuntimeModifierInfo>();

        /// <summary>
        /// One buff per slot. AddBuff and UpdateEquippedItemModifiers overwrite the slot's entry.
        /// </summary>
        [Serialize]
        private readonly Dictionary<ModifierSlot, ModifierInfo> _slottedPermanentModifiers = new();

        /// <summary>
        /// Non-slotted buffs without a Duration. The same id can appear several times, one entry
        /// per stack.
        /// </summary>
        [Serialize]
        private readonly List<ModifierInfo> _permanentModifiers = new();

        /// <summary>
        /// Game.Now at which each buff id was first added. OnAddedBuff writes it only if absent,
        /// VisibleModifiers fills gaps, and OnRemovedBuff drops it. It is keyed by id, so all
        /// instances of one buff share a time. It is not marked for serialization.
        /// </summary>
        private readonly Dictionary<Guid, float> _addedAt = new();

        /// <summary>
        /// Derived views, where null means stale; ClearCache resets all three.
        /// </summary>
        private ImmutableArray<RuntimeModifierInfo>? _modifiersCache;
        private ImmutableArray<RuntimeModifierInfo>? _visibleModifiersCache;
        private ImmutableDictionary<Guid, int>? _uniqueModifiersCache;

        /// <summary>
        /// Static scratch collections for CopySettingsFrom, shared by every instance.
        /// CopySettingsFrom clears them on entry, so two calls must not run at the same time.
        /// </summary>
        private static readonly List<ModifierInfo> _cachedFromPermanentBuffs = new();
        private static readonly HashSet<Guid> _cachedFromPermanentBuffIds = new();

        private static readonly HashSet<Guid> _cachedCurrentPermanentBuffIds = new();

        private static readonly HashSet<Guid> _cachedCurrentSoulbondIds = new();

        #region Metadata

        /// <summary>
        /// Checks the timed, slotted and permanent stores through UniqueModifiers, which rebuilds
        /// that cache if it is stale.
        /// </summary>
        internal bool HasBuff(Guid guid)
        {
            return UniqueModifiers.ContainsKey(guid);
        }

        /// <summary>
        /// Only checks whether the slot holds some buff, not which one.
        /// </summary>
        public bool HasBuff(ModifierSlot slot)
        {
            return _slottedPermanentModifiers.ContainsKey(slot);
        }

        /// <summary>
        /// Gives Guid.Empty and false when the slot is empty.
        /// </summary>
        public bool TryGetBuff(ModifierSlot slot, out Guid buff)
        {
            if (_slottedPermanentModifiers.TryGetValue(slot, out ModifierInfo info))
            {
                buff = info.Id;
                return true;
            }

            buff = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Returns on the first buff found; an empty array gives false.
        /// </summary>
        public bool HasAnyBuff(ImmutableArray<Guid> buffs)
        {
            foreach (var buff in buffs)
            {
                if (HasBuff(buff))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Must follow any change to the modifier stores, since the three properties otherwise keep
        /// returning their old results. Cosmetics use a separate cache that this does not touch.
        /// </summary>
        public void ClearCache()
        {
            _modifiersCache = null;
            _uniqueModifiersCache = null;
            _visibleModifiersCache = null;
        }

        /// <summary>
        /// Adds a buff: a slotted buff replaces the slot's buff, a buff with a Duration joins the
        /// timed list (kept ordered by end time) and any other buff joins the permanent list.
        /// Returns false when the buff may not stack any further.
        /// </summary>
        public bool AddBuff(World world, Entity entity, BuffAsset buff, int currentTimeInSlots, bool notifyOnAdded, bool notifyOnRemoved)
        {
            PassiveModifier modifier = buff.Modifier;
            ModifierInfo info = new(buff, currentTimeInSlots);

            // Slotted buffs skip the stack check entirely, so this path always returns true.
            if (modifier.Slot != ModifierSlot.None)
            {
                // The previous occupant's removal callbacks run only when its id differs.
                // Re-adding the same buff just refreshes its ModifierInfo, including the time
                // slot.
                if (_slottedPermanentModifiers.TryGetValue(modifier.Slot, out ModifierInfo previous) && previous.Id != buff.Guid)
                {
                    OnRemovedBuff(world, entity, previous, notifyOnRemoved);
                }

                _slottedPermanentModifiers[modifier.Slot] = info;
            }
            else
            {
                // stacks counts instances in all three stores and stays 0 when the id is absent.
                // Example: with MaximumStackAllowed 3, holding 3 instances gives stacks 3 and a
                // false return, while holding 2 lets the add proceed. A DoNotStack buff is refused
                // as soon as one instance exists.
                UniqueModifiers.TryGetValue(buff.Guid, out int stacks);
                if (stacks > 0 && (modifier.Stack == PassiveModifier.StackStyle.DoNotStack || stacks >= modifier.MaximumStackAllowed))
                {
                    return false;
                }

                if (modifier.Duration > 0)
                {
                    // Game.Now is passed as the entry's add time.
                    RuntimeModifierInfo timed = new(info, Game.Now);
                    // Inserts before the first entry that ends strictly later, so equal end times
                    // keep their add order. Example: end times [5, 8, 12] and a new 8 give index 2
                    // and [5, 8, 8, 12]. With no later entry, FindIndex gives -1 and the buff is
                    // appended.
                    int index = _orderedTimeSensitiveModifiers.FindIndex(m => m.EndTime > timed.EndTime);
                    _orderedTimeSensitiveModifiers.Insert(index < 0 ? _orderedTimeSensitiveModifiers.Count : index, timed);
                }
                else
                {
                    _permanentModifiers.Add(info);
                }
            }

            // OnAddedBuff runs before ClearCache, so cached views read during its interactions may
            // still be the ones from before this add.
            OnAddedBuff(world, entity, buff, notifyOnAdded);
            ClearCache();
            return true;
        }

        /// <summary>
        /// Remove a permanent buff.
        /// </summary>
        /// <param name="world"></param>
        /// <param name="target"></param>
        /// <param name="guid"></param>
        /// <param name="removeAllFromStack"></param>
        /// <returns>True if a buff was removed.</returns>
        public bool RemoveBuff(World world, Entity? target, Guid guid, bool removeAllFromStack)
        {
            bool removedBuff = false;
            // HasBuff goes through UniqueModifiers, so an id held in any store passes. A missing
            // asset still stops the removal, even when the id is held.
            if (!HasBuff(guid))
            {
                return false;
            }
            
            var asset = Game.Data.TryGetAsset<BuffAsset>(guid);
            if (asset is null)
            {
                return false;
            }
            
            // Make sure permanent buffs always get removed
            if (asset.Modifier.Slot == ModifierSlot.None)
            {
                // Removing at i and then decrementing i makes the next pass look at the element
                // that moved into i, so adjacent copies are not skipped when removeAllFromStack is
                // set.
                for (int i = 0; i < _permanentModifiers.Count; ++i)
                {
                    var info = _permanentModifiers[i];
                    if (info.Id == guid)
                    {
                        removedBuff = true;
                        OnRemovedBuff(world, target, info, notify: true);
                        _permanentModifiers.RemoveAt(i);
                        if (!removeAllFromStack)
                        {
                            break;
                        }

                        --i;
                    }
                }
            }
            else
            {
                // The slot is removed only when it holds this exact buff, so a different buff in
                // the same slot stays.
                if (_slottedPermanentModifiers.TryGetValue(asset.Modifier.Slot, out var slottedBuff) && slottedBuff.Id == asset.Guid)
                {
                    if (_slottedPermanentModifiers.Remove(asset.Modifier.Slot))
                    {
                        // Slot removal passes notify false, so no removal sound plays on this
                        // path.
                        OnRemovedBuff(world, target, slottedBuff, notify: false);
                        removedBuff = true;
                    }
                }
            }

            // We also remove time sensitive buffs if we did not destroy out stack already
            if (!removedBuff || removeAllFromStack)
            {
                // Runs when nothing was found above, or when every copy must go. Example: with
                // removeAllFromStack false and a permanent copy already removed, this is skipped
                // and timed copies remain; with true, both permanent and timed copies go.
                for (int i = 0; i < _orderedTimeSensitiveModifiers.Count; ++i)
                {
                    var info = _orderedTimeSensitiveModifiers[i];
                    if (_orderedTimeSensitiveModifiers[i].Info.Id == guid)
                    {
                        removedBuff = true;
                        OnRemovedBuff(world, target, info.Info, notify: false);
                        _orderedTimeSensitiveModifiers.RemoveAt(i);
                        if (!removeAllFromStack)
                        {
                            break;
                        }

                        --i;
                    }
                }
            }

            if (removedBuff)
            {
                ClearCache();
            }
            
            return removedBuff;
        }

        /// <summary>
        /// Shifts every end time by the same amount, which keeps the list sorted; entries with a
        /// null EndTime stay null. A negative delay brings expiry forward.
        /// </summary>
        public void DelayTimeSensitiveBuffs(float delay)
        {
            bool changed = false;
            for (int i = 0; i < _orderedTimeSensitiveModifiers.Count; i++)
            {
                var modifier = _orderedTimeSensitiveModifiers[i];
                if (modifier.EndTime is not null)
                {
                    _orderedTimeSensitiveModifiers[i] = modifier with { EndTime = modifier.EndTime + delay };
                    changed = true;
                }
            }
            
            if (changed)
            {
                ClearCache();
            }
        }

        /// <summary>
        /// Clears all buffs with a TimeSpan, and all permanent buffs if <see cref="DayTime"/> hits a new day.
        /// </summary>
        /// <param name="world"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool CheckTimeSensitiveBuffs(World world, DayTime time)
        {
            bool removedBuff = false;
            // The day-switch pass runs on the very first call and whenever the day number grows. A
            // call on the same or an earlier day skips it.
            if (_lastTimeCheckedForModifiers is null || _lastTimeCheckedForModifiers.Value.Day < time.Day)
            {
                removedBuff = CheckPermanentBuffsOnDaySwitch(world, time);
            }
            
            // Stored before the expiry loop, whatever that loop removes.
            _lastTimeCheckedForModifiers = time;
            
            // The list is sorted by end time, so expired entries sit at the front and the loop
            // stops at the first one that ends after Game.Now. An entry ending exactly at Game.Now
            // is removed.
            while (_orderedTimeSensitiveModifiers.Count > 0)
            {
                var modifier = _orderedTimeSensitiveModifiers[0];
                if (modifier.EndTime > Game.Now)
                {
                    break;
                }
                removedBuff = true;

                // Without a player entity, or for an empty id, the entry is dropped without
                // OnRemovedBuff. Its interactions then don't run and its add time stays in
                // _addedAt.
                var player = world.TryGetUniqueEntityPlayer();
                if (player is not null && modifier.Info.Id != Guid.Empty)
                {
                    OnRemovedBuff(world, player, modifier.Info, notify: true);
                }
                _orderedTimeSensitiveModifiers.RemoveAt(0);
            }

            if (removedBuff)
            {
                ClearCache();
            }
            
            return removedBuff;
        }

        /// <summary>
        /// Returns true when any permanent-list entry was removed. Slotted and timed buffs are not
        /// checked here, and ClearCache is left to the caller.
        /// </summary>
        private bool CheckPermanentBuffsOnDaySwitch(World world, DayTime time)
        {
            if (_permanentModifiers.Count == 0)
            {
                return false;
            }
            
            // The save can veto removal for each buff id.
            var save = SaveServices.GetOrCreateSave();
            var removedAnything = false;
            for (int i = 0; i < _permanentModifiers.Count; ++i)
            {
                var buff = _permanentModifiers[i];

                if (!save.CanRemoveBuffOnTimeSwitch(buff.Id))
                {
                    // We shouldn't remove this buff if it's disabled
                    continue;
                }
                
                var asset = Game.Data.TryGetAsset<BuffAsset>(buff.Id);
                if (asset is null)
                {
                    continue;
                }

                int durationInDays;
                // Buffs that reset on the next day or on rest, and ResetsAfterDays buffs without a
                // day count, are removed on every day switch.
                if (asset.Modifier.DurationStyle == DurationStyle.ResetsOnNextDay || asset.Modifier.DurationStyle == DurationStyle.ResetsOnRest ||
                    (asset.Modifier.DurationStyle == DurationStyle.ResetsAfterDays && asset.Modifier.DurationInDays is null))
                {
                    _permanentModifiers.RemoveAt(i);
                    removedAnything = true;
                    
                    var player = world.TryGetUniqueEntityPlayer();
                    if (player is not null)
                    {
                        OnRemovedBuff(world, player, buff, notify: false);
                    }

                    --i;
                }
                else if (asset.Modifier.DurationStyle == DurationStyle.ResetsAfterDays && asset.Modifier.DurationInDays is not null &&
                         (durationInDays = asset.Modifier.DurationInDays.Value) + Calculator.FloorToInt(buff.AddedAtTimeSlot / 3f) <= time.Day)
                {
                    // A ResetsAfterDays buff with N days is removed once N plus the floor of its
                    // AddedAtTimeSlot divided by 3 is at most the current day. Example: time slot
                    // 7 gives floor(7/3) = 2, so with N = 3 the buff is removed on day 5 or later.
                    _permanentModifiers.RemoveAt(i);
                    removedAnything = true;
                    
                    var player = world.TryGetUniqueEntityPlayer();
                    if (player is not null)
                    {
                        OnRemovedBuff(world, player, buff, notify: false);
                    }

                    --i;
                }
            }

            return removedAnything;
        }

        /// <summary>
        /// Remove all time sensitive permanent buffs (only timed ones), and remove all permanent buffs (that are not permanent).
        /// </summary>
        /// <param name="world"></param>
        /// <param name="time"></param>
        /// <param name="forceForeverBuffs">Force the removal of all buffs, irrelevant of type.</param>
        /// <returns>True if buffs were removed.</returns>
        public bool RemoveAllTimeSensitiveBuffs(World world, DayTime time, bool forceForeverBuffs)
        {
            // Permanent-list entries go first, then every timed entry regardless of its end time,
            // then slots.
            var result = RemoveAllTimeSensitivePermanentBuffs(world);

            _lastTimeCheckedForModifiers = time;
            
            while (_orderedTimeSensitiveModifiers.Count > 0)
            {
                var modifier = _orderedTimeSensitiveModifiers[0];
                result = true;

                var player = world.TryGetUniqueEntityPlayer();
                if (player is not null)
                {
                    OnRemovedBuff(world, player, modifier.Info, notify: false);
                }
                _orderedTimeSensitiveModifiers.RemoveAt(0);
            }

            // Slots to drop are gathered first, since a dictionary can't be changed while it is
            // being enumerated.
            _modifiersToRemoveCache.Clear();
            foreach (var (slot, buff) in _slottedPermanentModifiers)
            {
                // The Food slot is always cleared. Other slots keep UntilIsRemoved and Permanent
                // buffs unless forceForeverBuffs is set. That flag only affects slots; the
                // permanent list was handled above by RemoveAllTimeSensitivePermanentBuffs.
                if (slot != ModifierSlot.Food && !forceForeverBuffs && (buff.Modifier.DurationStyle == DurationStyle.UntilIsRemoved || buff.Modifier.DurationStyle == DurationStyle.Permanent))
                {
                    continue;
                }
                _modifiersToRemoveCache.Add(slot);
            }
            foreach (var item in _modifiersToRemoveCache)
            {
                var modifierInfo = _slottedPermanentModifiers[item];
                result = true;
                var player = world.TryGetUniqueEntityPlayer();
                if (player is not null)
                {
                    OnRemovedBuff(world, player, modifierInfo, notify: false);
                }
                _slottedPermanentModifiers.Remove(item);
            }
            
            if (result)
            {
                ClearCache();
            }

            return result;
        }

        /// <summary>
        /// Removes permanent-list entries whose asset style is neither UntilIsRemoved nor
        /// Permanent; entries with no asset stay. It does not call ClearCache itself.
        /// </summary>
        public bool RemoveAllTimeSensitivePermanentBuffs(World world)
        {
            if (_permanentModifiers.Count == 0)
            {
                return false;
            }
            
            bool removedAnything = false;
            for (int i = 0; i < _permanentModifiers.Count; ++i)            
            {
                var buff = _permanentModifiers[i];
                var asset = Game.Data.TryGetAsset<BuffAsset>(buff.Id);
                if (asset is null || asset.Modifier.DurationStyle == DurationStyle.UntilIsRemoved || asset.Modifier.DurationStyle == DurationStyle.Permanent)
                {
                    continue;
                }
                
                _permanentModifiers.RemoveAt(i);
                removedAnything = true;
                    
                var player = world.TryGetUniqueEntityPlayer();
                if (player is not null)
                {
                    OnRemovedBuff(world, player, buff, notify: false);
                }

                --i;
            }

            return removedAnything;
        }

        /// <summary>
        /// Removes at most one instance: from the permanent list first, otherwise the
        /// earliest-ending matching timed entry. Slotted buffs are never touched, and both paths
        /// notify.
        /// </summary>
        public bool RemovePermanentOrTimedModifier(World world, Entity? target, Guid guid)
        {
            bool removedBuff = false;
            
            // Make sure permanent buffs always get removed
            for (int i = 0; i < _permanentModifiers.Count; ++i)
            {
                var info = _permanentModifiers[i];
                if (info.Id == guid)
                {
                    removedBuff = true;
                    OnRemovedBuff(world, target, info, notify: true);
                    _permanentModifiers.RemoveAt(i);
                    break;
                }
            }

            // We also remove time sensitive buffs if we did not destroy out stack already
            if (!removedBuff)
            {
                for (int i = 0; i < _orderedTimeSensitiveModifiers.Count; ++i)
                {
                    var info = _orderedTimeSensitiveModifiers[i];
                    if (_orderedTimeSensitiveModifiers[i].Info.Id == guid)
                    {
                        removedBuff = true;
                        OnRemovedBuff(world, target, info.Info, notify: true);
                        _orderedTimeSensitiveModifiers.RemoveAt(i);
                        break;
                    }
                }
            }

            if (removedBuff)
            {
                ClearCache();
            }
            
            return removedBuff;
        }

        /// <summary>
        /// Writes each equipped item's EquippedBuff into that buff's slot, skipping empty ids and
        /// items or buffs without assets. Slots whose item is not in the array keep their current
        /// buff.
        /// </summary>
        public void UpdateEquippedItemModifiers(Guid[] equippedItems, int currentTimeInSlots)
        {
            // Caches are cleared up front, since the loop writes slots directly instead of going
            // through AddBuff.
            ClearCache();
            foreach (var item in equippedItems)
            {
                if (item == Guid.Empty)
                {
                    continue;
                }
                    
                var equipAsset = Game.Data.TryGetAsset<ItemAsset>(item);
                if (equipAsset is null)
                {
                    continue;
                }
                
                var buffAsset = Game.Data.TryGetAsset<BuffAsset>(equipAsset.Item.EquippedBuff);
                if (buffAsset is null)
                {
                    continue;
                }
                
                if (_slottedPermanentModifiers.TryGetValue(buffAsset.Modifier.Slot, out var modifier) && modifier.Id != buffAsset.Guid)
                {
                    // With a null world and entity no interactions run, and with notify false no
                    // sound plays, so these calls only move _addedAt from the old id to the new
                    // one. When the slot was empty neither call runs, and the add time is first
                    // recorded when VisibleModifiers is read.
                    OnAddedBuff(null, null, buffAsset, notify: false);
                    OnRemovedBuff(null, null, modifier, notify: false);
                }

                _slottedPermanentModifiers[buffAsset.Modifier.Slot] = new ModifierInfo(buffAsset, currentTimeInSlots);
            }
        }

        /// <summary>
        /// The entity is on both sides of each OnAdded interaction, and interactions run only when
        /// both world and entity are set.
        /// </summary>
        public void OnAddedBuff(World? world, Entity? e, BuffAsset buffAsset, bool notify)
        {
            if (world is not null && e is not null)
            {
                if (buffAsset.OnAdded is { } onAddedSet)
                {
                    foreach (var c in onAddedSet)
                    {
                        c.Interact(world, e, e);
                    }
                }
            }

            bool sendNotification = false;
            // With AlwaysNotify, the sound plays whenever notify is set. Otherwise only buffs
            // without a Duration play it, and not when DoNotNotify is set or a freeze-world entity
            // exists. A null world counts as having no freeze world.
            if (notify && buffAsset.Settings.HasFlag(BuffSettings.AlwaysNotify))
            {
                sendNotification = true;
            }
            else if (notify && !buffAsset.Settings.HasFlag(BuffSettings.DoNotNotify) &&
                     buffAsset.Modifier.Duration == 0 && world?.TryGetUniqueFreezeWorld() is null)
            {
                // Show notification on stat changing events. Only if not in battle, or if its in battle buffs that do not expire
                sendNotification = true;
            }

            if (sendNotification)
            {
                // Sets the BuffKind sound value before the sound is played.
                SaveServices.SetSoundValue("BuffKind", buffAsset.Kind);
                var hudSounds = LibraryServices.GetUiSoundDatabase().HudSounds;
                // Falls back to the HUD database's BuffAdded sound when the asset has none.
                SoundEventId soundToPlay = buffAsset.OnAddSound ?? hudSounds.BuffAdded;
                SoundServices.Play(soundToPlay);
            }

            // Only the first add time is kept, so a later stack of the same id keeps the earlier
            // time.
            if (!_addedAt.ContainsKey(buffAsset.Guid))
            {
                _addedAt[buffAsset.Guid] = Game.Now;
            }
        }

        /// <summary>
        /// If the asset can't be found, nothing runs and the id's _addedAt entry is left in place.
        /// </summary>
        public void OnRemovedBuff(World? world, Entity? e, ModifierInfo modifier, bool notify)
        {
            var buffAsset = Game.Data.TryGetAsset<BuffAsset>(modifier.Id);
            if (buffAsset is null)
            {
                return;
            }
            
            if (world is not null && e is not null)
            {
                if (buffAsset.OnRemoved is { } onRemovedSet)
                {
                    foreach (var c in onRemovedSet)
                    {
                        c.Interact(world, e, e);
                    }
                }
            }
            
            // Unlike OnAddedBuff, only buffs with a Duration play a removal sound, and there is no
            // AlwaysNotify or DoNotNotify check here.
            if (notify && buffAsset.Modifier.Duration != 0 && world?.TryGetUniqueFreezeWorld() is null)
            {
                var hudSounds = LibraryServices.GetUiSoundDatabase().HudSounds;
                SoundEventId soundToPlay = buffAsset.OnRemoveSound ?? hudSounds.BuffRemoved;
                SaveServices.SetSoundValue("BuffKind", buffAsset.Kind);
                SoundServices.Play(soundToPlay);
            }

            // Drops the time for the whole id, even when other instances remain; their time then
            // falls back to Game.Now on the next build.
            _addedAt.Remove(buffAsset.Guid);
        }

        /// <summary>
        /// Ids without a SoulbondAsset are logged and left out; the stored list itself is not
        /// changed.
        /// </summary>
        public ImmutableArray<SoulbondAsset> FetchSoulbonds()
        {
            var soulbondAssets = ImmutableArray.CreateBuilder<SoulbondAsset>();
            foreach (var soulbond in _availableSoulbonds)
            {
                var soulbondAsset = Game.Data.TryGetAsset<SoulbondAsset>(soulbond);
                if (soulbondAsset is null)
                {
                    GameLogger.Error($"Invalid soulbond guid of {soulbond}?");
                    continue;
                }

                soulbondAssets.Add(soulbondAsset);
            }
            return soulbondAssets.ToImmutable();
        }
        
        /// <summary>
        /// Returns false for an id that is already available, so the list holds no duplicates.
        /// </summary>
        public bool EnableSoulbond(Guid ability)
        {
            if (_availableSoulbonds.Contains(ability))
            {
                return false;
            }
            
            _availableSoulbonds.Add(ability);
            return true;
        }

        /// <summary>
        /// Clears the target slot first, then frees the soulbond's old slot if it was equipped
        /// elsewhere, so it moves instead of sitting in two slots. Example: with A in slot 1 and B
        /// in slot 2, equipping A at 2 unequips B, then unequips A from 1, leaving A at 2 and slot
        /// 1 empty. Only the buff id is recorded here; no AddBuff call is made.
        /// </summary>
        public void EquipSoulbond(World world, int index, SoulbondAsset soulbond)
        {
            UnequipSoulbond(world: world, index: index);

            // Unequip previously equipped soulbond ability if it exists
            if (_equippedSoulbondToSlot.TryGetValue(soulbond.Guid, out int existingSlot))
            {
                UnequipSoulbond(world: world, index: existingSlot);
            }
            
            _equippedSlotToSoulbond[index] = soulbond.Guid;
            _equippedSoulbondToSlot[soulbond.Guid] = index;
            _equippedSoulbondBuffs.Add(soulbond.Buff);
            CheckNpcSoulbondStatus(asset: soulbond, equip: true);
        }

        public bool UnequipSoulbond(World world, int index)
        {
            // Returns false for an empty slot or for a slot holding Guid.Empty.
            if (!_equippedSlotToSoulbond.TryGetValue(index, out var previouslyEquipped) || previouslyEquipped == Guid.Empty)
            {
                return false;
            }
            var soulbond = Game.Data.GetAsset<SoulbondAsset>(previouslyEquipped);
            
            // We're removing the soulbond, we must remove its buff.
            RemoveBuff(world, null, soulbond.Buff, removeAllFromStack: true);
            
            // RemoveBuff ran with a null target, so the buff's OnRemoved interactions did not run.
            _equippedSlotToSoulbond.Remove(index);
            _equippedSoulbondToSlot.Remove(previouslyEquipped);
            _equippedSoulbondBuffs.Remove(soulbond.Buff);
            CheckNpcSoulbondStatus(asset: soulbond, equip: false);
            
            return true;
        }

        /// <summary>
        /// Acts only on equip: the first time a soulbond with UnlockedBy NpcId.Sword is equipped,
        /// it sets the EquippedFangSoulbondFirstTime gameplay value.
        /// </summary>
        private void CheckNpcSoulbondStatus(SoulbondAsset asset, bool equip)
        {
            if (equip)
            {
                var save = SaveServices.GetOrCreateSave();
                if (asset.UnlockedBy == NpcId.Sword && !save.GameplayBlackboard.EquippedFangSoulbondFirstTime)
                {
                    SaveServices.SetGameplayValue("EquippedFangSoulbondFirstTime", true);
                }
            }
        }

        /// <summary>
        /// Get the ability unlocked at a given chakra index.
        /// </summary>
        /// <param name="index">Chakra Index</param>
        /// <returns>Soulbond in the given index, <see cref="Guid.Empty"/> if slot is empty.</returns>
        public Guid GetSoulbondAt(int index)
        {
            return _equippedSlotToSoulbond.TryGetValue(index, out var guid) ? guid : Guid.Empty;
        }
        
        /// <summary>
        /// Is the soulbond equipped, and in which slot?
        /// </summary>
        /// <param name="soulbond">Soulbond Guid</param>
        /// <returns>Chakra index if equipped, -1 if not.</returns>
        public int IsSoulbondEquipped(Guid soulbond)
        {
            return _equippedSoulbondToSlot.TryGetValue(soulbond, out var index) ? index : -1;
        }
        
        public bool IsBuffFromSoulbond(Guid buffGuid)
        {
            return _equippedSoulbondBuffs.Contains(buffGuid);
        }
        public bool HasUnlockedSoulSlot(int index)
        {
            return _unlockedChakras.Contains(index);
        }
        /// <summary>
        /// Returns true only when the index is newly unlocked.
        /// </summary>
        public bool UnlockSoulSlot(int index)
        {
            return _unlockedChakras.Add(index);
        }

        /// <summary>
        /// A return of -1 means no add time is recorded for this id.
        /// </summary>
        public float GetBuffTimeAddedAt(Guid guid)
        {
            return _addedAt.TryGetValue(guid, out var time) ? time : -1;
        }

        #endregion

        #region Cosmetics

        /// <summary>
        /// Every single cosmetic that is obtained
        /// </summary>
        public ImmutableDictionary<Cosmetic, CosmeticInfo> Cosmetics
        {
            get
            {
                // Cosmetics the player-style library can't resolve are left out of the view but
                // stay in _cosmetics.
                if (_cosmeticsCache == null)
                {
                    var cosmetics = ImmutableDictionary.CreateBuilder<Cosmetic, CosmeticInfo>();
                    foreach (var c in _cosmetics)
                    {
                        if (LibraryServices.GetPlayerStyles().TryGetCosmetic(c) is { } info)
                        {
                            cosmetics[c] = info;
                        }
                    }
                    _cosmeticsCache = cosmetics.ToImmutable();
                }

                return _cosmeticsCache;
            }
        }

        /// <summary>
        /// Adds cosmetic to the list
        /// </summary>
        /// <param name="cosmetic">Cosmetic to be added</param>
        /// <returns>True if the cosmetic is gained for the fisrt time, false otherwise</returns>
        public bool AddCosmetic(Cosmetic cosmetic)
        {
            // Add a cosmetic to _cosmetics hashset
            if (_cosmetics.Add(cosmetic))
            {
                // The cache is reset only when the set actually changed.
                _cosmeticsCache = null;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Removes cosmetic from the list
        /// </summary>
        /// <param name="cosmetic">Cosmetic to be removed</param>
        /// <returns>True if the cosmetic was removed, false otherwise</returns>
        public bool RemoveCosmetic(Cosmetic cosmetic)
        {
            // Remove a cosmetic from _cosmetics hashset
            if (_cosmetics.Remove(cosmetic))
            {
                _cosmeticsCache = null;
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Syncs the Permanent-style entries of the permanent list with those of from, then unions
        /// in from's available soulbonds. Other duration styles, slots, timed buffs, chakras,
        /// cosmetics and equipped soulbonds are left as they are, and no cache is cleared.
        /// </summary>
        public void CopySettingsFrom(BuffsData from)
        {
            _cachedFromPermanentBuffs.Clear();
            _cachedFromPermanentBuffIds.Clear();
            _cachedCurrentPermanentBuffIds.Clear();
            _cachedCurrentSoulbondIds.Clear();

            // Copy all permanent modifiers from other buffs data if this data does not have them
            foreach (var item in from._permanentModifiers)
            {
                var fromInfo = item;
                if (fromInfo.Modifier.DurationStyle == DurationStyle.Permanent)
                {
                    _cachedFromPermanentBuffs.Add(fromInfo);
                    _cachedFromPermanentBuffIds.Add(fromInfo.Id);
                }
            }
            
            // First we make sure we remove the buffs that do not exist in the from data anymore
            for (int i = 0; i < _permanentModifiers.Count; ++i)
            {
                var info = _permanentModifiers[i];
                // Permanent-style entries whose id from lacks are dropped without an OnRemovedBuff
                // call.
                if (info.Modifier.DurationStyle == DurationStyle.Permanent && !_cachedFromPermanentBuffIds.Contains(info.Id))
                {
                    _permanentModifiers.RemoveAt(i);
                    --i;
                }
            }

            // Cache the ids of the current permanent buffs
            foreach (var modifier in _permanentModifiers)
            {
                var info = modifier;
                if (info.Modifier.DurationStyle == DurationStyle.Permanent)
                {
                    _cachedCurrentPermanentBuffIds.Add(info.Id);
                }
            }

            // Current ids are gathered before this loop and not updated inside it, so every from
            // entry with a new id is added, duplicates included. Example: if from holds P twice
            // and this instance holds none, both copies of P are added.
            for (int i = 0; i < _cachedFromPermanentBuffs.Count; ++i)
            {
                var cachedFrom = _cachedFromPermanentBuffs[i];
                if (!_cachedCurrentPermanentBuffIds.Contains(cachedFrom.Id))
                {
                    _permanentModifiers.Add(cachedFrom);
                }
            }
            
            foreach (var item in _availableSoulbonds)
            {
                _cachedCurrentSoulbondIds.Add(item);
            }
            for (int i = 0; i < from._availableSoulbonds.Count; ++i)
            {
                var fromSoulbondId = from._availableSoulbonds[i];
                if (!_cachedCurrentSoulbondIds.Contains(fromSoulbondId))
                {
                    _availableSoulbonds.Add(fromSoulbondId);
                }
            }
        }

        /// <summary>
        /// Orders by EndTime ascending. Example: 3 against 7 gives -1, and 7 against 3 gives 1.
        /// </summary>
        internal static int CompareByEndTime(RuntimeModifierInfo m1, RuntimeModifierInfo m2)
        {
            if (m1.EndTime == m2.EndTime)
            {
                return 0;
            }

            if (m1.EndTime > m2.EndTime)
            {
                return 1;
            }

            return -1;
        }
    }
}
