/*
 * Groups the default English text for user-facing strings into one class per screen or feature.
 * Each class is a set of readonly LocalizedString fields, each built inline from a literal.
 * Nothing here formats or looks text up. Whatever reads a field must supply the values for any
 * {0}, {1} or {2} composite-format slots in it, so the number of slots in a literal is a contract
 * with that caller. Angle-bracket tokens such as <Calendar> are stored verbatim inside the
 * literals, and \n escapes put real line breaks where the text should wrap.
 */
using Murder.Assets;
namespace Road.Assets;

/// <summary>
/// Labels and status lines for buffs: stat names, rate units and the text that says when a buff
/// resets.
/// </summary>
public class BuffLocalizationResources
{
    /// <summary>
    /// Every field is readonly and initialised inline, so each new instance of this class starts
    /// with exactly these defaults and none can be reassigned after construction.
    /// </summary>
    public readonly LocalizedString Stamina = new("Stamina");
    public readonly LocalizedString OverallDamage = new("Overall Damage");
    public readonly LocalizedString MinimumDamage = new("Minimum Damage");
    public readonly LocalizedString MaximumDamage = new("Maximum Damage");
    public readonly LocalizedString MaximumHp = new("Maximum Hp");
    /// <summary>
    /// The per-minute and per-second variants are separate entries, so the caller picks the one
    /// matching the unit of the rate it shows.
    /// </summary>
    public readonly LocalizedString StaminaMin = new("Stamina/min");
    public readonly LocalizedString StaminaSec = new("Stamina/s");
    public readonly LocalizedString BreathSec = new("Breath/s");
    public readonly LocalizedString HealthSec = new("Health/s");
    /// <summary>
    /// The default text is the digit 0 rather than a word, so a buff with no effect can show a zero
    /// value in the same column as other numbers.
    /// </summary>
    public readonly LocalizedString NoEffect = new("0");
    public readonly LocalizedString XpMultiplier = new("XP Multiplier");
    public readonly LocalizedString CriticalChance = new("Critical Chance");
    public readonly LocalizedString MissChance = new("Miss Chance");
    public readonly LocalizedString Speed = new("Speed");
    public readonly LocalizedString Random = new("Random");
    public readonly LocalizedString MAX = new("MAX");
    public readonly LocalizedString InventorySpace = new("Inventory Space");
    public readonly LocalizedString ResetsOnNextDay = new("Resets next day");
    public readonly LocalizedString ResetsOnRest = new("Resets on rest");
    /// <summary>
    /// Needs one value in slot {0}: formatted with 3, it reads "Resets in 3 days". ResetsOnTime
    /// below uses the same single slot for a time value instead of a day count.
    /// </summary>
    public readonly LocalizedString ResetsAfterXDays = new("Resets in {0} days");
    public readonly LocalizedString ResetsOnRemoved = new("Resets when removed");
    public readonly LocalizedString ResetsOnTime = new("Resets in {0}");
    /// <summary>
    /// Heading for buffs granted by level rather than by items or actions.
    /// </summary>
    public readonly LocalizedString PermanentsBuffTitle = new("From your XP level");
}

