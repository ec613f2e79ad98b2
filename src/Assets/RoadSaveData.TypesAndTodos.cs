using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Numerics;
using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Assets.Save;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Save;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Objects;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Messages;
using Road.Services;
using Road.ThirdParty;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Text.Json.Serialization;

namespace Road.Assets;

public partial class RoadSaveData : SaveData
{
    /// <summary>
    /// Identifies one entity inside one world by the world's guid plus the entity id. Being a
    /// record struct, it compares by value, which lets it serve as the key of _recipesToIgnore.
    /// </summary>
    public readonly record struct WorldEntityInfo
    {
        public readonly Guid World;
        public readonly int EntityId;

        public WorldEntityInfo(Guid world, int entityId)
        {
            World = world;
            EntityId = entityId;
        }

        /// <summary>
        /// Overload that takes the world's guid from world.Guid(), so callers holding a World need
        /// not fetch it themselves.
        /// </summary>
        public WorldEntityInfo(World world, int entityId) : this(world.Guid(), entityId)
        {
        }
    }

    public readonly struct ItemInfo
    {
        [GameAssetId<ItemAsset>]
        public readonly Guid AssetGuid;

        /// <summary>
        /// The initializer only runs inside a declared constructor, so default(ItemInfo) still has
        /// Quantity 0. Both constructors below assign it explicitly.
        /// </summary>
        public readonly int Quantity = 1;

        public ItemInfo(Guid assetGuid, int quantity = 1)
        {
            AssetGuid = assetGuid;
            Quantity = quantity;
        }

        /// <summary>
        /// Copies the item's guid and its quantity from an existing stack.
        /// </summary>
        public ItemInfo(ItemStack itemStack)
        {
            AssetGuid = itemStack.Item.Guid;
            Quantity = itemStack.Quantity;
        }
    }

    /// <summary>
    /// Mutable per-NPC progress record, held in the save data and changed in place.
    /// </summary>
    public class RuntimeNpc
    {
        public bool UnlockedName = false;
        public bool HasMet = false;
        public bool IsJobAvailable = false;
        
        /// <summary>
        /// Unprocessed charm value. Charm points are given by the battle system whenever a player decides to show any kindness to an enemy they've just beat.
        /// </summary>
        public int Charm = 0;

        /// <summary>
        /// Real closeness ranking. Is never shown to the player.
        /// </summary>
        public ClosenessLevelInternalKind InternalCloseness;
        
        public int LastBeatUnlocked = -1;

        /// <summary>
        /// Closeness ranking. The NPC is unlocked at a certain level to cash out on special items.
        /// </summary>
        public ClosenessLevel Closeness = ClosenessLevel.F;
        
        /// <summary>
        /// Paired with _unlockedClothes: the list keeps unlock order, the set gives fast lookups,
        /// and both are serialized.
        /// </summary>
        [Serialize]
        private readonly List<ClothesKind> _orderedUnlockedClothes = new();
        
        [Serialize]
        private readonly HashSet<ClothesKind> _unlockedClothes = new();

        /// <summary>
        /// Unlocks additional clothes on top of existing ones.
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public bool UnlockClothes(ClothesKind kind)
        {
            // HashSet.Add returns false for a kind that is already unlocked. In that case the kind
            // is taken out of the list so the Add below moves it to the end. Example: list [A, B],
            // unlocking A gives [B, A] and returns false.
            var hasData = _unlockedClothes.Add(kind);
            if (!hasData)
            {
                _orderedUnlockedClothes.Remove(kind);
            }
            _orderedUnlockedClothes.Add(kind);
            return hasData;
        }

        /// <summary>
        /// Unlocked clothing accessible to the Npc.
        /// </summary>
        public List<ClothesKind> UnlockedClothes() => _orderedUnlockedClothes;
        
        /// <summary>
        /// All the items this NPC has already been given.
        /// </summary>
        public HashSet<Guid> GiftedItems = new ();
        
