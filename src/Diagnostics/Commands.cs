/*
 * Debug commands that change a running game: each method marked with Command takes the World and
 * returns a status string. Most commands fetch the save through GetOrCreateSave and call one of
 * its methods. Others find a unique entity (the player, a routine manager or a barduc manager) and
 * act on it or send it a message, or they change the active render context. The Meet and Know
 * commands parse an NPC name into NpcId and hand it to typed overloads, which also serve the "all"
 * case. A class attribute holding implementation status flags is declared alongside.
 */
using Bang;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Utilities;
using Murder;
using Road.Messages;
using Road.Components;
using Road.Core;
using Road.Core.Dialogs;
using Road.Services;
using Murder.Data;
using Murder.Core.Dialogs;
using Murder.Save;
using Murder.Serialization;
using Murder.Assets;
using Murder.Assets.Localization;
using Murder.Services;
using Murder.Assets.Graphics;
using Bang.StateMachines;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Road.Assets;
using Road.Assets.Inventory;
using Bang.Systems;
using Road.Systems;
using System.Text.Json.Serialization;
using Color = Murder.Core.Graphics.Color;
using Road.Core.Ui;

namespace Road.Diagnostics;

public class Commands : ICommands
{
    [Command("Set animation overload or play animation <anim> on entity with id <id>.")]
    public static string Anim(World world, string anim, int id)
    {
        // TryGetEntity gives null for an unknown id, which leads to the final not-found message.
        var entity = world.TryGetEntity(id);
        if (entity != null)
        {
            // The agent sprite check comes first, so an entity with both components takes the
            // overload path.
            if (entity.HasAgentSprite())
            {
                // <anim> is comma-separated: "idle,walk" becomes a two-item sequence. The overload
                // is flagged both Pausable and Persistent.
                EntityServices.PlayAnimationOverload(entity, anim.Split(',').ToImmutableArray(), Murder.Services.AnimationOverloadProperties.Pausable | Murder.Services.AnimationOverloadProperties.Persistent, 0);
                return "Successfully set animation overload.";
            }
            else if (entity.HasSprite())
            {
                EntityServices.PlaySpriteAnimation(entity, anim.Split(','));
                return "Successfully played sprite.";
            }
            return "Entity need either SpriteComponent or AgentSpriteComponent to be able to play animations";
        }
        return $"Couldn't find entity with  id {id}.";
    }

    [Command("Learn recipes. If <recipe> is 'all', learn all recipes. If <recipe> is a guid, learn the specific recipe.")]
    public static string Learn(World world, string recipe = "all")
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();
        // The comparison ignores case, so "ALL" or "All" also learns everything.
        if (string.Equals(recipe, "all", StringComparison.InvariantCultureIgnoreCase))
        {
            // Only the guid of each pair is needed, because the save records knowledge by guid.
            foreach (var (recipeGuid, _) in Game.Data.FilterAllAssets(typeof(CraftingRecipeAsset)))
            {
                save.LearnRecipe(recipeGuid);
            }

            // The "all" case also unlocks every break activity, not only crafting recipes.
            foreach (var (activityGuid, _) in Game.Data.FilterAllAssets(typeof(BreakActivityAsset)))
            {
                save.UnlockBreakActivity(activityGuid);
            }

            return $"Knowledge received.";
        }

        // Text that isn't a guid returns here. A parsed Guid.Empty skips both lookups and falls
        // through to "Invalid recipe guid."
        if (!Guid.TryParse(recipe, out Guid guid))
        {
            return $"{recipe} is not a valid guid.";
        }
        else if (guid != Guid.Empty)
        {
            // The guid is tried as a crafting recipe first and only then as a break activity. Each
            // kind is recorded through its own save call.
            var recipeAsset = Game.Data.TryGetAsset<CraftingRecipeAsset>(guid);
            if (recipeAsset is not null && recipeAsset is not null)
            {
                save.LearnRecipe(guid);
                return $"Recipe {recipeAsset.LocalizedRecipeName} learned.";
            }

            var breakAsset = Game.Data.TryGetAsset<BreakActivityAsset>(guid);
            if (breakAsset is not null && breakAsset is not null)
            {
                save.UnlockBreakActivity(guid);
                return $"Recipe {breakAsset.FetchName()} learned.";
            }
        }

