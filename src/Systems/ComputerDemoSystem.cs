/*
 * At startup, writes a fixed demo state into the save. It sets the inventory modifier so the limit
 * totals 13, raises base stamina, sets quest and gameplay flags, and meets several NPCs. It also
 * sets the mortgage and time, grants gold and mortgage points, marks software as opened, and adds
 * buffs and a CD item. The optional demo blackboard tracker adds extra NPC meetings, money and the
 * chosen village name on top of these defaults.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Services;
using Road.Assets;
using Road.Assets.Save;
using Road.Components;
using Road.Core;
using Road.Core.Blackboards;
using Road.Services;

namespace Road.Systems;

[Filter(ContextAccessorFilter.None)]
public class ComputerDemoSystem : IStartupSystem
{
    #region Lifecycle
    public void Start(Context context)
    {
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Why, do you ask? Because gimmick.
        save.AddPermanentInventoryModifier(13 - save.InventoryBaseLimit);
        save.AddPermanentMaxStaminaBase(null, 2);

        // Set sword quest into chase state:
        SaveServices.SetQuestValue<int>("SwordQuestProgress", 2);
        SaveServices.SetGameplayValue("StoryProgression", 1);
        SaveServices.SetGameplayValue("SawNeverway", true);
        SaveServices.SetGameplayValue("Dash", true);
        SaveServices.SetQuestValue<bool>("FoundSword", true);
        SaveServices.ResetTutorial(Tutorial.Sword);

        int money = 18; // Default: Fire extinguisher + Software Upgrade

        // With no tracker, the save gets only the fixed defaults and 18 gold.
        DemoBlackboardTracker? tracker = RoadGame.SaveTracker.DemoBlackboard;

        if (tracker != null)
        {
            if (tracker.SawHelena)
            {
                save.MeetNpc(context.World, NpcId.Helena, ClothesKind.Work);
            }
            if (tracker.SawHenchman)
            {
                save.MeetNpc(context.World, NpcId.Henchman, ClothesKind.Work);
            }
            if (tracker.AcceptedMoneyFromHenchman)
            {
                // Accepting the henchman's money raises the grant from 18 to 25.
                money += 7;
                SaveServices.SetGameplayValue("AcceptedTenDollarsFromHenchman", true);
            }
            var villageName = tracker.TryGetLastChosenVillageName();
            if (villageName != null)
            {
                SaveServices.SetGameplayValue("VillageName", villageName);
            }
        }
        
        save.MeetNpc(context.World, NpcId.Luna, ClothesKind.Casual);
        save.MeetNpc(context.World, NpcId.Edgar, ClothesKind.Casual);

        save.UnlockNpcName(context.World, NpcId.Sword, ClothesKind.Virtual);

        save.MortgageOwned = 10018;
        save.AdvanceTimeTo(context.World, 26, 0.9f, false);

        // Grants the gold total built above, either 18 or 25.
        save.AcquireGold(money);
        save.AcquireMortgagePoints(25);

        save.SoftwareAlreadyOpened.Add(Software.Email);
        save.SoftwareAlreadyOpened.Add(Software.Barduc);
        save.SoftwareAlreadyOpened.Add(Software.Mortgage);

        save.AddBuff(context.World, null, library.Buffs.GlowingEyes);
        save.AddBuff(context.World, null, library.Buffs.SoulAnchored.Guid);

        save.AddItemToInventoryAndNotify(context.World, new(library.DemoAssets.CrossSoftwareCD));
    }
    #endregion
}