        /// <summary>
        /// The List of available jobs this NPC has. Note that having a job on this list doesn't mean you can do it.
        /// Some jobs on this list can be out of stock, with really inefficient machines or with a price too high for
        /// the shop.
        /// </summary>
        public List<int> AvailableJobs = new();

        /// <summary>
        /// Both timestamps start at DayTime.Zero until something records a present or a talk.
        /// </summary>
        public DayTime LastPresentGiven = DayTime.Zero;
        public DayTime LastTimeTalkedTo = DayTime.Zero;
    
        /// <summary>
        /// Props for quest progress. Guests only.
        /// </summary>
        public int QuestProgress = 0;
    
        /// <summary>
        /// True when the guest has started a quest.
        /// </summary>
        public bool StartedQuest = false;
    
        /// <summary>
        /// What's being done ongoing right now. This is used for text.
        /// </summary>
        public JobStatus? OnProgressJob = null;

    }

    /// <summary>
    /// Bit flags. NotifyAndReset contains the Notify bit plus 0b10, so HasFlag(Notify) is true for
    /// it as well. IsDaySwitch uses its own bit, 0b100.
    /// </summary>
    [Flags]
    public enum OnSlotChangeFlags
    {
        None = 0b00,

        Notify = 0b01,

        /// <summary>
        /// Any sleep that consumes a full day.
        /// </summary>
        IsDaySwitch = 0b100,
        NotifyAndReset = Notify | 0b10
    }

    /// <summary>
    /// Primary-constructor struct. The start time and the duration are both counted in slots.
    /// </summary>
    public readonly struct JobStatus(int start, int duration)
    {
        /// <summary>
        /// The In-game time when this job started.
        /// </summary>
        public readonly int StartedAt = start;

        /// <summary>
        /// Duration, in slots, of this job. (4 slots per day).
        /// </summary>
        public readonly int Duration = duration;

        public string Name { get; init; } = string.Empty;

        public Guid? TargetRecipeGuid { get; init; } = null;

        /// <summary>
        /// Remaining time is the duration minus the slots elapsed since StartedAt, floored at 0.
        /// Example: start 10, duration 4. At slot 12, 2 slots remain; at slot 20, 0 remain. A
        /// missing recipe guid becomes Guid.Empty.
        /// </summary>
        public Job GetRuntimeJob(int currentTimeInSlots)
        {
            var progress = currentTimeInSlots - StartedAt;
            var durationLeft = Math.Max(0, Duration - progress);
            return new Job(Name, durationLeft, Duration, TargetRecipeGuid ?? Guid.Empty);
        }
    }

    private class NpcRoutineInfo
    {
        public Dictionary<Guid, int> TargetEntities = new();

        /// <summary>
        /// Starts at -1 before any routine id is stored.
        /// </summary>
        public int OngoingRoutineId = -1;
    }

    /// <summary>
    /// Times are taken from Game.Now. The timing fields carry JsonIgnore, so Ruined is the only
    /// field here that JSON writes.
    /// </summary>
    public class CooldownTracker
    {
        [JsonIgnore] public float AvailableAt = 0;
        [JsonIgnore] public float StartedAt = 0;

        public bool Ruined = false;

        [JsonIgnore] public float LastCooldownDuration = 0.5f;

        /// <summary>
        /// Negative while cooling down and 0 once the cooldown ends. Example: a 2-second cooldown
        /// started at 10 makes AvailableAt 12; at time 11 Ratio is -0.5, at 12 it is 0. A zero
        /// duration divides by zero in float arithmetic.
        /// </summary>
        public float Ratio
        {
            get
            {
                return (Game.Now - AvailableAt) / LastCooldownDuration;
            }
        }


        public bool Available
        {
            get
            {
                return Game.Now >= AvailableAt;
            }
        }

        [JsonIgnore] public float ComboIndex = 0;
        
