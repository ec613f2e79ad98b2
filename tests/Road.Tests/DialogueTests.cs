using Bang;
using Bang.Entities;
using Murder;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class DialogueTests
{
    // From where the new game starts, the sign stands 100 units up and Edgar's bench 180 up.
    internal const string ReadSign = "hold W 60\nwait 30\nE\nwait 60\nEnter\nwait 60\nEnter\nwait 60\nEnter\nwait 60\n";
    // The player stops close to Edgar and steps back for half a second before he talks (NpcTalkToInteraction).
    private const string TalkToEdgar = "hold W 50\nwait 30\nE\nwait 150\nEnter\nwait 60\n";

    private static readonly Guid SayHiToEdgar = new("e440da97-1161-454e-ac1a-866f36e2e166");
    private static readonly Guid Newspaper = new("7f067feb-b347-4c45-98e2-9c76d17e4932");

    private static string[] Lines(string printed) => Play.Screens(printed).SelectMany(s => s).ToArray();

    [Fact]
    public void TheSignAndEdgarTalkAndTheChoicePickedLeadsOn()
    {
        string[] lines = Lines(Play.Run(Play.NewGame + ReadSign + TalkToEdgar + "Down\nwait 10\nhold Enter 50\nwait 120\n"));

        Assert.Contains("Welcome to the island.", lines);
        Assert.Contains("The village is to the north.", lines);
        Assert.Contains("Morning! Have you read the paper today?", lines);
        Assert.Contains("Not yet", lines);
        // Down moved the choice to "Not yet".
        Assert.Contains("Bring me one and I'll read it to you.", lines);
        Assert.DoesNotContain("Then you know the ferry is late again.", lines);
    }

    [Fact]
    public void MeetingFangTheSwordsNpcRecordsTheGreetingInTheSave()
    {
        string printed = Play.Run(Play.NewGame + "/meet sword\nwait 10\n");

        Assert.Contains("[/meet] Successfully met Sword!", printed);
        Assert.True(SaveServices.GetOrCreateSave().GameplayBlackboard.SaidHiFang);
    }

    [Fact]
    public void EdgarsRoutineBringsHimToHisBench()
    {
        Play.Run(Play.NewGame + "wait 180\n");

        // No Edgar stands in the world: the scheduler's routine for the slot made him and walked him to its anchor.
        World world = Game.Instance.ActiveScene!.World!;
        Entity edgar = NpcServices.FindEntityWithNpcId(world, NpcId.Edgar)!;
        Assert.NotNull(edgar);
        Assert.True(System.Numerics.Vector2.Distance(edgar.GetGlobalPosition(), new(0, -180)) < 8, $"Edgar at {edgar.GetGlobalPosition()}");
    }

    [Fact]
    public void TheNewspaperGivenToEdgarPleasesHimAndKnowUnlocksHisName()
    {
        // Edgar's answer, then his menu: Up to "Give to", the newspaper the sign gave, and his reaction. The liked gift's
        // charm experience is granted once the talk's cinematic border goes: the charm trace's first level, which the
        // pause menu's skills tab (inventory, tasks, status, social, skills) then shows.
        string printed = Play.Run(Play.NewGame + ReadSign + TalkToEdgar +
            "hold Enter 50\nwait 120\nEnter\nwait 60\nUp\nwait 20\nEnter\nwait 60\nEnter\nwait 120\nEnter\nwait 120\nEnter\nwait 120\n/know edgar\n" +
            "Enter\nwait 300\nEscape\nwait 90\nPageDown\nwait 30\nPageDown\nwait 30\nPageDown\nwait 30\nPageDown\nwait 30\n");

        Assert.Contains("Today's paper! Thank you!", Lines(printed));
        Assert.Contains("[/know] Successfully met Edgar!", printed);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.False(save.HasItem(Newspaper));
        Assert.True(save.HasTalkedToNpc(NpcId.Edgar));
        Assert.True(save.HasUnlockedNpcName(NpcId.Edgar));
        Assert.Equal(1, save.GetLevelForTrace(LibraryServices.GetRoadLibrary().Skills.Charm));
        Assert.Contains(Play.Screens(printed), s => s.Contains("Skills") && s.Contains("Charm 1"));
    }

    [Fact]
    public void TheSignGivesATaskThatSayingHiToEdgarCompletesAndHisQuestAdvances()
    {
        // Talking to Edgar starts his quest: his menu lists it first (Up twice from its last row), and the sign's
        // newspaper completes it.
        string[] lines = Lines(Play.Run(Play.NewGame + ReadSign + TalkToEdgar +
            "hold Enter 50\nwait 120\nEnter\nwait 60\nUp\nwait 20\nUp\nwait 20\nEnter\nwait 120\nEnter\nwait 120\n"));

        // In reach of the sign, the interact tutorial is prompted; reading it adds the task.
        Assert.Contains("<command_interact>", lines);
        Assert.Contains("Say hi to Edgar", lines);
        Assert.Contains("Deliver the morning paper", lines);
        Assert.Contains("Just in time. Let's see what the ferry is up to.", lines);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.True(ToDoServices.HasCompletedTodo(save, SayHiToEdgar));
        Assert.Equal(1, save.GetNpcIdQuestProgress(NpcId.Edgar));
        Assert.False(save.HasItem(Newspaper));
    }

    [Fact]
    public void TheApartmentsArrivalCutscenePlaysOnlyWhenItsGameplayValueIsSet()
    {
        // The new game's apartment is built with the value unset; it is set, then the computer's Shut down builds it again.
        string printed = Play.Run(Play.NewGame + "/blackboard TrainToGoBackToApartmentArrive true\nhold W 40\nhold A 278\nwait 10\nE\nwait 400\n" +
            "Down Down Down Down Down Down\nwait 5\nEnter\nwait 30\nEnter\nwait 300\n");

        string[] parts = printed.Split("[log] World 'Apartment' created from the save");
        Assert.Equal(2, parts.Length);
        Assert.DoesNotContain("Home at last.", parts[0]);
        Assert.Contains("[screen] Home at last. The train ride took all day.", parts[1]);
    }

    [Fact]
    public void MonicasAfternoonRoutineSowsAndWetsHerField()
    {
        string printed = Play.Run(Play.NewGame + "wait 120\n");

        // A new game starts in the afternoon, Monica's slot: her routine made her and sowed the five tiles of her field.
        Assert.Contains("Ooh, soft soil!", Lines(printed));
        World world = Game.Instance.ActiveScene!.World!;
        Assert.NotNull(NpcServices.FindEntityWithNpcId(world, NpcId.Monica));
        var wet = world.GetEntitiesWith(typeof(Road.Components.Harvest.WetComponent));
        Assert.Equal(5, wet.Length);
        Assert.All(wet, tile => Assert.True(tile.TryFetchChild("Plant")!.IsActive));
    }

    [Fact]
    public void MonicasCleanUpRoutineDriesTheTilesOfHerSownField()
    {
        // Once she has sown and wet her field's five tiles, her clean-up routine plays on it, as her schedule would start it.
        Queue<string> script = new((Play.NewGame + "wait 120\n").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        bool started = false;
        Play.Run(_ =>
        {
            if (script.Count > 0) return script.Dequeue();
            if (started) return null;
            if (Game.Instance.ActiveScene?.World is not Murder.Core.MonoWorld world ||
                !world.InstancesToEntities.TryGetValue(new("2d6b6e0d-0e88-42af-b54a-e35109a37745"), out int field) ||
                world.GetEntitiesWith(typeof(Road.Components.Harvest.WetComponent)).Length < 5)
                return "wait 30";
            world.GetEntity(field).SetStateMachine(new Bang.StateMachines.StateMachineComponent<Road.StateMachines.MonicaCleanCropsRoutine>());
            started = true;
            return "wait 900";
        });

        Assert.Empty(Game.Instance.ActiveScene!.World!.GetEntitiesWith(typeof(Road.Components.Harvest.WetComponent)));
    }

    [Fact]
    public void TalkingWithMonicaBringsHerCharmToItsMilestoneAndTheSoulBondUnlocksIt()
    {
        // The apple east of the spawn (its prompt closed with Enter), then up, right and up to Monica by her field; her
        // talk, then her menu: Up to "Give to", the apple, which she likes.
        string printed = Play.Run(Play.NewGame + "hold D 30\nE\nwait 60\nEnter\nwait 30\nhold W 30\nhold D 81\nhold W 140\nwait 30\nE\nwait 120\n" +
            "Enter\nwait 60\nUp\nwait 20\nEnter\nwait 60\nEnter\nwait 120\nEnter\nwait 120\nEnter\nwait 120\nEnter\nwait 120\n");

        // Her talk's reaction charmed her (2 × 3) up to her first closeness milestone (6); the soul bond that the talk's
        // end started unlocked that beat, so no milestone is left to reach.
        Assert.Contains("An apple! Just what a long day of sowing needs.", Lines(printed));
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.False(save.HasItem(new Guid("651eb17b-d02f-4843-9a29-f3746d37a02c")));
        Assert.Equal(6, save.GameplayBlackboard.MonicaCharm);
        Assert.False(save.ReachedNextClosenessBeat(NpcId.Monica));
    }

    [Fact]
    public void MonicasSoulBondUnlocksHerSoulbondForTheComputersSoulSlot()
    {
        // Up, right and up to Monica by her field; her talk, then Escape closes her menu and Enter the soul bond.
        // Then down and left to the home computer: Soul (once its two lines are read), the first slot, its soulbond.
        Play.Run(Play.NewGame + "hold W 30\nhold D 128\nhold W 140\nwait 30\nE\nwait 120\nEnter\nwait 60\nEscape\nwait 120\n" +
            "Enter\nwait 60\nhold S 140\nhold A 405\nwait 10\nE\nwait 400\nDown Down\nwait 5\nEnter\nwait 200\n" +
            "Enter\nwait 60\nEnter\nwait 60\nEnter\nwait 60\nEnter\nwait 60\nEnter\nwait 60\nLeft\nwait 5\nEnter\nwait 60\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        SoulbondAsset soulbond = Assert.Single(save.FetchSoulbonds());
        Assert.Equal(NpcId.Monica, soulbond.UnlockedBy);
        Assert.Equal(soulbond.Guid, save.GetSoulbondAt(0));
    }

    [Fact]
    public void TheBathIntroductionTakesTypedLettersUntilEnter()
    {
        // The bathroom's door stands up and right of the spawn; its introduction prints its question and the name typed:
        // each letter sounds (the first twice), Back only erases the last one, Enter names the village, moves the day on, marks
        // itself as played and empties the bath.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold D 80\nhold W 34\nwait 200\nH U Z\nwait 10\nBack\nwait 10\nEnter\nwait 30\n");

        Assert.Contains("[log] World 'Bathroom' created: 71 systems, 5 entities, state machines: BathtubIntroStateMachine.", printed);
        Assert.Contains("[screen] Write the name of your village\n[screen] Roadside\n", printed);
        Assert.Contains("[screen] Write the name of your village\n[screen] Hu\n", printed);
        Assert.Equal(4, printed.Split("FMOD: event started event:/UI/Menu/Typing").Length - 1);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Equal("Hu", save.GameplayBlackboard.VillageName);
        Assert.True(save.GameplayBlackboard.PlayedBathIntroduction);
        Assert.Equal(43, save.Time.Day);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.DoesNotContain(world.GetEntitiesWith(typeof(Bang.StateMachines.IStateMachineComponent)),
            e => e.TryGetComponent(out Bang.StateMachines.IStateMachineComponent? c) && c.Machine is Road.StateMachines.BathtubIntroStateMachine);
        Assert.Contains(world.GetEntitiesWith(typeof(Murder.Components.SpriteComponent)), e => e.GetSprite().CurrentAnimation == "empty");
    }

    [Fact]
    public void TheBathIntroductionsKeyboardCursorWrapsWithThePadsDPad()
    {
        // Left on the pad's D-pad from the first key goes past the end of the row, back to its first key.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold D 80\nhold W 34\nwait 200\nPadDPadLeft\nwait 10\nEnter\nwait 30\n");

        Assert.DoesNotContain("[exception]", printed);
        Assert.Equal("Roadside", SaveServices.GetOrCreateSave().GameplayBlackboard.VillageName);
    }

    [Fact]
    public void LancelotsTrainingCutsceneTransformsHimOnceThePlayerWalksUpToFangAndTheHookshotPullsToItsPost()
    {
        // The training's door stands up and left of the spawn. Interacting with its dummy plays Lancelot's fight; the
        // transformation (its disk sound) waits until the player walks right to Fang.
        const string ToDummy = "hold W 40\nhold A 80\nhold W 60\nwait 200\nE\nwait 500\n";
        string standing = Play.Run(Play.NewGame + ToDummy + "wait 250\n");
        Assert.DoesNotContain("FMOD: event started event:/Digital/Disk4", standing);

        // The hookshot lies by the training's entrance (picked up on arrival); equipped with the wheel, it is aimed down
        // while UseItem is held and fired at the hook post below, which pulls the player to it.
        string printed = Play.Run(Play.NewGame + ToDummy + "hold D 50\nwait 200\n" +
            "down G\nwait 10\nhold W 30\nup G\nwait 30\ndown F\nhold S 3\nup F\nwait 120\n");

        Assert.Contains("FMOD: event started event:/Digital/Disk4", printed);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.DoesNotContain(world.GetEntitiesWith(typeof(Bang.StateMachines.IStateMachineComponent)),
            e => e.TryGetComponent(out Bang.StateMachines.IStateMachineComponent? c) && c.Machine is Road.StateMachines.DigitalTrainingLancelotCutscene);
        Entity transformed = world.GetEntitiesWith(typeof(Murder.Components.SpriteComponent)).Single(e => e.GetSprite().HasAnimation("death"));
        Assert.Equal(new System.Numerics.Vector2(140, 0), transformed.GetGlobalPosition());
        Assert.Equal(LibraryServices.GetRoadLibrary().Quests.Hookshot, SaveServices.GetOrCreateSave().Pocket);
        // From (55, 18) to 8 short of the post's collider (at 100, radius 6).
        Assert.True(world.GetUniqueEntityPlayer().GetGlobalPosition().Y > 80, $"player at {world.GetUniqueEntityPlayer().GetGlobalPosition()}");
    }

    [Fact]
    public void GuntersBeachCutsceneSaysItsTwoLinesAndGivesItsBuff()
    {
        // The beach's door stands up and right of the spawn, past the bathroom's. Gunter walks to the fire and says his
        // line (Enter, then Enter again once it is typed out), falls asleep saying the second, and the cutscene gives
        // its buff.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold D 187\nhold W 60\nwait 400\nEnter\nwait 200\nEnter\nwait 200\nEnter\nwait 300\n");

        Assert.Contains("[screen] Do you ever wonder what's past the horizon?", printed);
        Assert.Contains("[screen] Zzz... the stars are warm tonight...", printed);
        Assert.True(SaveServices.GetOrCreateSave().UniqueModifiers.ContainsKey(new Guid("73fad93d-a08e-4217-9fb4-9f68df93dd36")));
    }

    [Fact]
    public void TheCameraTravelsToTheClashWhichFlashesUntilTheCameraIsBack()
    {
        // The clash's door stands far up and left of the spawn. The camera travels to the clash, which starts (a flash)
        // once it is there and quits (a flash again) once the camera is back on the player; then its overlay goes.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold A 133\nhold W 273\nwait 400\n");

        string[] log = printed.Split('\n').Where(l => l.Contains("cameraTargetTravel") || l == "[log] Flash").ToArray();
        Assert.Equal(["[log] FMOD: event started event:/SFX/Player/cameraTargetTravel", "[log] Flash",
            "[log] FMOD: event started event:/SFX/Player/cameraTargetTravel", "[log] Flash"], log);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.DoesNotContain(world.GetEntitiesWith(typeof(Bang.StateMachines.IStateMachineComponent)), e => e.TryGetComponent(
            out Bang.StateMachines.IStateMachineComponent? c) && c.Machine is Road.StateMachines.CinematicCameraMovementStateMachine
            or Road.StateMachines.HunterFionaClashFullCutscene);
        Assert.Empty(world.GetEntitiesWith(typeof(Murder.Components.CustomDrawComponent)));
        Assert.Null(world.GetUniqueEntityCameraFollow().GetCameraFollow().TargetPosition);
    }

    [Fact]
    public void FoundingTheVillageRenamesTheSaveAfterItAndGoesBackToTheApartment()
    {
        // The founding's door stands far up the apartment. "Not yet" asks again; "Yes" founds the village: the save is
        // renamed after the village's name and the game goes back to the apartment.
        string printed = Play.Run(Play.NewGame + "/blackboard VillageName Hu\nhold W 40\nhold D 27\nhold W 280\nwait 200\n" +
            "Right\nwait 10\nEnter\nwait 300\nEnter\nwait 400\n");

        Assert.Contains("[screen] Found the village now?", printed);
        Assert.Contains("[screen] The village is founded.", printed);
        Assert.Equal("Hu", SaveServices.GetOrCreateSave().SaveName);
        Assert.Equal(new Guid("be147e29-8557-4e52-a1cb-718ef8ce2c77"), ((Murder.Core.MonoWorld)Game.Instance.ActiveScene!.World!).WorldAssetGuid);
    }

    [Fact]
    public void TheDigitalWorldEntrancePlaysItsLastPartWithItsPaletteToItsEndBackInTheApartment()
    {
        // Beside the founding's door: the sword's first lines, the gate terminal, three waves of skulls (/kill); then the
        // last part lays its digital palette (read from its image), the terminal (Interact) starts the sword's crisis.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold D 107\nhold W 280\nwait 300\nEnter\nwait 100\nEnter\nwait 100\n" +
            "hold W 25\nwait 10\nE\nwait 200\n" + string.Concat(Enumerable.Repeat("Enter\nwait 100\n", 4)) +
            string.Concat(Enumerable.Repeat("wait 200\n/kill\nwait 100\n", 3)) + "hold W 12\nwait 10\nE\nwait 400\n" +
            string.Concat(Enumerable.Repeat("Enter\nwait 100\n", 5)) + "wait 300\n" + string.Concat(Enumerable.Repeat("Enter\nwait 100\n", 4)) + "wait 300\n");

        Assert.Contains("[screen] I can't hold it together.", printed);
        Assert.Contains("[screen] I'm back. Let's get out of here.", printed);
        Assert.DoesNotContain("[exception]", printed);
        Assert.Equal(new Guid("be147e29-8557-4e52-a1cb-718ef8ce2c77"), ((Murder.Core.MonoWorld)Game.Instance.ActiveScene!.World!).WorldAssetGuid);
    }

    [Fact]
    public void MonicasDigitalSoulBondGrowsHerPlantThenFangAppearsAndSheIsGone()
    {
        // The soul bond's door stands far up and right of the spawn. Monica asks for water (Interact with her), the
        // water by her tile starts the rest (Interact there); each line takes Enter twice (typed out, then next).
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold D 267\nhold W 275\nwait 200\nhold D 30\nhold W 5\nwait 20\nE\nwait 120\n" +
            "Enter\nwait 60\nEnter\nwait 60\nhold A 20\nhold W 14\nwait 20\nE\nwait 400\n" +
            string.Concat(Enumerable.Repeat("Enter\nwait 60\nEnter\nwait 400\n", 4)));

        // Fang speaks only once the sword's NPC profile replaced him with its prefab; Monica and her props are gone.
        Assert.Contains("[screen] Keep her bond close. The training is over.", printed);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.True(NpcServices.FindEntityWithNpcId(world, NpcId.Monica)!.IsDeactivated);
        Assert.Empty(world.GetEntitiesWith(typeof(Road.Components.MonicaPropComponent)));
    }
}