        return "Invalid recipe guid.";
    }

    [Command("Give the player the sword")]
    public static string Sword(World world)
    {
        Entity player = world.GetUniqueEntityPlayer();
        ItemServices.AddItemToInventory(world, player, LibraryServices.GetRoadLibrary().Sword);
        SaveServices.SetQuestValue("SwordQuestProgress", 2);
        return "Inventory added.";
    }

    [Command("Give the player the sword")]
    public static string Quest(World world, string npcName, int progress)
    {
        var library = LibraryServices.GetRoadLibrary();

        // Only the first letter is capitalized before parsing, so a lower-case first letter is
        // accepted but the rest must match the enum member.
        if (!Enum.TryParse<NpcId>(npcName.CapitalizeFirstLetter(), out var id))
        {
            return $"Invalid npc id: '{npcName}'";
        }
        var save = Road.Services.SaveServices.GetOrCreateSave();

        // The pre-decrement runs the body progress - 1 times: progress 3 gives two advances (with
        // 2 and 1), and progress 1 or lower gives none.
        while (--progress > 0)
        {
            save.CompleteAndAdvanceNpcQuest(world, id);
        }
        // Listeners are told about the rule change once, after all advances. Nothing is sent when
        // no routine manager entity exists.
        world.TryGetUniqueEntityRoutineManager()?.SendOnRuleChangedMessage();
        return $"Successfully advanced {id}!";
    }

    [Command("Causes 999 damage to everything on the screen.")]
    public static string Kill(World world)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            return $"No player was found!";
        }

        foreach (Entity ent in world.GetEntitiesWith(typeof(HealthComponent)))
        {
            // Children of the player are skipped, so the player's own health entity takes no
            // damage.
            if(ent.Parent == player.EntityId)
            {
                continue;
            }

            // The active scene is asserted non-null. Only entities whose global position lies
            // inside the camera's SafeBounds are hit.
            var cam = Game.Instance.ActiveScene!.RenderContext.Camera;
            if (!cam.SafeBounds.Contains(ent.GetGlobalPosition()))
            {
                continue;
            }

            // The player is the damage source, and the player's position is the damage origin.
            ent.SendMessage(new DamageReceivedMessage(player.EntityId, ent.EntityId, player.GetGlobalPosition(), new DamageInfo(999)));
        }

        return "Successfully commited murder.";
    }

    [Command("Sets the rain amount. Usually a 0-1 amount. Typical rain is 0.6.")]
    public static string Rain(World world, float amount)
    {
        Road.Services.SaveServices.GetOrCreateSave().ForceRainToday(world, amount);

        return $"Rain set to {amount}.";
    }

    [Command("Force rain in the next day")]
    public static string RainTomorrow(World world)
    {
        Road.Services.SaveServices.GetOrCreateSave().ForceRainOnNextDay();

        return $"It will rain tomorrow.";
    }

    [Command("Sets the glitch shader amount. Usually a 0-1 amount.")]
    public static string Glitch(World world, float amount)
    {
        // The cast yields null when there is no active scene or the context isn't a
        // RoadRenderContext. Nothing changes then, but the message still reports the amount.
        var r = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        if(r is not null)
        {
            r.Glitch = amount;
        }

        return $"Glitch set to {amount}";
    }

    [Command("Sets the noise shader amount. Either 1 or 0.")]
    public static string Noise(World world, float amount)
    {
        var r = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        if(r is not null)
        {
            // The test is exact equality: 1 turns noise on, and any other value, 0.99 included,
            // turns it off.
            r.Noise = amount == 1f;
        }

        return $"Noise set to {amount}";
    }


    [Command("Acquire an <amount> in money!")]
    public static string Money(World world, int amount)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        save.AcquireGold(amount);

        // The total is read after the gold is added, so it already includes <amount>.
        return $"Added ${amount}. Total is {save.GoldPoints}";
    }

    [Command("Acquire an <amount> in mortgage points!")]
    public static string Mortgage(World world, int amount)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        save.AcquireMortgagePoints(amount);

        return $"Added ${amount}. Total is {save.MortgagePoints}";
    }

    [Command("Causes <amount> damage to player.")]
    public static string Hurt(World world, int amount)
    {
        var player = world.TryGetUniqueEntityPlayer();
        // Damage goes to the player's "Health" child. A missing player and a missing child give
        // the same message.
        if (player == null || player.TryFetchChild("Health") is not Entity health)
        {
            return $"Unable to find player, are we too late?";
        }

        health.SendDamageReceivedMessage(
            player.EntityId,
            health.EntityId,
            player.GetGlobalPosition(),
            new DamageInfo(amount));

        return $"Successfully caused {amount} damage.";
    }

    [Command("Causes 999 damage to player.")]
    public static string Suicide(World world)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            return $"No player was found!";
        }

        // Fatal damage goes to the player's "Health" child; without one there is nothing to kill.
        if (player.TryFetchChild("Health") is not Entity health)
        {
            return $"The player has no health to take!";
        }

        health.SendFatalDamageMessage();

        return "Successfully committed suicide.";
    }

    [Command("Player stops receiving damage for the remaining of the world.")]
    public static string Godmode(World world)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            return $"No player was found!";
        }

        // Godmode toggles on the DamageReceiver component: having it means the player can be hurt,
        // so removing it stops damage and adding it back restores damage.
        if (player.TryFetchChild("Health") is Entity health)
        {
            if (health.HasDamageReceiver())
            {
                health.RemoveDamageReceiver();
                return $"Player will no longer receive damage.";
            }

            health.SetDamageReceiver();
            return "Player will receive damage again.";
        }

        return $"Unable to fetch player's health.";
    }

    [Command("The player gets leveled up to <level> on all levels.")]
    public static string Level(World world, int levels)
    {
        Entity player = world.GetUniqueEntityPlayer();

        // For each trace asset, the experience needed for levels 0 through levels-1 is summed.
        // With levels 3 that is level 0 + level 1 + level 2. A level that reports int.MaxValue
        // ends the sum early, so that value never enters exp. A levels value of 0 or less grants
        // 0.
        foreach (var (guid, asset) in Game.Data.FilterAllAssets(typeof(TraceAsset)))
        {
            int exp = 0;
            var trace = (TraceAsset)asset;
            for (int i = 0; i < levels; i++)
            {
                if (trace.GetExperienceForLevel(i) == int.MaxValue)
                {
                    break;
                }
                exp += trace.GetExperienceForLevel(i);
            }
            // The experience goes to the save without a notification, once per trace guid.
            SaveServices.GetOrCreateSave().GainExperienceWithoutNotification(world, player, guid, exp);
        }

        return $"Successfully fetched experience points.";
    }

    [Command("Acquire an <amount> in gems!")]
    public static string Gems(World world, int amount)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        save.AcquireGems(amount);

        return $"Successfully acquired ${amount} gems.";
    }

    [Command("Save the current game state.")]
    public static string Save(World world)
    {
        SaveServices.QuickSave();

        return $"Successfully saved the game.";
    }

    [Command("List all variables of the Gameplay blackboard.")]
    public static string List(World world)
    {
        StringBuilder b = new StringBuilder();
        // Returns an empty string when there is no save yet or the gameplay blackboard isn't tracked.
        var info = Game.Save?.BlackboardTracker.FindBlackboard(GameplayBlackboard.BlackboardName);
        if (info is null)
        {
            return string.Empty;
        }

        // Public fields of GameplayBlackboard are read by reflection from the tracked blackboard
        // instance. Each field gives one tab-indented "name: value" line.
        foreach (var field in typeof(GameplayBlackboard).GetFields())
        {
            b.AppendLine($"\t{field.Name}: {field.GetValue(info.Blackboard)}");
        }

        return b.ToString();
    }

    [Command("Set the value of a blackboard variable <name> to <value>.")]
    public static string Blackboard(World world, string name, string value)
    {
        var tracker = Road.Services.SaveServices.GetOrCreateSave().BlackboardTracker;

        // Only existing Gameplay variables can be set. The name is checked before the value is
        // parsed.
        if (!tracker.HasVariable("Gameplay", name))
        {
            return $"Unable to find {name} in the Gameplay blackboard.";
        }

        // The parse order decides the type: "true" becomes a bool, "42" an int, and "4.2" or any
        // other text a string.
        if (bool.TryParse(value, out var boolResult))
        {
            tracker.SetBool("Gameplay", name, BlackboardActionKind.Set, value: boolResult);
        }
        else if (int.TryParse(value, out var numberResult))
        {
            tracker.SetInt("Gameplay", name, BlackboardActionKind.Set, value: numberResult);
        }
        else
        {
            tracker.SetString("Gameplay", name, value);
        }

        return $"Successfully set value of {name} to {value}!";
    }

    [Command("Set the <time> of the world, ranging from 0 to 1.")]
    public static string Time(World world, float time)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        save.AdvanceTimeTo(world, time);

        return $"Successfully set time to {time}!";
    }

    [Command("Advances the current time slot to the next one. (skips the day at night)")]
    public static string Skip(World world)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        // At night, Skip advances a whole day with a ratio of 0 and SkipWakeUpFlags. In any other
        // slot it moves to the next time slot.
        if (save.Time.Slot == TimeSlot.Night)
        {
            save.AdvanceDay(world, 0, AdvanceTimeFlags.SkipWakeUpFlags);
        }
        else
        {
            save.AdvanceTime(world);
        }

        return $"Time is advancing!";
    }

    [Command("Ends the day and set the time to 1")]
    public static string End(World world)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        save.AdvanceToMidnight(world);

        return $"Time is advancing!";
    }

    [Command("Set the <day> of the world")]
    public static string Day(World world, int day)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        // Moving forward goes to the day before the target and then advances one day at the
        // current TimeRatio. From day 2 to day 5 that is AdvanceTimeToDay(4) followed by
        // AdvanceDay. The same day or an earlier one is set directly.
        if(day > save.Time.Day)
        {
            save.AdvanceTimeToDay(world, day-1);
            save.AdvanceDay(world, save.Time.TimeRatio, AdvanceTimeFlags.SkipWakeUpFlags);
        }
        else
        {
            save.AdvanceTimeToDay(world, day);
        }

        return $"Successfully set day to {day}!";
    }

    [Command("Set the <stamina> of the player, ranging from 0 to 1.")]
    public static string Stamina(World world, float stamina)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();

        save.SetStamina(world, stamina, StaminaAlertStyle.AlertIfLow);

        return $"Successfully set stamina to {stamina}!";
    }

    [Command("Pause the day time.")]
    public static string Pause(World world)
    {
        // Only the day-time tracker system is deactivated. This command set has nothing that
        // reactivates it.
        world.DeactivateSystem(typeof(DayTimeTrackerSystem));

        return $"Stopped time progression!";
    }

    [Command("Heal player.")]
    public static string Heal(World world, int amount)
    {
        var player = world.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            return $"Unable to find player, are we too late?";
        }

        var save = Road.Services.SaveServices.GetOrCreateSave();

        // Max health and current health both become <amount>: 5 leaves the player at 5 of 5.
        save.ForceMaxHealthTo(world, amount);

        save.SetPlayerHealth(world, amount);

        return $"Healed player!";
    }

    [Command("Grow plants for <advances> days.")]
    public static string Grow(World world, int advances)
    {
        // The growth target is the current day plus advances: day 4 with advances 3 checks growth
        // against day 7.
        int day = Road.Services.SaveServices.GetOrCreateSave().Time.Day + advances;
        
        var crops = world.GetEntitiesWith(typeof(ProcessingItemComponent), typeof(CropComponent));

        foreach (var crop in crops)
        {
            // Each crop is marked wet before its growth check. Only entities with both
            // ProcessingItemComponent and CropComponent are visited.
            crop.SetWet();
            CropHarvestManagerSystem.CheckForGrowth(world, crop, day);
        }

        return $"Grew plants!";
    }


    [Command("Meet character <npcName>.")]
    public static string Meet(World world, string npcName)
    {
        var library = LibraryServices.GetRoadLibrary();

        if (npcName.Equals("all", StringComparison.InvariantCultureIgnoreCase))
        {
            foreach (var npc in library.NpcProfiles.Keys)
            {
                // npc is an NpcId here, so the call binds to the private typed overload rather
                // than recursing into this string method.
                Meet(world, npc);
            }
            return $"Successfully met everyone!";
        }

        if (!Enum.TryParse<NpcId>(npcName.CapitalizeFirstLetter(), out var id))
        {
            return $"Invalid npc id: '{npcName}'";
        }

        Meet(world, id);

        return $"Successfully met {id}!";
    }

    /// <summary>
    /// Meets the NPC, then unlocks every outfit in its profile asset's ClothesInfo when both the
    /// profile guid and the asset resolve. It always returns true.
    /// </summary>
    private static bool Meet(World world, NpcId id)
    {
        var save = SaveServices.GetOrCreateSave();

        save.MeetNpc(world, id);

        if (LibraryServices.GetRoadLibrary().NpcProfiles.TryGetValue(id, out var profile) &&
            Game.Data.TryGetAsset<NpcProfileAsset>(profile) is NpcProfileAsset npc)
        {
            foreach (var info in npc.ClothesInfo)
            {
                save.UnlockClothesForNpc(world, id, info.Clothes);
            }
        }

        return true;
    }

    [Command("Know character <npcName>.")]
    public static string Know(World world, string npcName)
    {
        var library = LibraryServices.GetRoadLibrary();

        if (npcName.Equals("all", StringComparison.InvariantCultureIgnoreCase))
        {
            foreach (var npc in library.NpcProfiles.Keys)
            {
                // This binds to the public NpcId overload. Its success message is the same as the
                // Meet command's.
                Know(world, npc);
            }
            return $"Successfully met everyone!";
        }

        if (!Enum.TryParse<NpcId>(npcName.CapitalizeFirstLetter(), out var id))
        {
            return $"Invalid npc id: '{npcName}'";
        }

        Know(world, id);

        return $"Successfully met {id}!";
    }

    /// <summary>
    /// Unlocks the NPC's name and its Casual and Work clothes without calling MeetNpc, unlike the
    /// Meet overload.
    /// </summary>
    public static void Know(World world, NpcId id)
    {
        var save = SaveServices.GetOrCreateSave();

        save.UnlockNpcName(world, id);
        save.UnlockClothesForNpc(world, id, ClothesKind.Casual);
        save.UnlockClothesForNpc(world, id, ClothesKind.Work);
    }

    [Command("Meet character <npcName>.")]
    public static string Job(World world, string npcName)
    {
        // The same name parsing as Meet: only the first letter is capitalized before the enum
        // parse.
        if (!Enum.TryParse<NpcId>(npcName.CapitalizeFirstLetter(), out var id))
        {
            return $"Invalid npc id: '{npcName}'";
        }

        SaveServices.GetOrCreateSave().UnlockJob(id);

        return $"Sucessfully unlocked job for {id}!";
    }

    [Command("Unlock everyone's birthdays.")]
    public static string Birthdays(World world)
    {
        SaveServices.GetOrCreateSave().UnlockBirthdays();

        return $"Sucessfully unlocked birthdays!";
    }

    [Command("Win game of barduc.")]
    public static string BarducWin(World world)
    {
        // The three barduc commands differ only in the message sent. The lookup gives null when no
        // barduc manager entity exists.
        var entity = world.TryGetUniqueEntityBarducManager();
        if (entity is null)
        {
            return "No barduc game found!";
        }

        entity.SendWinMessage();
        return "I hope you're winning now.";
    }

    [Command("Lose a game of barduc.")]
    public static string BarducLose(World world)
    {
        var entity = world.TryGetUniqueEntityBarducManager();
        if (entity is null)
        {
            return "No barduc game found!";
        }

        entity.SendLoseMessage();
        return "I hope you're losing now.";
    }

    [Command("Draw a game of barduc.")]
    public static string BarducDraw(World world)
    {
        var entity = world.TryGetUniqueEntityBarducManager();
        if (entity is null)
        {
            return "No barduc game found!";
        }

        entity.SendDrawMessage();
        return "I hope you got your draw.";
    }
}

/// <summary>
/// The attribute may appear at most once per class and stores the status flags passed to its
/// constructor.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ImplementationStatusAttribute : Attribute
{
    public ImplementationStatusFlags Flags;

    /// <summary>
    /// Create an implementation status attribute.
    /// </summary>
    /// <param name="flags">Implementation status flags.</param>
    public ImplementationStatusAttribute(ImplementationStatusFlags flags)
    {
        Flags = flags;
    }
}