        /// <summary>
        /// Sets all three timing fields from the same Game.Now, so Ratio starts at -1.
        /// </summary>
        public void StartCooldown(float cooldown)
        {
            StartedAt = Game.Now;
            AvailableAt = Game.Now + cooldown;
            LastCooldownDuration = cooldown;
        }

        /// <summary>
        /// Makes the tracker available immediately and records the time actually elapsed as the
        /// last duration, so Ratio reads 0 right after. Example: started at 10 and cleared at 10.5
        /// stores 0.5.
        /// </summary>
        internal void Clear()
        {
            LastCooldownDuration = Game.Now - StartedAt;
            AvailableAt = Game.Now;
        }
    }

    /// <summary>
    /// Set of status changes that are held back until ApplyPendingStatus consumes them.
    /// </summary>
    private readonly struct PendingStatusApply
    {
        public readonly ImmutableHashSet<Guid> ActivitiesUnlocked = ImmutableHashSet<Guid>.Empty;
        public readonly ImmutableHashSet<Guid> RecipesLearned = ImmutableHashSet<Guid>.Empty;
        public readonly ImmutableHashSet<Guid> BuffsAdded = ImmutableHashSet<Guid>.Empty;
        public readonly ImmutableHashSet<Guid> BuffsKept = ImmutableHashSet<Guid>.Empty;
        public readonly ImmutableHashSet<Guid> BuffsRemoved = ImmutableHashSet<Guid>.Empty;

        public PendingStatusApply(
            ImmutableHashSet<Guid> pendingActivitiesUnlocked,
            ImmutableHashSet<Guid> pendingRecipesLearned,
            ImmutableHashSet<Guid> pendingBuffsAdded,
            ImmutableHashSet<Guid> pendingBuffsKept,
            ImmutableHashSet<Guid> pendingBuffsRemoved)
        {
            ActivitiesUnlocked = pendingActivitiesUnlocked;
            RecipesLearned = pendingRecipesLearned;
            BuffsAdded = pendingBuffsAdded;
            BuffsKept = pendingBuffsKept;
            BuffsRemoved = pendingBuffsRemoved;
        }
    }
    
    public struct LevelInformation
    {
        public int Experience { get; init; } = 0;
        public int InitialLevel { get; init; }

        public int LastLevel { get; init; }

        public LevelInformation(int experience, int initialLevel, int lastLevel)
        {
            Experience = experience;
            InitialLevel = initialLevel;
            LastLevel = lastLevel;
        }
    }

    public struct ItemBuyOrSellInformation
    {
        public int Amount { get; init; } = 0;
        public int Price {get;init;}

        public ItemBuyOrSellInformation(int amount, int price)
        {
            Amount = amount;
            Price = price;
        }
    }
    
    /// <summary>
    /// Applies all the pending status. This should only be called when the actual save happens. And only once as soon as the game turns back
    /// to the map.
    /// </summary>
    /// <param name="world"></param>
    public void ApplyPendingStatus(World world)
    {
        // _applyPendingStatus is a nullable struct; null means nothing is waiting, so the call is
        // a no-op.
        if (_applyPendingStatus is not { } status)
        {
            return;
        }

        // The player lookup may yield null, and that value is passed on unchanged to RemoveBuff
        // and AddBuff.
        var player = world.TryGetUniqueEntityPlayer();

        // Removals run before additions, so a buff that appears in both sets is present at the
        // end.
        foreach (var removed in status.BuffsRemoved)
        {
            RemoveBuff(world, player, removed, false);
        }

        foreach (var added in status.BuffsAdded)
        {
            AddBuff(world, player, added, true);
        }

        foreach (var learnedRecipe in status.RecipesLearned)
        {
            LearnRecipe(learnedRecipe);
        }

        foreach (var activityUnlocked in status.ActivitiesUnlocked)
        {
            UnlockBreakActivity(activityUnlocked);
        }
        
        // Clearing the pending data makes a second call do nothing, which keeps the changes from
        // being applied twice.
        _applyPendingStatus = null;
    }