/// <summary>
/// Text for item tooltips, rarity tiers and the messages shown when items are received, given or
/// unlocked.
/// </summary>
public class ItemLocalizationResources
{
    public readonly LocalizedString Drop = new("Drop");
    public readonly LocalizedString CannotBeDropped = new("This item cannot be dropped");
    public readonly LocalizedString NoItem = new("No item");
    /// <summary>
    /// The rarity names Common, Uncommon, Unique and Key are plain labels. Any mapping from an
    /// item's tier to one of these fields lives outside this class.
    /// </summary>
    public readonly LocalizedString Common = new("Common");
    public readonly LocalizedString Uncommon = new("Uncommon");
    public readonly LocalizedString Unique = new("Unique");
    public readonly LocalizedString Key = new("Key");
    public readonly LocalizedString ModifierItemKind = new("Modifier");
    public readonly LocalizedString UnlockRecipes = new("Unlocks recipes:");
    public readonly LocalizedString UnlockActivities = new("Unlocks activities:");
    public readonly LocalizedString Effect = new("Effect");
    public readonly LocalizedString CanBeUsedAnywhere = new("It can be used anywhere.");
    public readonly LocalizedString CanBeUsedWhenEquipped = new("Can be used when equipped.");
    /// <summary>
    /// Slot {0} comes before {1} and both come before "!", so a caller passing a count and an item
    /// name in that order gets, for example, "You got the 2 apples!".
    /// </summary>
    public readonly LocalizedString YouGotItem = new("You got the {0} {1}!");
    public readonly LocalizedString YouPrintedItem = new("You printed the {0} {1}!");
    /// <summary>
    /// The three NPC messages share one shape: {0} is the giver, {1} and {2} the two parts of the
    /// item text. Only the verb differs, so a caller can swap one field for another without
    /// changing its arguments.
    /// </summary>
    public readonly LocalizedString NpcGiftedYou = new("{0} gifted you the {1} {2}.");
    public readonly LocalizedString NpcReturnedYou = new("{0} returned you the {1} {2}.");
    public readonly LocalizedString NpcGaveYou = new("{0} gave you the {1} {2}.");
    public readonly LocalizedString YouGaveItem = new("You gave the {0} {1}");
    /// <summary>
    /// Singular and plural unlock messages are separate fields. The singular one takes the item
    /// name in {0}, while the plural one has no slot and needs no arguments.
    /// </summary>
    public readonly LocalizedString RecipeUnlockedSingular = new("You can now print a new item: the {0}.");
    public readonly LocalizedString RecipesUnlockedPlural = new("You can now print new items!");
    /// <summary>
    /// YouLearnedOneRecipe takes a name and YouLearnedXRecipes takes a count. Formatted with 4, the
    /// plural reads "You learned 4 new &lt;Crafting&gt; recipes!", with the token kept as written.
    /// </summary>
    public readonly LocalizedString YouLearnedOneRecipe = new("You learned a new recipe to <Crafting> a {0}");
    public readonly LocalizedString YouLearnedXRecipes = new("You learned {0} new <Crafting> recipes!");
    public readonly LocalizedString AdvancedManual = new("This manual contains instructions on how to craft advanced tools and materials.");
    public readonly LocalizedString UnlockAtUnknown = new("You know how to unlock this at: ???");
    public readonly LocalizedString TalkToAurora = new("Talk to Ar<Math>ora at the Dock to discuss Distant Horizons.");
    /// <summary>
    /// Takes two values: {0} is the source and {1} is placed inside the X&lt;XP+...&gt; token, so
    /// with 25 that part becomes X&lt;XP+25&gt;.
    /// </summary>
    public readonly LocalizedString YouAcquiredKnowledge = new("You acquired this knowledge from {0} X<XP+{1}>");
    public readonly LocalizedString CalendarEventUnlocked = new("{0} X<XP+{1}>");
    public readonly LocalizedString Equipped = new("<Stamina> Restored by a third");
    public readonly LocalizedString Over = new("Over {0} <Calendar>");
    /// <summary>
    /// The whole text is the single slot {0}, so the formatted result is just the first argument.
    /// It stays an entry so the surrounding wording can differ per language.
    /// </summary>
    public readonly LocalizedString UnlockedGeneric = new("{0}");
    public readonly LocalizedString Calendar = new("<Calendar>");
    /// <summary>
    /// With 120 in slot {0}, this reads X120&lt;Money&gt;. The X prefix and the token wrap the
    /// amount.
    /// </summary>
    public readonly LocalizedString XMoney = new("X{0}<Money>");
}

/// <summary>
/// Text for the title menu, pause tabs, save slots, the settings screens, the taskboard and the
/// leave-game prompt.
/// </summary>
public class MenuLocalizationResources
{
    public readonly LocalizedString Play = new("Play");
    public readonly LocalizedString Options = new("Options");
    public readonly LocalizedString Exit = new("Exit");

    public readonly LocalizedString GoBack = new("Go back");
    public readonly LocalizedString ExitTheGame = new("Exit the game");

    public readonly LocalizedString Load = new("Load");
    public readonly LocalizedString Delete = new("Delete");

    public readonly LocalizedString Pocket = new("Pocket");
    public readonly LocalizedString Backpack = new("Backpack");

    public readonly LocalizedString Status = new("Status");
    public readonly LocalizedString Skills = new("Skills");
    public readonly LocalizedString Tasks = new("Tasks");
    public readonly LocalizedString Social = new("Social");
    public readonly LocalizedString Map = new("Map");
    public readonly LocalizedString Calendar = new("Calendar");
    public readonly LocalizedString Soulbond = new("Soulbond");
    public readonly LocalizedString Settings = new("Settings");

    public readonly LocalizedString Resume = new("Resume");

    public readonly LocalizedString Day = new("Day");
    public readonly LocalizedString Time = new("Time");
    public readonly LocalizedString TotalPlaytime = new("Total playtime");
    public readonly LocalizedString BankAccount = new("Bank Account");
    /// <summary>
    /// The leading space and spaced dashes are part of the stored text, standing in for a clock
    /// value when the time is unknown.
    /// </summary>
    public readonly LocalizedString UnknownTime = new(" - - : - -");
    /// <summary>
    /// Contains a line break, so the text renders on two lines where a time would otherwise go.
    /// </summary>
    public readonly LocalizedString NeverTime = new("Over\n99 days");

    public readonly LocalizedString Morning = new("Morning");
    public readonly LocalizedString Afternoon = new("Afternoon");
    public readonly LocalizedString Evening = new("Evening");

    public readonly LocalizedString PressStart = new("Press start to continue");
    /// <summary>
    /// DayX takes a day number, so formatted with 12 it reads "Day 12". Level and LV below follow
    /// the same one-slot pattern, for long and short labels.
    /// </summary>
    public readonly LocalizedString DayX = new("Day {0}");
    /// <summary>
    /// Slot {0} comes before the &lt;Sealed&gt; token, so the first argument is written immediately
    /// in front of it.
    /// </summary>
    public readonly LocalizedString Prologue = new("{0} <Sealed>: Prologue");
    public readonly LocalizedString CrossSimulation = new("A Cheetah Cross <Simulation>");
    public readonly LocalizedString LV = new("LV {0}");
    public readonly LocalizedString Level = new("Level {0}");
    public readonly LocalizedString Learner = new("<Learner>");

