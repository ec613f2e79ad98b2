/*
 * Blackboard of gameplay state registered under "Gameplay"; the parameterless constructor sets the
 * starting values for calendar, village, story-day fields, housing rates and chicken names.
 */
using Murder.Core.Dialogs;
using Road.Services;

namespace Road.Core.Dialogs;

[Blackboard("Gameplay", true)]
public partial class GameplayBlackboard : IBlackboard
{
    // Empty constructor to set defaults.
    public GameplayBlackboard()
    {
        Month = MonthsOfYear.Fall;
        DayOfWeek = 1;

        Job_Name = string.Empty;

        PreviousVillageName = string.Empty;
        VillageName = "Lagos";

        // story related, first time 
        DayMovedToIsland = -1;
        // Every story-day field starts at -1, as do the moth-dream days and LastDayCheckedComputer
        // further down.
        DayFixedFirstAreaBridge = -1;
        DayVisitedOutskirts = -1;
        DayFixedSword = -1;
        DayOfWelcomeParty = -1;
        DayGotMindworms = -1;
        DayLunaAppearedAtMines = -1;

        ShowAdvanceTimeUiPrompt = true;

        GiftName = string.Empty;

        // Housing
        MortgageRate = 5;
        MortgageWeeklyIncrease = 8;

        // Chicken
        ThomasChicken1 = "???";
        ThomasChicken2 = "???";
        ThomasChicken3 = "???";
        FirstChickenName = "???";

        DayUnlockedSecondMothDream = -1;
        DayUnlockedThirdMothDream = -1;
        LastDayCheckedComputer = -1;
    }
    /// <summary>
    /// Exposes the class's static Name under the BlackboardName property.
    /// </summary>
    public static string BlackboardName => Name;
}