    /// <summary>
    /// Each email's ReceivedDay is rewritten as the negative of its current age plus 40, and the
    /// clock is then moved to day 1, slot 0. Example: today is day 15 and an email arrived on day
    /// 12, so the age is 3 and ReceivedDay becomes -43.
    /// </summary>
    public void SkipToIslandTime(World world)
    {
        for (int i = 0; i < EmailsReceivedWithDate.Count; i++)
        {
            EmailReceivedInfo info = EmailsReceivedWithDate[i];

            var deltaDay = Time.Day - info.ReceivedDay;
            var notSeen = 40;
            
            EmailsReceivedWithDate[i] = info with
            {
                ReceivedDay = -(deltaDay + notSeen)
            };
        }
     
        AdvanceTimeTo(world, 1, 0);

    }

    /// <summary>
    /// Builds the watch data on first access, so the returned set is never null.
    /// </summary>
    public HashSet<Guid> CompleteTodosOnRuleMatch
    {
        get
        {
            if (_completeTodosOnRuleMatch is null)
            {
                InitializeTodosWatchData();
            }

            return _completeTodosOnRuleMatch;
        }
    }
    
    /// <summary>
    /// Returns false when the asset is missing, when a non-null world fails the asset's
    /// requirements, or when the to-do is already known and force is off. A null world skips the
    /// requirement check.
    /// </summary>
    public bool AddTodo(World? world, Guid todo, bool force)
    {
        InitializeTodo();

        var asset = Game.Data.TryGetAsset<TodoAsset>(todo);
        if (asset is null)
        {
            return false;
        }

        if (asset.Requirements.Length > 0)
        {
            if (world is not null && !world.Match(asset.Requirements))
            {
                return false;
            }
        }
        
        if (force)
        {
            // A forced add first removes the to-do from both the completed and the pending groups.
            // It is then re-added at the end of the ordered list as pending.
            if (_completedTodo.Remove(todo))
            {
                _orderedCompletedTodo.Remove(todo);
            }

            if (_todo.Remove(todo))
            {
                _orderedTodo.Remove(todo);
            }
        }
        else if (_todo.Contains(todo) || _completedTodo.Contains(todo))
        {
            return false;
        }

        // Clears the cached arrays so the next read includes the new to-do.
        ClearTodoCache();

        _todo.Add(todo);
        _orderedTodo.Add(todo);

        if (asset.Properties.HasFlag(TodoProperties.StartPinned))
        {
            EnablePinTodo(todo);
        }
        
        // Raises the notification flag for every successful add, pinned or not.
        HasPendingTodoNotification = true;
        
        return true;
    }

    /// <summary>
    /// Without force, the to-do must already be pending; a to-do that is already completed always
    /// returns false. Completion does not remove the entry from _todo or _orderedTodo, and later
    /// quest checks rely on it staying there.
    /// </summary>
    public bool CompleteTodo(Guid todo, bool force, out List<Guid>? newTodoTasks)
    {
        InitializeTodo();

        newTodoTasks = null;
        var hasTodo = _todo.Contains(todo);
        if (!force && !hasTodo)
        {
            return false;
        }

        if (_completedTodo.Contains(todo))
        {
            return false;
        }

        RemovePinTodo(todo);
        // Builds the watch data before the Remove below, so _completeTodosOnRuleMatch is not null
        // at that point.
        InitializeTodosWatchData();
        ClearTodoCache();

        _completeTodosOnRuleMatch.Remove(todo);

        _completedTodo.Add(todo);
        _orderedCompletedTodo.Add(todo);

        // A forced completion of a to-do that was never added returns early and skips the unlock
        // scan.
        if (!hasTodo)
        {
            newTodoTasks = null;
            return true;
        }

        newTodoTasks = null;
        // Reports every to-do whose UnlocksWith prerequisites are now all completed. This method
        // does not add them; the caller receives their guids in newTodoTasks.
        foreach (var (todoGuid, todos) in _unlockTodos)
        {
            var hasAllTasks = true;
            foreach (var neededTodoTask in todos)
            {
                if (!_completedTodo.Contains(neededTodoTask))
                {
                    hasAllTasks = false;
                    break;
                }
            }

            if (hasAllTasks)
            {
                newTodoTasks ??= new();

                newTodoTasks.Add(todoGuid);
            }
        }

        // Reported entries are removed after the scan, because removing from a dictionary while
        // enumerating it throws. Once removed, they are never reported again.
        if (newTodoTasks is not null)
        {
            foreach (var todoGuid in newTodoTasks)
            {
                _unlockTodos.Remove(todoGuid);

            }
        }

        return true;
    }