    public readonly LocalizedString GeneralTab = new("General");
    public readonly LocalizedString SoundTab = new("Audio");
    public readonly LocalizedString VideoTab = new("Display");
    public readonly LocalizedString GameplayTab = new("Gameplay");
    public readonly LocalizedString Credits = new("Credits");
    public readonly LocalizedString Language = new("Language");
    public readonly LocalizedString CurrentLanguage = new(" <");
    public readonly LocalizedString SendCrashReports = new("Send bug reports");
    /// <summary>
    /// The tooltip is two string literals joined with + into one value. The single quotes around
    /// the example names are literal characters in the text.
    /// </summary>
    public readonly LocalizedString SendCrashReportsTooltip = new("Automatically send crash logs to<3c092a9a-49b7-47e8-9aa7-3a9ed0b57484>and upon exiting the<3c092a9a-49b7-47e8-9aa7-3a9ed0b57484>while a crash was detected.\n\nReports are anonymized.\nExample: " +
        "'SampleGamer' becomes 'User'");
    public readonly LocalizedString ResetSettings = new("Reset settings");
    public readonly LocalizedString ResetInputs = new("Reset inputs");
    public readonly LocalizedString Resolution = new("Resolution");
    public readonly LocalizedString CoopAssistMode = new("Co-op assist mode");
    /// <summary>
    /// Has no text until the editor assigns one.
    /// </summary>
    public readonly LocalizedString CoopAssistModeTooltip;

    public readonly LocalizedString Everything = new("Everything");
    public readonly LocalizedString Sound = new("Sound");
    public readonly LocalizedString Music = new("Music");
    public readonly LocalizedString Voice = new("Voice");

    public readonly LocalizedString Fullscreen = new("Fullscreen <Shortcut>");
    public readonly LocalizedString PixelScaling = new("Pixel Scaling");
    public readonly LocalizedString ShaderQuality = new("Shader Quality");
    /// <summary>
    /// Choices for the pixel scaling option. The numeric ones keep a leading space inside the
    /// literal, so that spacing is part of the displayed text.
    /// </summary>
    public readonly LocalizedString PixelScalingAuto = new("Auto");
    public readonly LocalizedString PixelScalingLarge = new("Large");
    public readonly LocalizedString PixelScalingSnap = new("Integer Only");
    public readonly LocalizedString PixelScaling1x = new(" 1.0");
    public readonly LocalizedString PixelScaling2x = new(" 2.0");
    public readonly LocalizedString PixelScaling3x = new(" 3.0");
    public readonly LocalizedString ShaderQualityHigh = new("High");
    public readonly LocalizedString ShaderQualityLow = new("Low");

    public readonly LocalizedString Controls = new("Controls");
    public readonly LocalizedString ScreenShake = new("Screen shake");
    public readonly LocalizedString TextSpeed = new("Text speed");
    public readonly LocalizedString Haptics = new("Haptic feedback");
    /// <summary>
    /// Several option groups have their own Off or On fields with the same wording as others, for
    /// example ScreenShakeOff and HapticsOff. Each is a separate entry and can be changed without
    /// affecting the other.
    /// </summary>
    public readonly LocalizedString ScreenShakeOff = new("Off");
    public readonly LocalizedString ScreenShakeReduced = new("Reduced");
    public readonly LocalizedString ScreenShakeOn = new("Normal");
    public readonly LocalizedString TextSpeedRegular = new("Regular");
    public readonly LocalizedString TextSpeedFast = new("Fast");
    public readonly LocalizedString TextSpeedTldr = new("TLDR");
    public readonly LocalizedString HapticsOn = new("On");
    public readonly LocalizedString HapticsOff = new("Off");
    public readonly LocalizedString HapticsLow = new("Low");
    public readonly LocalizedString HapticsHigh = new("High");

    // Taskboard
    public readonly LocalizedString PendingTitle = new("To Do");
    /// <summary>
    /// PendingTitle and DoneTitle head the two taskboard columns. Their wording differs from the
    /// TaskResources text, which belongs to a different class.
    /// </summary>
    public readonly LocalizedString DoneTitle = new("Completed");
    
    // Right click item
    public readonly LocalizedString Pin = new("Pin to Taskboard <TaskHandle>");
    /// <summary>
    /// Pin and Unpin both end with the same &lt;TaskHandle&gt; token, so the two menu entries can
    /// differ only in their verb.
    /// </summary>
    public readonly LocalizedString Unpin = new("Unpin from Taskboard <TaskHandle>");
    
    // Confirm leave game
    public readonly LocalizedString ConfirmExitGame = new("Return to Title\nare you sure?");
}