    /// <summary>
    /// Computed on first call after a cache clear. The calculation fills both the active and the
    /// completed caches at once.
    /// </summary>
    public ImmutableArray<Guid> GetActiveQuests()
    {
        if (_cachedActiveQuests is null)
        {
            CalculateActiveAndCompletedQuests();
        }

        return _cachedActiveQuests.Value;
    }

    public ImmutableArray<Guid> GetCompletedQuests()
    {
        if (_cachedCompletedQuests is null)
        {
            CalculateActiveAndCompletedQuests();
        }

        return _cachedCompletedQuests.Value;
    }


    /// <summary>
    /// Snapshot of _orderedTodo in added order. It also lists completed to-dos, since CompleteTodo
    /// leaves them in that list. The array is copied once and wrapped without a second copy.
    /// </summary>
    public ImmutableArray<Guid> GetAllPendingTodo()
    {
        _cachedTodo ??= ImmutableCollectionsMarshal.AsImmutableArray(_orderedTodo.ToArray());

        return _cachedTodo.Value;
    }

    public ImmutableArray<Guid> GetPinnedTodo()
    {
        _cachedPinnedTodo ??= ImmutableCollectionsMarshal.AsImmutableArray(_orderedPinnedTodo.ToArray());

        return _cachedPinnedTodo.Value;
    }

    public bool HasTodo(Guid todo)
    {
        InitializeTodo();

        return _todo.Contains(todo);
    }

    /// <summary>
    /// True for to-dos that were added at any point, and also for those force-completed without
    /// ever being added.
    /// </summary>
    public bool HasSeenTodo(Guid todo)
    {
        InitializeTodo();

        return _todo.Contains(todo) || _completedTodo.Contains(todo);
    }

    public bool IsTodoDone(Guid todo)
    {
        InitializeTodo();

        return _completedTodo.Contains(todo);
    }

    public bool IsTodoPinned(Guid todo)
    {
        InitializeTodo();

        return _pinnedTodo.Contains(todo);
    }

    /// <summary>
    /// True as soon as any to-do belonging to the quest is pinned.
    /// </summary>
    public bool IsQuestPinned(Guid questGuid)
    {
        var asset = Game.Data.TryGetAsset<QuestAsset>(questGuid);
        if (asset is null)
        {
            return false;
        }

        InitializeTodo();

        foreach (var todo in asset.TodoItems)
        {
            if (IsTodoPinned(todo))
            {
                return true;
            }
        }
        return false;
    }

    public bool TogglePinTodo(Guid todo)
    {
        InitializeTodo();

        // Completed to-dos stay in _todo, so the completed check is what blocks pinning finished
        // entries.
        if (!_todo.Contains(todo) || _completedTodo.Contains(todo))
        {
            return false;
        }

        if (_pinnedTodo.Contains(todo))
        {
            RemovePinTodo(todo);
        }
        else
        {
            EnablePinTodo(todo);
        }

        ClearTodoCache();
        return true;
    }

    /// <summary>
    /// Keeps the pin set and the ordered pin list in step. It returns false when the to-do is
    /// already pinned.
    /// </summary>
    private bool EnablePinTodo(Guid todo)
    {
        InitializeTodo();
        if (!_pinnedTodo.Contains(todo))
        {
            _pinnedTodo.Add(todo);
            _orderedPinnedTodo.Add(todo);
            return true;
        }
        return false;
    }