/// <summary>
/// Names of weekdays, weekday initials and seasons, plus duration formats and opening-hours
/// messages.
/// </summary>
public class TimeLocalizationResources
{
    /// <summary>
    /// Workday1 to Workday5 run from Monday to Friday, and Weekend1 and Weekend2 are Saturday and
    /// Sunday. Any index a caller builds from the field suffix follows that order.
    /// </summary>
    public readonly LocalizedString Workday1 = new("Monday");
    public readonly LocalizedString Workday2 = new("Tuesday");
    public readonly LocalizedString Workday3 = new("Wednesday");
    public readonly LocalizedString Workday4 = new("Thursday");
    public readonly LocalizedString Workday5 = new("Friday");
    public readonly LocalizedString Weekend1 = new("Saturday");
    public readonly LocalizedString Weekend2 = new("Sunday");
    
    public readonly LocalizedString FirstLetterOfWorkday1 = new("M");
    public readonly LocalizedString FirstLetterOfWorkday2 = new("T");
    public readonly LocalizedString FirstLetterOfWorkday3 = new("W");
    /// <summary>
    /// Thursday and Sunday use two letters because Tuesday and Saturday already take the single
    /// letters T and S. Shortening either of them to one letter would leave two days showing the
    /// same initial.
    /// </summary>
    public readonly LocalizedString FirstLetterOfWorkday4 = new("Th");
    public readonly LocalizedString FirstLetterOfWorkday5 = new("F");
    public readonly LocalizedString FirstLetterOfWeekend1 = new("S");
    public readonly LocalizedString FirstLetterOfWeekend2 = new("Su");

    /// <summary>
    /// The four seasons stand in the month slots, in order: Month1 is Spring and Month4 is Winter.
    /// </summary>
    public readonly LocalizedString Month1 = new("Spring");
    public readonly LocalizedString Month2 = new("Summer");
    public readonly LocalizedString Month3 = new("Fall");
    public readonly LocalizedString Month4 = new("Winter");

    /// <summary>
    /// Seconds places the value straight before the letter s, so 30 gives "30s". Days places it
    /// before the &lt;Calendar&gt; token.
    /// </summary>
    public readonly LocalizedString Seconds = new("{0}s");
    public readonly LocalizedString Days = new("{0} <Calendar>");

    public readonly LocalizedString Open = new("Open");
    /// <summary>
    /// OpeningSoon and NotOpenYet hold the same default text with two slots. Both are kept as
    /// separate entries, so changing one leaves the other as it is.
    /// </summary>
    public readonly LocalizedString OpeningSoon = new("Opens at {0} / {1}");
    public readonly LocalizedString NotOpenYet = new("Opens at {0} / {1}");
    public readonly LocalizedString ClosedForToday = new("Closed until tomorrow");
    public readonly LocalizedString ClosedOnWeekends = new("Closed today, open on weekdays");
    public readonly LocalizedString ClosedToday = new("Closed today");
    public readonly LocalizedString ForbiddenAccess = new("Private <Access>");
    /// <summary>
    /// Three literals are concatenated into one multi-line notice. The weekday range and hours are
    /// fixed words, not slots, so they do not follow any schedule data.
    /// </summary>
    public readonly LocalizedString OutOfService = new("Maintenance nights:\n" +
                                                       "Monday ~ Thursday\n" +
                                                       "11pm ~ Sunrise");

    /// <summary>
    /// Two slots: formatted with 3 and 28, it reads "Day 3 of 28".
    /// </summary>
    public readonly LocalizedString DayXOfY = new("Day {0} of {1}");
}

/// <summary>
/// Text for the in-game computer screens: the desktop, email, shutdown, program install, simulation
/// start and mortgage payment.
/// </summary>
public class ComputerResources
{
    public readonly LocalizedString WelcomeToTheWeb = new("Welcome to the Web");
    public readonly LocalizedString LunaOSTaskBar = new("LunaOS");

    // Email
    public readonly LocalizedString EmailTitle = new("Email");
    public readonly LocalizedString Inbox = new("Inbox");
    /// <summary>
    /// Sender, Subject and Body are lowercase in their defaults, unlike the other email labels.
    /// </summary>
    public readonly LocalizedString Sender = new("sender");
    public readonly LocalizedString Subject = new("subject");
    public readonly LocalizedString Body = new("body");
    public readonly LocalizedString Today = new("Today");
    public readonly LocalizedString Yesterday = new("Yesterday");
    /// <summary>
    /// Today, Yesterday and DaysAgo are three fixed labels with no slot, so a "days ago" entry
    /// shows no number from this text.
    /// </summary>
    public readonly LocalizedString DaysAgo = new("Days Ago");
    public readonly LocalizedString NoEmailsForYou = new("There's no emails for you right now");

    // Shutdown
    public readonly LocalizedString ShutdownTitle = new("Shutdown");
    public readonly LocalizedString ShutdownAreYouSureText = new("Are you sure?");
    public readonly LocalizedString ShutdownItsNowSafeToTurnOff = new("The Computer is now safe to turn off.");
    public readonly LocalizedString ShutdownYourComputer = new("Shutdown your Computer");
    
    // Install Program
    public readonly LocalizedString InstallTitle = new("Insert CD");
    /// <summary>
    /// Built from several concatenated literals, with \n breaks that set where each line of the
    /// confirmation dialog ends.
    /// </summary>
    public readonly LocalizedString InstallAreYouSure = new( "Are you sure you want to run this program?\n\n" +
                                                             "This will open your CD tray.\n\nAfter this applies updates,\n" +
                                                             "you must eject the CD\nand use it on other computers.");
    public readonly LocalizedString InstallNoCdDetected = new( "You aren't holding any CDs... You might need to take the CD\n" +
                                                               "from the Computerphone first. It's back at the Linktower.");
    public readonly LocalizedString InstallEjectCd = new("Eject CD and Proceed");
    public readonly LocalizedString InstallCopying = new("Copying files...");
    public readonly LocalizedString SubmitText = new("Submit changes");
    
    // Start Simulation
    public readonly LocalizedString SimulationTitle = new("Start the Simulation");
    public readonly LocalizedString SimulationAreYouSureText = new("Are you sure?");
    public readonly LocalizedString SimulationItsNowSafeToStartTheSimulation = new("The Computer is now running one\nof the Simulations.");
    
    // Mortgage
    public readonly LocalizedString MortgageTitle = new("Pay your Mortgage");
    public readonly LocalizedString MortgageYouHave = new("You Have:");
    public readonly LocalizedString MortgageYouOwe = new("You Owe:");
    public readonly LocalizedString MortgagePay = new("Pay");
    public readonly LocalizedString MortgageMaybeLater = new("Maybe later");
    public readonly LocalizedString MortgageIUnderstand  = new("I understand");

    public readonly LocalizedString MortgageAllSetPayAgainTomorrow  = new("You are all set, come back\ntomorrow so you can pay again");
    /// <summary>
    /// Differs from the tomorrow variant only by the {0} day count. With 3, the second line reads
    /// "in 3 days so you can pay again".
    /// </summary>
    public readonly LocalizedString MortgageAllSetPayAgainInXDays  = new("You are all set, come back\nin {0} days so you can pay again");
    public readonly LocalizedString MortgageYouEarned  = new("You Earned:");
    public readonly LocalizedString MortgageMortgagePoints  = new("<MortgagePoints>");
    /// <summary>
    /// The percent sign follows the slot, so the caller passes the bare number: 5 gives "Interest
    /// (5%)".
    /// </summary>
    public readonly LocalizedString MortgageInterest  = new("Interest ({0}%)");
    public readonly LocalizedString MortgagePrincipal  = new("Principal");
    public readonly LocalizedString MortgageNotEnoughMoney = new("You don't have enough funds to pay\n" +
                                                       "your mortgage, and so\n" +
                                                       "your account has been \n" +
                                                       "temporarily deactivated.");
    /// <summary>
    /// The tomorrow variant has no slot. MortgageYouHaveXDaysToPay takes one value in {0}, placed
    /// after "until".
    /// </summary>
    public readonly LocalizedString MortgageYouHaveUntilTomorrowToPay = new("You have until tomorrow to pay your mortgage. If you don't, your account will be temporarily deactivated.");
    public readonly LocalizedString MortgageYouHaveXDaysToPay = new("You have until {0} to pay your mortgage. If you don't, your account will be temporarily deactivated.");

    /// <summary>
    /// All three menu prompts end with the same bracketed call to action on their last line.
    /// </summary>
    public readonly LocalizedString MortgageMenuPay = new("It's time to\npay your Mortgage\n[Go pay now!]");
    public readonly LocalizedString MortgageMenuPayRecommended = new("New payment available\n[Go pay now!]");
    public readonly LocalizedString MortgageMenuUnderstand = new("Another payment is due\n[Go pay now!]");
}


/// <summary>
/// Labels for the card mini-game: its menus, difficulty levels and match results.
/// </summary>
public class BarducResources
{
    public readonly LocalizedString NewGame = new("New Game");
    public readonly LocalizedString DeckEditor = new("Deck Editor");
    public readonly LocalizedString Local = new("Local");
    public readonly LocalizedString Easy = new("Easy");
    public readonly LocalizedString Medium = new("Medium");
    public readonly LocalizedString Hard = new("Hard");
    public readonly LocalizedString Grandmaster = new("Grandmaster");
    public readonly LocalizedString Continue = new("Continue");
    public readonly LocalizedString GiveUp = new("Give up");
    public readonly LocalizedString Legal = new("Legal");
    /// <summary>
    /// The three results are separate fields, so the caller picks one per outcome.
    /// </summary>
    public readonly LocalizedString VictoryText = new("Victory");
    public readonly LocalizedString LostText = new("Defeat");
    public readonly LocalizedString DrawText = new("Draw");
}

/// <summary>
/// Messages shown when a soulbond is formed.
/// </summary>
public class SoulbondResources
{
    /// <summary>
    /// FakeBondedWithFriend and YouBondedWith share the same default text and slot. Each remains
    /// its own entry.
    /// </summary>
    public readonly LocalizedString FakeBondedWithFriend = new("You are now bonded with {0}.");
    public readonly LocalizedString YouBondedWith = new("You are now bonded with {0}.");
    public readonly LocalizedString GotIt = new("Got it!");
}