    private bool RemovePinTodo(Guid todo)
    {
        InitializeTodo();
        if (_pinnedTodo.Contains(todo))
        {
            _pinnedTodo.Remove(todo);
            _orderedPinnedTodo.Remove(todo);
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when at least one of the quest's to-dos has been seen and every seen one is
    /// completed. Example: A completed and B pending gives false; A completed and B, C unseen gives
    /// true; nothing seen gives false.
    /// </summary>
    public bool IsQuestUpToDate(Guid guid)
    {
        InitializeTodo();

        var quest = Game.Data.TryGetAsset<QuestAsset>(guid);
        if (quest is null)
        {
            return false;
        }

        int todoCount = 0;
        foreach (var todo in quest.TodoItems)
        {
            if (_todo.Contains(todo) || _completedTodo.Contains(todo))
            {
                todoCount++;
                if (!_completedTodo.Contains(todo))
                {
                    return false;
                }
            }
        }
        return todoCount > 0;
    }

    /// <summary>
    /// Clears only the derived arrays; the watch data built by InitializeTodosWatchData stays.
    /// </summary>
    private void ClearTodoCache()
    {
        _cachedCompletedQuests = null;
        _cachedActiveQuests = null;
        _cachedTodo = null;
        _cachedPinnedTodo = null;
    }

    /// <summary>
    /// Maps each to-do to its quest through the tracker asset. A quest is active if any of its
    /// added to-dos is not completed. It is completed if it has a completed to-do that is still in
    /// _todo and it is not active. Both lists are sorted by descending Priority.
    /// </summary>
    [MemberNotNull(nameof(_cachedActiveQuests))]
    [MemberNotNull(nameof(_cachedCompletedQuests))]
    private void CalculateActiveAndCompletedQuests()
    {
        var roadLibraryAsset = LibraryServices.GetRoadLibrary();
        var questTracker = Game.Data.TryGetAsset<QuestTrackerAsset>(roadLibraryAsset.QuestTracker);
        if (questTracker is null)
        {
            _cachedActiveQuests = ImmutableArray<Guid>.Empty;
            _cachedCompletedQuests = ImmutableArray<Guid>.Empty;
            return;
        }

        Dictionary<Guid, (QuestAsset asset, int index)> activeQuestAssets = new();
        Dictionary<Guid, (QuestAsset asset, int index)> completedQuestAssets = new();

        // Only the first matching to-do per quest is recorded. Quest assets that fail to load are
        // skipped.
        for (int i = 0; i < _orderedTodo.Count; ++i)
        {
            Guid todo = _orderedTodo[i];
            if (!_completedTodo.Contains(todo) && questTracker.TodoToQuests.TryGetValue(todo, out var questGuid) && !activeQuestAssets.ContainsKey(questGuid))
            {
                var quest = Game.Data.TryGetAsset<QuestAsset>(questGuid);
                if (quest is not null)
                {
                    activeQuestAssets[questGuid] = (quest, i);
                }
            }
        }

        for (int i = 0; i < _orderedCompletedTodo.Count; ++i)
        {
            Guid todo = _orderedCompletedTodo[i];
            // Requiring _todo here means a to-do force-completed without being added never marks a
            // quest completed.
            if (_todo.Contains(todo) && questTracker.TodoToQuests.TryGetValue(todo, out var questGuid))
            {
                if (activeQuestAssets.ContainsKey(questGuid))
                {
                    completedQuestAssets.Remove(questGuid);
                }
                else if (!completedQuestAssets.ContainsKey(questGuid))
                {
                    var quest = Game.Data.TryGetAsset<QuestAsset>(questGuid);
                    if (quest is not null)
                    {
                        completedQuestAssets[questGuid] = (quest, i);
                    }
                }
            }
        }

        _cachedActiveQuests = ImmutableCollectionsMarshal.AsImmutableArray(activeQuestAssets.Values.OrderBy(kv => -kv.asset.Priority).Select(kv => kv.asset.Guid).ToArray());
        _cachedCompletedQuests = ImmutableCollectionsMarshal.AsImmutableArray(completedQuestAssets.Values.OrderBy(kv => -kv.asset.Priority).Select(kv => kv.asset.Guid).ToArray());
    }


    /// <summary>
    /// Each ordered list is the source: its entries are added to the matching set, and an entry
    /// whose Add fails is removed from the list, with the index stepped back. Example: list [A, B,
    /// A] with an empty set ends as list [A, B] and set {A, B}.
    /// </summary>
    private void InitializeTodo()
    {
        if (_todo.Count != _orderedTodo.Count)
        {
            for (int i = 0; i < _orderedTodo.Count; ++i)
            {
                Guid todo = _orderedTodo[i];
                if (!_todo.Add(todo))
                {
                    _orderedTodo.RemoveAt(i);
                    --i;
                }
            }
        }

        if (_completedTodo.Count != _orderedCompletedTodo.Count)
        {
            for (int i = 0; i < _orderedCompletedTodo.Count; ++i)
            {
                Guid todo = _orderedCompletedTodo[i];
                if (!_completedTodo.Add(todo))
                {
                    _orderedCompletedTodo.RemoveAt(i);
                    --i;
                }
            }
        }

        if (_pinnedTodo.Count != _orderedPinnedTodo.Count)
        {
            for (int i = 0; i < _orderedPinnedTodo.Count; ++i)
            {
                Guid todo = _orderedPinnedTodo[i];
                if (!_pinnedTodo.Add(todo))
                {
                    _orderedPinnedTodo.RemoveAt(i);
                    --i;
                }
            }
        }
    }

    [MemberNotNull(nameof(_unlockTodos))]
    [MemberNotNull(nameof(_completeTodosOnRuleMatch))]
    private void InitializeTodosWatchData()
    {
        if (_unlockTodos is not null && _completeTodosOnRuleMatch is not null)
        {
            return;
        }

        Dictionary<Guid, ImmutableArray<Guid>> unlockTodo = new();
        HashSet<Guid> completeTodoOnExpression = new();

        var todoAssets = Game.Data.FilterAllAssets(typeof(TodoAsset));
        foreach (var (guid, asset) in todoAssets)
        {
            TodoAsset todoAsset = (TodoAsset)asset;

            if (todoAsset.UnlocksWith.Length != 0)
            {
                unlockTodo.Add(guid, todoAsset.UnlocksWith);
            }
            if (todoAsset.CompleteOn.Length != 0)
            {
                completeTodoOnExpression.Add(todoAsset.Guid);
            }
        }

        _unlockTodos = unlockTodo;
        _completeTodosOnRuleMatch = completeTodoOnExpression;
    }

    /// <summary>
    /// Ignore a recipe at a given World and EntityId.
    /// </summary>
    /// <param name="recipe"></param>
    public void IgnoreRecipeAt(WorldEntityInfo id, Guid recipe)
    {
        if (!_recipesToIgnore.TryGetValue(id, out var recipes))
        {
            recipes = ImmutableHashSet<Guid>.Empty;
        }

        recipes = recipes.Add(recipe);
        _recipesToIgnore[id] = recipes;
    }

    public bool IsRecipeIgnored(WorldEntityInfo id, Guid recipe)
    {
        if (!_recipesToIgnore.TryGetValue(id, out var recipes))
        {
            return false;
        }

        return recipes.Contains(recipe);
    }

    /// <summary>
    /// The logger is created on the first world tracked, by loading the stored file or starting
    /// empty. Until then, every RecordJourney overload does nothing.
    /// </summary>
    public void TrackWorldOnJourneyLogger(World world)
    {
        _logger ??= FetchLogger();

        _logger.Enter(world, Time.Day, (int)Time.Slot);
    }

    public void RecordJourney(Vector2 position)
    {
        if (_logger is null)
        {
            return;
        }

        _logger.Record(position, UnscaledPlaytime.TotalSeconds);
    }
    public void RecordJourney(JourneyKind kind)
    {
        if (_logger is null)
        {
            return;
        }

        _logger.Record(kind, UnscaledPlaytime.TotalSeconds);
    }

    public void RecordJourney(JourneyKind kind, string description)
    {
        if (_logger is null)
        {
            return;
        }

        _logger.Record(kind, UnscaledPlaytime.TotalSeconds, description);
    }

    private Road.ThirdParty.JourneyLogger FetchLogger()
    {
        // The log lives in the slot's packed save directory. An unreadable file logs a warning,
        // and an empty logger is used in its place.
        var path = Path.Join(Murder.Assets.Save.SaveDataInfo.GetFullPackedSaveDirectory(SaveSlot, null), "journey.log");
        if (File.Exists(path))
        {
            var loggedJourney = Game.Data.FileManager.DeserializeGeneric<Road.ThirdParty.JourneyLogger>(path, writeLock: true);
            if (loggedJourney is not null)
            {
                return loggedJourney;
            }
            else
            {
                GameLogger.Warning($"Unable to deserialize logger at {path}");
            }
        }

        return new Road.ThirdParty.JourneyLogger();
    }

    /// <summary>
    /// No-op without a logger. The overridePath argument changes the base directory, and the
    /// directory is created before the asynchronous write.
    /// </summary>
    public async ValueTask SerializeLoggerAsync(string? overridePath)
    {
        if (_logger is null)
        {
            return;
        }

        string baseDirectory = Murder.Assets.Save.SaveDataInfo.GetFullPackedSaveDirectory(SaveSlot, overridePath);
        string path = Path.Join(baseDirectory, "journey.log");

        FileManager.CreateDirectoryPathIfNotExists(path);
        await Game.Data.FileManager.SaveSerializedAsync(_logger, path);
    }

    public override void OnBeforeMapSwitch(Guid nextWorld)
    {
        // The flag is reset on every switch and is set only in two cases: leaving an in-game map
        // scene, or entering a debug scene. The current world is checked first.
        IgnoreTransitionFadeInOut = false;

        if (CurrentWorld is { } current &&
            Game.Data.TryGetAsset<WorldAsset>(current) is { } currentAsset &&
            currentAsset.Flags.HasFlag(WorldFlags.IngameMapScene))
        {
            IgnoreTransitionFadeInOut = true;

            return;
        }

        if (Game.Data.TryGetAsset<WorldAsset>(nextWorld) is { } asset && asset.Flags.HasFlag(WorldFlags.IsDebugScene))
        {
            IgnoreTransitionFadeInOut = true;
            return;
        }
    }

    /// <summary>
    /// Unlocks a building from appearing in the demake map.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool UnlockMapBuilding(BuildingId id)
    {
        return UnlockedMapBuildings.Add(id);
    }
    
    /// <summary>
    /// Returns true only for ids passed to UnlockMapBuilding before.
    /// </summary>
    public bool CanShowMapBuilding(BuildingId id)
    {
        return UnlockedMapBuildings.Contains(id);
    }
}

/// <summary>
/// Pairs a trace asset reference with a mutable level and experience count.
/// </summary>
public class LevelData
{
    public readonly AssetRef<TraceAsset> Trace;

    public int Level;

    public int ExperiencePoints;

    public LevelData(Guid guid)
    {
        Trace = new AssetRef<TraceAsset>(guid);
    }

    /// <summary>
    /// JsonConstructor makes deserialization use the overload that takes the asset reference; Level
    /// and ExperiencePoints are then filled as plain fields.
    /// </summary>
    [JsonConstructor]
    public LevelData(AssetRef<TraceAsset> trace)
    {
        Trace = trace;
    }
}