/// <summary>
/// Shop messages for paying, stock, and refill or purchase prompts.
/// </summary>
public class ShopResources
{
    public readonly LocalizedString PayAtTheCashier = new("Pay at the cashier");
    public readonly LocalizedString InsufficientFunds = new("Insufficient funds");
    public readonly LocalizedString ThankYouForShopping = new("Thank you for shopping!");
    /// <summary>
    /// The amount in {0} sits before the X&lt;Money&gt; token, so 40 gives "40 X&lt;Money&gt;".
    /// BuyForX instead takes the amount and the currency token as two separate slots.
    /// </summary>
    public readonly LocalizedString BuyForMoney = new("{0} X<Money>");
    public readonly LocalizedString OutOfStock = new("Out of stock");
    /// <summary>
    /// Slot {0} holds the period to check back after, so passing a day name gives "Check again
    /// next" followed by that name.
    /// </summary>
    public readonly LocalizedString CheckAgainNext = new("Check again next {0}");
    
    public readonly LocalizedString YouDontHaveTheRequiredItem = new("You don't have the required item");
    /// <summary>
    /// Takes two values: {0} and {1} are written one after the other with a space between them.
    /// </summary>
    public readonly LocalizedString RefillWithItem = new("Refill with {0} {1}");
    public readonly LocalizedString BuyForX = new("Buy for {0} X{1}");
}

/// <summary>
/// Labels for the friend and social screens: roles, relationship status, favourite gifts and
/// friendship level.
/// </summary>
public class FriendResources
{
    public readonly LocalizedString Villager = new("Villager");
    /// <summary>
    /// The ordinal suffixes st and nd are written into the text straight after the &lt;Half1&gt;
    /// and &lt;Half2&gt; tokens.
    /// </summary>
    public readonly LocalizedString City = new("<Half1>st <WorldMap>");
    public readonly LocalizedString Neverway = new("<Half2>nd <WorldMap>");
    public readonly LocalizedString Thaumerian = new("Thaumerian");
    public readonly LocalizedString Ykros = new("Ykros");
    public readonly LocalizedString Cross = new("<Cross>");
    public readonly LocalizedString Shopkeeper = new("Shopkeeper");
    public readonly LocalizedString Fixer = new("Fixer");
    public readonly LocalizedString Whisperer = new("Whisperer");
    public readonly LocalizedString Computer = new("Computer");
    public readonly LocalizedString Medic = new("Medic");
    public readonly LocalizedString Barista = new("Barista");
    public readonly LocalizedString Admin = new("Admin");
    public readonly LocalizedString Gardener = new("Gardener");
    public readonly LocalizedString Artisan = new("Artisan");
    public readonly LocalizedString Soldier = new("Soldier");
    public readonly LocalizedString Guard = new("Guard");
    public readonly LocalizedString Cat = new("Cat");
    public readonly LocalizedString SingleMale = new("<Male>");
    public readonly LocalizedString SingleFemale = new("<Female>");
    /// <summary>
    /// The line break puts "Divorced" on its own line above the token.
    /// </summary>
    public readonly LocalizedString DivorcedMale = new("Divorced\n<Male>");
    public readonly LocalizedString FavoriteGifts = new("Favorite Gifts");

    /// <summary>
    /// The female and male variants differ only in their heart token. Slot {0} is the current level
    /// out of a fixed 10, so 7 gives "(&lt;HeartFemale&gt;7/10)".
    /// </summary>
    public readonly LocalizedString FriendshipFemale = new("(<HeartFemale>{0}/10)");
    public readonly LocalizedString FriendshipMale = new("(<HeartMale>{0}/10)");
    
    public readonly LocalizedString SoulbondImminent = new("Your soulbond is imminent.");
    public readonly LocalizedString UnlockedSoulbonds = new("New soulbonds are available.");
}

/// <summary>
/// Taskboard heading and the messages for finished and empty task lists.
/// </summary>
public class TaskResources
{
    public readonly LocalizedString TasksTitle = new("Taskboard");
    /// <summary>
    /// Slot {0} holds the completion date as the caller formats it.
    /// </summary>
    public readonly LocalizedString Done = new("This task was completed on {0}.");
    public readonly LocalizedString Nothing = new("You don't have pinned tasks yet.\nComing soon!");
}

/// <summary>
/// Notification texts.
/// </summary>
public class NotificationResources
{
    /// <summary>
    /// Takes four values in order. With W and M as fixed letters, arguments 2, 5, 1 and a message
    /// give "2 (W5/M1): message".
    /// </summary>
    public readonly LocalizedString NpcInfo = new("{0} (W{1}/M{2}): {3}");
    public readonly LocalizedString InventorySpace = new("You'll need 1 space in your inventory.");
}

/// <summary>
/// Text for the rest screen, where activities are chosen and their results are reported.
/// </summary>
public class TakeABreakResources
{
    /// <summary>
    /// The break puts the quoted argument on its own line, wrapped in single quotes.
    /// </summary>
    public readonly LocalizedString ChooseAnActivity = new("Choose the activities for this rest:\n'{0}'");
    public readonly LocalizedString TheresNothingToDo = new("There's nothing to do while you're resting.");
    public readonly LocalizedString NoActivitySelected = new("You chose to do nothing while you were resting. Keep a buff active, copy another player's selected activity, and explore the Other Activities menu for more.");
    public readonly LocalizedString SpendMorning = new("Spend morning");
    public readonly LocalizedString SpendAfternoon = new("Spend afternoon");
    public readonly LocalizedString SpendNight = new("Spend night");
    public readonly LocalizedString SpendNever = new("Stop doing this.");
    /// <summary>
    /// Slot {0} sits on the second line after the break. ComeBackTomorrow is the fixed alternative
    /// with no slot.
    /// </summary>
    public readonly LocalizedString ComeBackLater = new("Come back after\n{0}");
    public readonly LocalizedString ComeBackTomorrow = new("Come back tomorrow");

    /// <summary>
    /// The remove hint is part of the Add text itself, so changing the input binding means changing
    /// this wording.
    /// </summary>
    public readonly LocalizedString Add = new("Add (right click to remove)");
    public readonly LocalizedString Remove = new("Remove");
    public readonly LocalizedString Keep = new("Keep");
    /// <summary>
    /// The token and "Buff Added:" sit on the first line, and the buff text from {0} goes on the
    /// second.
    /// </summary>
    public readonly LocalizedString ForeverAdds = new("<GreenStar> Buff Added:\n{0}");

    public readonly LocalizedString LearnHowToCraft = new("<Learner> Learned how to craft {0}.");
    public readonly LocalizedString LearnAbout = new("<Learner> Learned about {0}.");
    /// <summary>
    /// The percent sign and XP follow the slot, so 15 gives "+15% XP".
    /// </summary>
    public readonly LocalizedString Experience = new("<XpMultiplier> +{0}% XP");

    public readonly LocalizedString StaminaTitle = new("Rested Morning and Afternoon");
    public readonly LocalizedString HealTitle = new("Rested Night");
    public readonly LocalizedString UseAtUnknownStation = new("Use it while in front of an uncharted out of body station.");

    
}

/// <summary>
/// Tutorial prompts. Tokens such as &lt;command_attack&gt; are stored verbatim and stand where an
/// input prompt goes.
/// </summary>
public class TutorialResources
{
    public readonly LocalizedString HoldToInteract = new("Hold <command_quick_start> to interact with the boat");
    public readonly LocalizedString Hold = new("Hold");
    public readonly LocalizedString CheckYourInventoryForMoreInfo = new("Check your inventory for more information");
    public readonly LocalizedString PressKeyForMoreInfo = new("Press {0} to learn more about this item");
    /// <summary>
    /// Several of these fields are nothing but a single command token, so their whole text is that
    /// token with no words.
    /// </summary>
    public readonly LocalizedString Attack = new("<command_attack>");
    public readonly LocalizedString Interact = new("<command_interact>");
    public readonly LocalizedString UseItem = new("<command_quick_1> Use");
    public readonly LocalizedString EquipItem = new("<command_quick_2> Equip");
    public readonly LocalizedString TillGround = new("<command_attack> Tilling Anywhere");
    /// <summary>
    /// Dash and UseItem share the same command token, but only UseItem adds a word after it.
    /// </summary>
    public readonly LocalizedString Dash = new("<command_quick_1>");
    public readonly LocalizedString UseBackpack = new("<command_quick_2>");
    public readonly LocalizedString MoveBike = new("<command_quick_start>");
    public readonly LocalizedString TooSoon = new("Come back in a couple hours!");
    public readonly LocalizedString FishBite = new("A fish bites! Press now!");
    public readonly LocalizedString LineBroke = new("Go to the line post behind your building, or go to Nemo's.");

    /// <summary>
    /// Separate keyboard and controller versions are kept, so the caller must choose by input
    /// device.
    /// </summary>
    public readonly LocalizedString PressAnyKeyboardKey = new("Press any key or use your mouse while on this window to enter your typing focus.");
    public readonly LocalizedString PressAnyControllerKey = new("Press any controller key or move an analog stick while on this window to enter your typing focus.");

    /// <summary>
    /// Unlike UseItem, these three put the word directly after the token with no space.
    /// </summary>
    public readonly LocalizedString Write = new("<command_quick_2>Write");
    public readonly LocalizedString Erase = new("<command_attack>Erase");
    public readonly LocalizedString Submit = new("<command_interact>Submit");
}

/// <summary>
/// Text for NPC interaction prompts and shop names.
/// </summary>
public class GenericNpcResources
{
    public readonly LocalizedString MugsCafe = new("Mug's Cafe");
    public readonly LocalizedString CornCart = new("Corn Cart");
    public readonly LocalizedString Give = new("Give to {0}");
    public readonly LocalizedString ChooseAnItem = new("<file:eventProps.png> Detection {0}(<item:zalina>)");
    /// <summary>
    /// Two slots: {0} is written before "to" and {1} after it.
    /// </summary>
    public readonly LocalizedString GiveItem = new("Give {0} to {1}");
    /// <summary>
    /// The break puts the slot value on its own line below "Hand over".
    /// </summary>
    public readonly LocalizedString Confirm = new("Hand over\n{0}");
}

/// <summary>
/// Crafting screen labels: requirements, durations, effort levels, plant growth and disassembly.
/// </summary>
public class CraftingResources
{
    public readonly LocalizedString Requirements = new("Requirements");
    public readonly LocalizedString Construction = new("Construction {0}");
    public readonly LocalizedString Automatic = new("Automatic");
    public readonly LocalizedString Immediate = new("Immediate");
    public readonly LocalizedString Work = new("Work {0}");
    /// <summary>
    /// Singular and plural point entries are separate fields, so the caller chooses by count: 1
    /// uses RequiresXLifePoint, 3 uses RequiresXLifePoints.
    /// </summary>
    public readonly LocalizedString RequiresXLifePoint = new("Requires {0} <LifePoint>");
    public readonly LocalizedString RequiresXLifePoints = new("Requires {0} <LifePoints>");
    public readonly LocalizedString RequiresXMortgagePoints = new("Requires {0} <MortgagePoints>");
    /// <summary>
    /// Three slots: {0} comes before the &lt;Level&gt; token and {1} of {2} follow "Level".
    /// </summary>
    public readonly LocalizedString RequiresLevelXOfY = new("Requires {0}<Level> Level {1} of {2}");
    /// <summary>
    /// Two slots give a filled count over a total, so 2 and 4 give "Duration (2/4)".
    /// </summary>
    public readonly LocalizedString DurationXSlots = new("Duration ({0}/{1})");
    public readonly LocalizedString Instant = new("Instant");
    public readonly LocalizedString Effects = new("Effects");
    public readonly LocalizedString Output = new("Output");
    /// <summary>
    /// Eight effort labels run from Effortless to Exhausting. The order of the fields is the only
    /// ranking shown, and any mapping from a value to a label is done elsewhere.
    /// </summary>
    public readonly LocalizedString Effortless = new("Effortless");
    public readonly LocalizedString Easy = new("Easy");
    public readonly LocalizedString MildEffort = new("Mild Effort");
    public readonly LocalizedString NoticeableEffort = new("Noticeable Effort");
    public readonly LocalizedString Demanding = new("Demanding");
    public readonly LocalizedString HeavyLabor = new("Heavy Labor");
    public readonly LocalizedString Grueling = new("Grueling");
    public readonly LocalizedString Exhausting = new("Exhausting");
    public readonly LocalizedString Plant = new("{0} plant");
    /// <summary>
    /// XDay and XDayPlural differ only by the s. A caller passes 1 to the first and other counts to
    /// the second.
    /// </summary>
    public readonly LocalizedString XDay = new("{0} day");
    public readonly LocalizedString XDayPlural = new("{0} days");
    /// <summary>
    /// Four fields cover the singular and plural forms of both counts. For example, 1 harvest after
    /// 3 days uses XTimeAfterYDays, and 2 after 1 day uses XTimesAfterYDay.
    /// </summary>
    public readonly LocalizedString XTimesAfterYDays = new("{0} times after {1} days");
    public readonly LocalizedString XTimesAfterYDay = new("{0} times after {1} day");
    public readonly LocalizedString XTimeAfterYDays = new("{0} time after {1} days");
    public readonly LocalizedString XTimeAfterYDay = new("{0} time after {1} day");
    /// <summary>
    /// The 50% figure is fixed text, not a slot.
    /// </summary>
    public readonly LocalizedString Disassemble = new("Disassemble with 50% refund");
}

/// <summary>
/// Messages shown when an interaction is blocked.
/// </summary>
public class InteractionResources
{
    /// <summary>
    /// ItemRequired and LevelRequired share the same one-slot text but are separate entries.
    /// </summary>
    public readonly LocalizedString ItemRequired = new("Requires {0}");
    public readonly LocalizedString LevelRequired = new("Requires {0}");
    public readonly LocalizedString WrongClothes = new("Requires Shy <Clothes>");
    public readonly LocalizedString UnequipItem = new("Requires {0} unequipped");
    public readonly LocalizedString Warning_OnWater = new("You can't stand on water");
}

/// <summary>
/// Place names for map labels.
/// </summary>
public class MapResources
{
    public readonly LocalizedString Sellmart = new("Sellmart");
    /// <summary>
    /// The same default text as GenericNpcResources.MugsCafe, but a separate field, so changing one
    /// leaves the other as it is.
    /// </summary>
    public readonly LocalizedString Mugs = new("Mug's Cafe");
    public readonly LocalizedString Server = new("Neerdorto");
    public readonly LocalizedString Pool = new("Dock");
    public readonly LocalizedString HotSprings = new("Hot Springs");
}

/// <summary>
/// Messages for farm buildings.
/// </summary>
public class FarmResources
{
    /// <summary>
    /// Two literals are concatenated into one notice, and the \n breaks set its five displayed
    /// lines.
    /// </summary>
    public readonly LocalizedString BarnOutOfOrder = new("Cat Care building\nis under maintenance\n" +
                                                         "(Shipping is not\naffected)");
}
