/*
 * Maps each component name to an integer id by adding a fixed offset to
 * Bang.MurderComponentsLookup.MurderNextLookupId, so this set of ids starts at that base value and
 * counts upward from it. Every entry is a static, expression-bodied property, so nothing is stored
 * here: each read fetches the base again and adds the entry's literal offset. Offsets 0 through
 * 387 are each used once, with no gaps, one per property, and Purchasable sits apart at offset
 * 468. The class holds no state and needs no setup or call order; the base property only has to be
 * readable whenever an id is read.
 */
using Murder.Core;
using Bang.Components;
using System.Diagnostics.CodeAnalysis;

namespace Bang.Entities
{
    /// <summary>
    /// A static class with no fields, so it cannot be instantiated and keeps nothing between reads;
    /// callers read ids as NeverwayComponentTypes.Name. Each id depends on another class's
    /// property, so none of them is a compile-time constant. They cannot be used as switch case
    /// labels, attribute arguments or default parameter values, and code that needs one there has
    /// to compare with if statements or copy the value into a variable first.
    /// </summary>
    public static class NeverwayComponentTypes
    {
        /// <summary>
        /// Offset 0 makes Action equal to the base itself. If MurderNextLookupId returned 200,
        /// Action would read 200, ActiveRoutineTracker 201 and ActiveRoutineTrackerRoutineId 202,
        /// so the first entry here lands on the base value, not one past it.
        /// </summary>
        public static int Action => Bang.MurderComponentsLookup.MurderNextLookupId + 0;
        public static int ActiveRoutineTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 1;
        /// <summary>
        /// Each entry is a getter with no setter, so assigning to it does not compile. The only way
        /// to change an id is to edit its literal, and every reader gets the new number on its next
        /// access.
        /// </summary>
        public static int ActiveRoutineTrackerRoutineId => Bang.MurderComponentsLookup.MurderNextLookupId + 2;
        public static int AdaptivePaletteArea => Bang.MurderComponentsLookup.MurderNextLookupId + 3;
        public static int AdaptivePaletteMask => Bang.MurderComponentsLookup.MurderNextLookupId + 4;
        /// <summary>
        /// The id comes from the literal, not from where the line sits. AdvancedComboTutorial comes
        /// before AdvanceTimeUiShowing, which matches case-insensitive name order at this point,
        /// yet moving either line would leave both numbers unchanged.
        /// </summary>
        public static int AdvancedComboTutorial => Bang.MurderComponentsLookup.MurderNextLookupId + 5;
        public static int AdvanceTimeUiShowing => Bang.MurderComponentsLookup.MurderNextLookupId + 6;
        /// <summary>
        /// Every access reads the base again and adds the offset. With a base of 500,
        /// AffectBuildings gives 507 and AffectedBuildingsOnGrown gives 508. If the base changed
        /// between the two reads, both ids would shift by the same amount and still differ by one.
        /// </summary>
        public static int AffectBuildings => Bang.MurderComponentsLookup.MurderNextLookupId + 7;
        public static int AffectedBuildingsOnGrown => Bang.MurderComponentsLookup.MurderNextLookupId + 8;
        public static int AfterMisplace => Bang.MurderComponentsLookup.MurderNextLookupId + 9;
        /// <summary>
        /// In the run with no gaps, an entry's offset equals the number of properties above it.
        /// AgentFootprints at 10 has ten before it, Action through AfterMisplace. This gives a
        /// quick check when adding entries, because within the run a mismatch means an offset was
        /// skipped or reused.
        /// </summary>
        public static int AgentFootprints => Bang.MurderComponentsLookup.MurderNextLookupId + 10;
        public static int AiFollower => Bang.MurderComponentsLookup.MurderNextLookupId + 11;
        public static int AiMaster => Bang.MurderComponentsLookup.MurderNextLookupId + 12;
        public static int AiRetreat => Bang.MurderComponentsLookup.MurderNextLookupId + 13;
        public static int AllEnemiesDeathTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 14;
        public static int AllEnemiesRespawnerTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 15;
        /// <summary>
        /// The compiler does not check that offsets are distinct. If two properties used the same
        /// literal, they would return the same int, and nothing keyed on that int could tell them
        /// apart. Offset 16 is held by this entry alone.
        /// </summary>
        public static int AllowToProgressDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 16;
        public static int AmbienceSoundInScreen => Bang.MurderComponentsLookup.MurderNextLookupId + 17;
        public static int AnimateOnHighlight => Bang.MurderComponentsLookup.MurderNextLookupId + 18;
        public static int AnimatePlayerOnInteraction => Bang.MurderComponentsLookup.MurderNextLookupId + 19;
        public static int AnimationOverloadOnInteraction => Bang.MurderComponentsLookup.MurderNextLookupId + 20;
        /// <summary>
        /// The ids are plain int values, so the type system does not set them apart from any other
        /// int; only the base plus the offset marks them. AppearAndPlayInArea is base + 21, which
        /// is 1021 when the base is 1000.
        /// </summary>
        public static int AppearAndPlayInArea => Bang.MurderComponentsLookup.MurderNextLookupId + 21;
        public static int ArchedProjectile => Bang.MurderComponentsLookup.MurderNextLookupId + 22;
        public static int Arrow => Bang.MurderComponentsLookup.MurderNextLookupId + 23;
        public static int AttackedBy => Bang.MurderComponentsLookup.MurderNextLookupId + 24;
        public static int AttackSpeed => Bang.MurderComponentsLookup.MurderNextLookupId + 25;
        /// <summary>
        /// BarducManager takes offset 26. Call sites see only the property name, so changing this
        /// literal changes the value they receive from the next read on, and nothing at those sites
        /// flags the change.
        /// </summary>
        public static int BarducManager => Bang.MurderComponentsLookup.MurderNextLookupId + 26;
        public static int BattleArea => Bang.MurderComponentsLookup.MurderNextLookupId + 27;
        public static int BattleAreaEnemy => Bang.MurderComponentsLookup.MurderNextLookupId + 28;
        public static int BattleAreaRuntime => Bang.MurderComponentsLookup.MurderNextLookupId + 29;
        public static int BeachVandalizing => Bang.MurderComponentsLookup.MurderNextLookupId + 30;
        /// <summary>
        /// The gap between any two entries depends only on their literals, never on the base.
        /// BlockAllInteractOnButtonPress minus Action is always 31: with a base of 0 the two read
        /// 31 and 0, and with a base of 4000 they read 4031 and 4000.
        /// </summary>
        public static int BlockAllInteractOnButtonPress => Bang.MurderComponentsLookup.MurderNextLookupId + 31;
        public static int BlockCorpse => Bang.MurderComponentsLookup.MurderNextLookupId + 32;
        public static int BlockDialogueAdvanceOrCancel => Bang.MurderComponentsLookup.MurderNextLookupId + 33;
        public static int BlockInteractionWithDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 34;
        public static int BlockPlayerDeath => Bang.MurderComponentsLookup.MurderNextLookupId + 35;
        public static int BlockRain => Bang.MurderComponentsLookup.MurderNextLookupId + 36;
        public static int Blood => Bang.MurderComponentsLookup.MurderNextLookupId + 37;
        /// <summary>
        /// BlueprintAreaProperties at 38 comes before Blueprint at 39, although Blueprint is a
        /// prefix of it, so the list is not in strict alphabetical order. Find an entry by its name
        /// and read its literal rather than counting positions from a neighbor.
        /// </summary>
        public static int BlueprintAreaProperties => Bang.MurderComponentsLookup.MurderNextLookupId + 38;
        public static int Blueprint => Bang.MurderComponentsLookup.MurderNextLookupId + 39;
        public static int Boss => Bang.MurderComponentsLookup.MurderNextLookupId + 40;
        public static int BreakActivityId => Bang.MurderComponentsLookup.MurderNextLookupId + 41;
        public static int BroadcastImminentExplosion => Bang.MurderComponentsLookup.MurderNextLookupId + 42;
        /// <summary>
        /// BroadcastImminentExplosion and BroadCastMessages spell Broadcast with different casing.
        /// C# names are case-sensitive, so a caller has to match each casing exactly to reach
        /// offset 42 or 43.
        /// </summary>
        public static int BroadCastMessages => Bang.MurderComponentsLookup.MurderNextLookupId + 43;
        public static int Broken => Bang.MurderComponentsLookup.MurderNextLookupId + 44;
        public static int BuildingId => Bang.MurderComponentsLookup.MurderNextLookupId + 45;
        public static int BuildingStatus => Bang.MurderComponentsLookup.MurderNextLookupId + 46;
        public static int Busy => Bang.MurderComponentsLookup.MurderNextLookupId + 47;
        public static int CableRenderer => Bang.MurderComponentsLookup.MurderNextLookupId + 48;
        public static int CachedWorldInstance => Bang.MurderComponentsLookup.MurderNextLookupId + 49;
        /// <summary>
        /// CanBeAlerted through CanBeStunned hold offsets 50 to 55 because they are adjacent in the
        /// run. A new name for this group could not take 56, since Cart already returns base + 56.
        /// </summary>
        public static int CanBeAlerted => Bang.MurderComponentsLookup.MurderNextLookupId + 50;
        public static int CanBeCut => Bang.MurderComponentsLookup.MurderNextLookupId + 51;
        public static int CanBeDeactivated => Bang.MurderComponentsLookup.MurderNextLookupId + 52;
        public static int CanBeHarvested => Bang.MurderComponentsLookup.MurderNextLookupId + 53;
        public static int CanBeKicked => Bang.MurderComponentsLookup.MurderNextLookupId + 54;
        public static int CanBeStunned => Bang.MurderComponentsLookup.MurderNextLookupId + 55;
        public static int Cart => Bang.MurderComponentsLookup.MurderNextLookupId + 56;
        public static int CheckedOnDay => Bang.MurderComponentsLookup.MurderNextLookupId + 57;
        public static int Chest => Bang.MurderComponentsLookup.MurderNextLookupId + 58;
        public static int CinematicBorder => Bang.MurderComponentsLookup.MurderNextLookupId + 59;
        public static int CinematicTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 60;
        public static int ClampHealthOnOne => Bang.MurderComponentsLookup.MurderNextLookupId + 61;
        public static int ComboDisplayReceiver => Bang.MurderComponentsLookup.MurderNextLookupId + 62;
        public static int Corpse => Bang.MurderComponentsLookup.MurderNextLookupId + 63;
        public static int CorpseSpawnerForPossessor => Bang.MurderComponentsLookup.MurderNextLookupId + 64;
        public static int CosmeticSprite => Bang.MurderComponentsLookup.MurderNextLookupId + 65;
        public static int CraftingItems => Bang.MurderComponentsLookup.MurderNextLookupId + 66;
        public static int CreatedFromBuff => Bang.MurderComponentsLookup.MurderNextLookupId + 67;
        public static int Crop => Bang.MurderComponentsLookup.MurderNextLookupId + 68;
        public static int CurrentlyPressingTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 69;
        public static int CustomFootstepsArea => Bang.MurderComponentsLookup.MurderNextLookupId + 70;
        public static int CustomInteractionOnFastTransition => Bang.MurderComponentsLookup.MurderNextLookupId + 71;
        public static int CustomInteractOnButtonPress => Bang.MurderComponentsLookup.MurderNextLookupId + 72;
        /// <summary>
        /// DamageDealer through DamageReceiver span offsets 73 to 78, six consecutive ids. With a
        /// base of 300 they read 373 to 378, and their order among themselves is the same for any
        /// base whose sums do not wrap.
        /// </summary>
        public static int DamageDealer => Bang.MurderComponentsLookup.MurderNextLookupId + 73;
        public static int DamageHit => Bang.MurderComponentsLookup.MurderNextLookupId + 74;
        public static int DamageOnInteractionComplete => Bang.MurderComponentsLookup.MurderNextLookupId + 75;
        public static int DamageOverTime => Bang.MurderComponentsLookup.MurderNextLookupId + 76;
        public static int DamageOverTimeRuntime => Bang.MurderComponentsLookup.MurderNextLookupId + 77;
        public static int DamageReceiver => Bang.MurderComponentsLookup.MurderNextLookupId + 78;
        public static int Dashing => Bang.MurderComponentsLookup.MurderNextLookupId + 79;
        public static int DelayedDamageCheck => Bang.MurderComponentsLookup.MurderNextLookupId + 80;
        public static int DestroyAfterTalkTo => Bang.MurderComponentsLookup.MurderNextLookupId + 81;
        public static int DestroyOnAttack => Bang.MurderComponentsLookup.MurderNextLookupId + 82;
        public static int DestroyOnIlluminate => Bang.MurderComponentsLookup.MurderNextLookupId + 83;
        public static int Dirty => Bang.MurderComponentsLookup.MurderNextLookupId + 84;
        /// <summary>
        /// DisableCanBeKicked at 85 and CanBeKicked at 54 share part of a name but nothing in their
        /// numbers. They are 31 apart for any base, and reading one tells nothing about the other.
        /// </summary>
        public static int DisableCanBeKicked => Bang.MurderComponentsLookup.MurderNextLookupId + 85;
        public static int DisableDropShadow => Bang.MurderComponentsLookup.MurderNextLookupId + 86;
        public static int DisableInteractOnButtonPress => Bang.MurderComponentsLookup.MurderNextLookupId + 87;
        public static int DisableShield => Bang.MurderComponentsLookup.MurderNextLookupId + 88;
        public static int Disassemblable => Bang.MurderComponentsLookup.MurderNextLookupId + 89;
        /// <summary>
        /// DisassembleBlueprint is base + 90, one above Disassemblable at base + 89. Neighbors in
        /// the run always differ by exactly one, so sorting these ids numerically gives back the
        /// listing order, as long as no sum wraps.
        /// </summary>
        public static int DisassembleBlueprint => Bang.MurderComponentsLookup.MurderNextLookupId + 90;
        public static int DissolveScreen => Bang.MurderComponentsLookup.MurderNextLookupId + 91;
        public static int DistanceToDisplayHarvestBar => Bang.MurderComponentsLookup.MurderNextLookupId + 92;
        public static int DistortedArea => Bang.MurderComponentsLookup.MurderNextLookupId + 93;
        public static int DoNotAllowToSkipDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 94;
        public static int DoNotFade => Bang.MurderComponentsLookup.MurderNextLookupId + 95;
        public static int DoNotRespawn => Bang.MurderComponentsLookup.MurderNextLookupId + 96;
        public static int DoNotShowPauseUi => Bang.MurderComponentsLookup.MurderNextLookupId + 97;
        public static int DontDestroyOnDeath => Bang.MurderComponentsLookup.MurderNextLookupId + 98;
        public static int DoorWithCustomCloseAnimation => Bang.MurderComponentsLookup.MurderNextLookupId + 99;
        /// <summary>
        /// DoorWithKey reaches offset 100 and is the hundred-and-first property, because counting
        /// starts from Action at 0. For that reason, an entry's position and its offset always
        /// differ by one.
        /// </summary>
        public static int DoorWithKey => Bang.MurderComponentsLookup.MurderNextLookupId + 100;
        public static int DramaticLamp => Bang.MurderComponentsLookup.MurderNextLookupId + 101;
        public static int DropOnDeath => Bang.MurderComponentsLookup.MurderNextLookupId + 102;
        public static int DropShadow => Bang.MurderComponentsLookup.MurderNextLookupId + 103;
        public static int Emoji => Bang.MurderComponentsLookup.MurderNextLookupId + 104;
        public static int EnableChildOnEvent => Bang.MurderComponentsLookup.MurderNextLookupId + 105;
        public static int EnableChildOnTime => Bang.MurderComponentsLookup.MurderNextLookupId + 106;
        public static int EnableChildOnTimeStatus => Bang.MurderComponentsLookup.MurderNextLookupId + 107;
        public static int EnemyDeathInfo => Bang.MurderComponentsLookup.MurderNextLookupId + 108;
        public static int EnemyId => Bang.MurderComponentsLookup.MurderNextLookupId + 109;
        public static int EntranceId => Bang.MurderComponentsLookup.MurderNextLookupId + 110;
        public static int ExperienceInfo => Bang.MurderComponentsLookup.MurderNextLookupId + 111;
        public static int FaceSpeakerWhileTalking => Bang.MurderComponentsLookup.MurderNextLookupId + 112;
        public static int Faction => Bang.MurderComponentsLookup.MurderNextLookupId + 113;
        public static int FadeScreenAsGlitch => Bang.MurderComponentsLookup.MurderNextLookupId + 114;
        public static int FangUiBalloon => Bang.MurderComponentsLookup.MurderNextLookupId + 115;
        public static int FarmArea => Bang.MurderComponentsLookup.MurderNextLookupId + 116;
        public static int FastTransitionArea => Bang.MurderComponentsLookup.MurderNextLookupId + 117;
        public static int FastTransitionRecall => Bang.MurderComponentsLookup.MurderNextLookupId + 118;
        public static int FeedbackOnHit => Bang.MurderComponentsLookup.MurderNextLookupId + 119;
        /// <summary>
        /// FinishedWaitingForQuest at 120 and WaitingForQuest at 375 are unrelated offsets. Code
        /// that moves an entity from one to the other deals with two distinct ints 255 apart,
        /// whatever the base is.
        /// </summary>
        public static int FinishedWaitingForQuest => Bang.MurderComponentsLookup.MurderNextLookupId + 120;
        public static int FionaBed => Bang.MurderComponentsLookup.MurderNextLookupId + 121;
        public static int FireArea => Bang.MurderComponentsLookup.MurderNextLookupId + 122;
        public static int FishingPool => Bang.MurderComponentsLookup.MurderNextLookupId + 123;
        public static int Flicker => Bang.MurderComponentsLookup.MurderNextLookupId + 124;
        public static int FlickeringFlame => Bang.MurderComponentsLookup.MurderNextLookupId + 125;
        public static int FlickerTimer => Bang.MurderComponentsLookup.MurderNextLookupId + 126;
        public static int FloatingBalloon => Bang.MurderComponentsLookup.MurderNextLookupId + 127;
        public static int FocusCameraOnArea => Bang.MurderComponentsLookup.MurderNextLookupId + 128;
        public static int Footprints => Bang.MurderComponentsLookup.MurderNextLookupId + 129;
        public static int FootstepOverride => Bang.MurderComponentsLookup.MurderNextLookupId + 130;
        public static int ForceAlwaysCombat => Bang.MurderComponentsLookup.MurderNextLookupId + 131;
        public static int ForceClothes => Bang.MurderComponentsLookup.MurderNextLookupId + 132;
        /// <summary>
        /// ForceCorpseOnKill returns base + 133. Each access costs one read of a property on
        /// another class plus an addition. In a hot loop, copying the value into a local first
        /// gives the same number, provided the base does not change during the loop.
        /// </summary>
        public static int ForceCorpseOnKill => Bang.MurderComponentsLookup.MurderNextLookupId + 133;
        public static int ForceDialogueUiPosition => Bang.MurderComponentsLookup.MurderNextLookupId + 134;
        public static int ForceFootstepsEffects => Bang.MurderComponentsLookup.MurderNextLookupId + 135;
        public static int ForcePauseMenu => Bang.MurderComponentsLookup.MurderNextLookupId + 136;
        public static int ForceTweenOff => Bang.MurderComponentsLookup.MurderNextLookupId + 137;
        public static int ForceUiOnFreeze => Bang.MurderComponentsLookup.MurderNextLookupId + 138;
        public static int FreezeAgent => Bang.MurderComponentsLookup.MurderNextLookupId + 139;
        public static int FrontalShield => Bang.MurderComponentsLookup.MurderNextLookupId + 140;
        public static int FullCutsceneShown => Bang.MurderComponentsLookup.MurderNextLookupId + 141;
        public static int GameScenario => Bang.MurderComponentsLookup.MurderNextLookupId + 142;
        public static int GameScenarioTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 143;
        public static int Gate => Bang.MurderComponentsLookup.MurderNextLookupId + 144;
        public static int GenericNpcId => Bang.MurderComponentsLookup.MurderNextLookupId + 145;
        public static int GlitchScreen => Bang.MurderComponentsLookup.MurderNextLookupId + 146;
        public static int GlitchShape => Bang.MurderComponentsLookup.MurderNextLookupId + 147;
        public static int Harvested => Bang.MurderComponentsLookup.MurderNextLookupId + 148;
        public static int HarvestState => Bang.MurderComponentsLookup.MurderNextLookupId + 149;
        public static int HasCorpse => Bang.MurderComponentsLookup.MurderNextLookupId + 150;
        public static int HasIcon => Bang.MurderComponentsLookup.MurderNextLookupId + 151;
        /// <summary>
        /// Health is base + 152, which is 1152 with a base of 1000. A value read from this property
        /// earlier equals a fresh read only while the base has not moved, because only the offset
        /// is fixed.
        /// </summary>
        public static int Health => Bang.MurderComponentsLookup.MurderNextLookupId + 152;
        public static int HealthHud => Bang.MurderComponentsLookup.MurderNextLookupId + 153;
        public static int HideBalloonOnNoDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 154;
        public static int HideHealthByDefault => Bang.MurderComponentsLookup.MurderNextLookupId + 155;
        public static int HideHud => Bang.MurderComponentsLookup.MurderNextLookupId + 156;
        public static int HighwayManager => Bang.MurderComponentsLookup.MurderNextLookupId + 157;
        public static int HoldingItem => Bang.MurderComponentsLookup.MurderNextLookupId + 158;
        public static int HookShotAttachment => Bang.MurderComponentsLookup.MurderNextLookupId + 159;
        /// <summary>
        /// IgnoreBarRendering, IgnoreNpcUi and IgnoreRecipeOnComplete use 160 to 162. Each literal
        /// is written out, so removing one of them would leave a hole at its offset instead of
        /// renumbering the entries after it.
        /// </summary>
        public static int IgnoreBarRendering => Bang.MurderComponentsLookup.MurderNextLookupId + 160;
        public static int IgnoreNpcUi => Bang.MurderComponentsLookup.MurderNextLookupId + 161;
        public static int IgnoreRecipeOnComplete => Bang.MurderComponentsLookup.MurderNextLookupId + 162;
        public static int Illuminate => Bang.MurderComponentsLookup.MurderNextLookupId + 163;
        /// <summary>
        /// Illuminate at 163 and Illuminated at 164 differ by one letter and one id. A typo between
        /// the two names still compiles and silently yields the neighboring number.
        /// </summary>
        public static int Illuminated => Bang.MurderComponentsLookup.MurderNextLookupId + 164;
        public static int ImminentExplosion => Bang.MurderComponentsLookup.MurderNextLookupId + 165;
        public static int InDanger => Bang.MurderComponentsLookup.MurderNextLookupId + 166;
        public static int InsideJumpArea => Bang.MurderComponentsLookup.MurderNextLookupId + 167;
        public static int InteractedAt => Bang.MurderComponentsLookup.MurderNextLookupId + 168;
        public static int InteractionConsumed => Bang.MurderComponentsLookup.MurderNextLookupId + 169;
        public static int InteractionTriggered => Bang.MurderComponentsLookup.MurderNextLookupId + 170;
        /// <summary>
        /// The InteractOn entries run from InteractOnAttempted at 171 to InteractOnShovel at 181,
        /// eleven consecutive ids. With a base of 2000 they cover 2171 to 2181.
        /// </summary>
        public static int InteractOnAttempted => Bang.MurderComponentsLookup.MurderNextLookupId + 171;
        public static int InteractOnButtonPress => Bang.MurderComponentsLookup.MurderNextLookupId + 172;
        public static int InteractOnButtonPressingKind => Bang.MurderComponentsLookup.MurderNextLookupId + 173;
        public static int InteractOnCollisionWithWeight => Bang.MurderComponentsLookup.MurderNextLookupId + 174;
        public static int InteractOnDamage => Bang.MurderComponentsLookup.MurderNextLookupId + 175;
        public static int InteractOnDayTime => Bang.MurderComponentsLookup.MurderNextLookupId + 176;
        public static int InteractOnDeath => Bang.MurderComponentsLookup.MurderNextLookupId + 177;
        public static int InteractOnDoorOpened => Bang.MurderComponentsLookup.MurderNextLookupId + 178;
        public static int InteractOnIlluminate => Bang.MurderComponentsLookup.MurderNextLookupId + 179;
        public static int InteractOnMonsterCount => Bang.MurderComponentsLookup.MurderNextLookupId + 180;
        public static int InteractOnShovel => Bang.MurderComponentsLookup.MurderNextLookupId + 181;
        public static int Interior => Bang.MurderComponentsLookup.MurderNextLookupId + 182;
        public static int InventoryItem => Bang.MurderComponentsLookup.MurderNextLookupId + 183;
        /// <summary>
        /// The Is entries from IsBeingHeld at 184 to IsSitting at 203 are twenty consecutive ids,
        /// the longest block in the run that shares a prefix.
        /// </summary>
        public static int IsBeingHeld => Bang.MurderComponentsLookup.MurderNextLookupId + 184;
        public static int IsBeingSitByPlayer => Bang.MurderComponentsLookup.MurderNextLookupId + 185;
        public static int IsBuildingBlocked => Bang.MurderComponentsLookup.MurderNextLookupId + 186;
        public static int IsConfused => Bang.MurderComponentsLookup.MurderNextLookupId + 187;
        public static int IsDoor => Bang.MurderComponentsLookup.MurderNextLookupId + 188;
        public static int IsEnemy => Bang.MurderComponentsLookup.MurderNextLookupId + 189;
        public static int IsGettingPoisoned => Bang.MurderComponentsLookup.MurderNextLookupId + 190;
        public static int IsGettingSleepy => Bang.MurderComponentsLookup.MurderNextLookupId + 191;
        public static int IsInInteractionRange => Bang.MurderComponentsLookup.MurderNextLookupId + 192;
        public static int IsLeaning => Bang.MurderComponentsLookup.MurderNextLookupId + 193;
        public static int IsMessy => Bang.MurderComponentsLookup.MurderNextLookupId + 194;
        public static int IsNpcCrop => Bang.MurderComponentsLookup.MurderNextLookupId + 195;
        public static int IsNpcWaiting => Bang.MurderComponentsLookup.MurderNextLookupId + 196;
        public static int IsOrbingAround => Bang.MurderComponentsLookup.MurderNextLookupId + 197;
        public static int IsPlantTile => Bang.MurderComponentsLookup.MurderNextLookupId + 198;
        public static int IsPlayingAmbience => Bang.MurderComponentsLookup.MurderNextLookupId + 199;
        public static int IsPressed => Bang.MurderComponentsLookup.MurderNextLookupId + 200;
        public static int IsPreviewTile => Bang.MurderComponentsLookup.MurderNextLookupId + 201;
        public static int IsSaving => Bang.MurderComponentsLookup.MurderNextLookupId + 202;
        public static int IsSitting => Bang.MurderComponentsLookup.MurderNextLookupId + 203;
        /// <summary>
        /// Item, ItemEquipped, ItemForSell, ItemForSellShopSlot and ItemMagnet take 204 to 208.
        /// With a base of 10000, Item reads 10204. Every entry uses the same arithmetic, so only
        /// the offset needs checking when an id looks wrong.
        /// </summary>
        public static int Item => Bang.MurderComponentsLookup.MurderNextLookupId + 204;
        public static int ItemEquipped => Bang.MurderComponentsLookup.MurderNextLookupId + 205;
        public static int ItemForSell => Bang.MurderComponentsLookup.MurderNextLookupId + 206;
        public static int ItemForSellShopSlot => Bang.MurderComponentsLookup.MurderNextLookupId + 207;
        public static int ItemMagnet => Bang.MurderComponentsLookup.MurderNextLookupId + 208;
        public static int JumpArea => Bang.MurderComponentsLookup.MurderNextLookupId + 209;
        public static int JumpscareFlash => Bang.MurderComponentsLookup.MurderNextLookupId + 210;
        public static int KeepFacing => Bang.MurderComponentsLookup.MurderNextLookupId + 211;
        public static int KeepUntil => Bang.MurderComponentsLookup.MurderNextLookupId + 212;
        public static int Key => Bang.MurderComponentsLookup.MurderNextLookupId + 213;
        public static int KillOnDeath => Bang.MurderComponentsLookup.MurderNextLookupId + 214;
        public static int LastUsedAtTimeSlot => Bang.MurderComponentsLookup.MurderNextLookupId + 215;
        public static int Lean => Bang.MurderComponentsLookup.MurderNextLookupId + 216;
        public static int LineReaction => Bang.MurderComponentsLookup.MurderNextLookupId + 217;
        public static int ListenMessageEventsOnVerticalPosition => Bang.MurderComponentsLookup.MurderNextLookupId + 218;
        public static int LoadWithAnimation => Bang.MurderComponentsLookup.MurderNextLookupId + 219;
        /// <summary>
        /// LocationId is base + 220. Reading it twice in one expression evaluates the base twice,
        /// and the two results agree unless the base changes between them.
        /// </summary>
        public static int LocationId => Bang.MurderComponentsLookup.MurderNextLookupId + 220;
        public static int LongGrass => Bang.MurderComponentsLookup.MurderNextLookupId + 221;
        public static int LookAtPlayer => Bang.MurderComponentsLookup.MurderNextLookupId + 222;
        public static int LunaNightmare => Bang.MurderComponentsLookup.MurderNextLookupId + 223;
        public static int MagnecticKnife => Bang.MurderComponentsLookup.MurderNextLookupId + 224;
        public static int MapRespawnerProperties => Bang.MurderComponentsLookup.MurderNextLookupId + 225;
        public static int MaximumNumberOfRespawnsForEnemy => Bang.MurderComponentsLookup.MurderNextLookupId + 226;
        public static int MessagePrompt => Bang.MurderComponentsLookup.MurderNextLookupId + 227;
        public static int Minimap => Bang.MurderComponentsLookup.MurderNextLookupId + 228;
        public static int Mirror => Bang.MurderComponentsLookup.MurderNextLookupId + 229;
        public static int MonicaProp => Bang.MurderComponentsLookup.MurderNextLookupId + 230;
        public static int MovingTrain => Bang.MurderComponentsLookup.MurderNextLookupId + 231;
        public static int NoRainAllowed => Bang.MurderComponentsLookup.MurderNextLookupId + 232;
        public static int NpcClothing => Bang.MurderComponentsLookup.MurderNextLookupId + 233;
        public static int NpcDoor => Bang.MurderComponentsLookup.MurderNextLookupId + 234;
        public static int NpcDoorForceClose => Bang.MurderComponentsLookup.MurderNextLookupId + 235;
        public static int NpcDoorOpenTimes => Bang.MurderComponentsLookup.MurderNextLookupId + 236;
        /// <summary>
        /// The Npc entries from NpcClothing at 233 to NpcUnstoppable at 244 are twelve consecutive
        /// ids. NpcId at 237 is the fifth of them, since 237 minus 233 is 4, its zero-based place
        /// in the group.
        /// </summary>
        public static int NpcId => Bang.MurderComponentsLookup.MurderNextLookupId + 237;
        public static int NpcJobTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 238;
        public static int NpcMoveTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 239;
        public static int NpcOptions => Bang.MurderComponentsLookup.MurderNextLookupId + 240;
        public static int NpcPetId => Bang.MurderComponentsLookup.MurderNextLookupId + 241;
        public static int NpcQuestTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 242;
        public static int NpcReactWhenMessedTag => Bang.MurderComponentsLookup.MurderNextLookupId + 243;
        public static int NpcUnstoppable => Bang.MurderComponentsLookup.MurderNextLookupId + 244;
        public static int OnInteractionUnlocked => Bang.MurderComponentsLookup.MurderNextLookupId + 245;
        public static int OnlyAllowPlanting => Bang.MurderComponentsLookup.MurderNextLookupId + 246;
        public static int OnReaction => Bang.MurderComponentsLookup.MurderNextLookupId + 247;
        public static int OpenOnStart => Bang.MurderComponentsLookup.MurderNextLookupId + 248;
        /// <summary>
        /// The Override entries run from 249 to 256, eight ids ending with OverrideStatusOnDamage,
        /// and Owner follows at 257. A new Override name therefore needs an offset that no property
        /// here already returns, rather than the next number after the group.
        /// </summary>
        public static int OverrideDistanceThresholdToShowUi => Bang.MurderComponentsLookup.MurderNextLookupId + 249;
        public static int OverrideDropShadow => Bang.MurderComponentsLookup.MurderNextLookupId + 250;
        public static int OverrideInteraction => Bang.MurderComponentsLookup.MurderNextLookupId + 251;
        public static int OverrideItemForSellShopSprite => Bang.MurderComponentsLookup.MurderNextLookupId + 252;
        public static int OverrideOnSpeakAnimation => Bang.MurderComponentsLookup.MurderNextLookupId + 253;
        public static int OverrideSpeaker => Bang.MurderComponentsLookup.MurderNextLookupId + 254;
        public static int OverrideSpeakerDefaultPortrait => Bang.MurderComponentsLookup.MurderNextLookupId + 255;
        public static int OverrideStatusOnDamage => Bang.MurderComponentsLookup.MurderNextLookupId + 256;
        public static int Owner => Bang.MurderComponentsLookup.MurderNextLookupId + 257;
        public static int PaintingHouse => Bang.MurderComponentsLookup.MurderNextLookupId + 258;
        public static int PaletteMask => Bang.MurderComponentsLookup.MurderNextLookupId + 259;
        public static int PartialWork => Bang.MurderComponentsLookup.MurderNextLookupId + 260;
        public static int PartyDecoration => Bang.MurderComponentsLookup.MurderNextLookupId + 261;
        public static int PauseDayTime => Bang.MurderComponentsLookup.MurderNextLookupId + 262;
        public static int PauseEnemyOnCutscene => Bang.MurderComponentsLookup.MurderNextLookupId + 263;
        public static int PauseMenuInfo => Bang.MurderComponentsLookup.MurderNextLookupId + 264;
        public static int PendingCart => Bang.MurderComponentsLookup.MurderNextLookupId + 265;
        public static int PendingItemEffect => Bang.MurderComponentsLookup.MurderNextLookupId + 266;
        public static int PersistentDamageArea => Bang.MurderComponentsLookup.MurderNextLookupId + 267;
        public static int PersistPositionOnLoad => Bang.MurderComponentsLookup.MurderNextLookupId + 268;
        /// <summary>
        /// PetId at 269 and NpcPetId at 241 are separate properties with different offsets; the
        /// shared part of their names gives them no shared id.
        /// </summary>
        public static int PetId => Bang.MurderComponentsLookup.MurderNextLookupId + 269;
        public static int PinballActor => Bang.MurderComponentsLookup.MurderNextLookupId + 270;
        public static int PinballFlipper => Bang.MurderComponentsLookup.MurderNextLookupId + 271;
        public static int PinballPlayer => Bang.MurderComponentsLookup.MurderNextLookupId + 272;
        public static int PinballRotation => Bang.MurderComponentsLookup.MurderNextLookupId + 273;
        public static int PlantTileCandidate => Bang.MurderComponentsLookup.MurderNextLookupId + 274;
        public static int PlayAmbienceOnRedAlertVisible => Bang.MurderComponentsLookup.MurderNextLookupId + 275;
        public static int PlayAnimationOnDamage => Bang.MurderComponentsLookup.MurderNextLookupId + 276;
        public static int PlayAnimationOnParentOnDeath => Bang.MurderComponentsLookup.MurderNextLookupId + 277;
        /// <summary>
        /// PlayerClone at 278 comes before Player at 279, another place where the longer name is
        /// listed first. With a base of 1000 they read 1278 and 1279.
        /// </summary>
        public static int PlayerClone => Bang.MurderComponentsLookup.MurderNextLookupId + 278;
        public static int Player => Bang.MurderComponentsLookup.MurderNextLookupId + 279;
        public static int PlayerInside => Bang.MurderComponentsLookup.MurderNextLookupId + 280;
        public static int PlayerModifierArea => Bang.MurderComponentsLookup.MurderNextLookupId + 281;
        public static int PlayerSlowdownArea => Bang.MurderComponentsLookup.MurderNextLookupId + 282;
        public static int PlayEventOnEmptyDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 283;
        public static int PlayEventOnStartDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 284;
        public static int PocketQuickSkill => Bang.MurderComponentsLookup.MurderNextLookupId + 285;
        public static int PocketSkill => Bang.MurderComponentsLookup.MurderNextLookupId + 286;
        public static int PoisonArea => Bang.MurderComponentsLookup.MurderNextLookupId + 287;
        public static int PopOutParticles => Bang.MurderComponentsLookup.MurderNextLookupId + 288;
        /// <summary>
        /// PotentialInteraction is base + 289. The value is recomputed on every read, so it always
        /// tracks the current base and never a value captured when the class was first touched.
        /// </summary>
        public static int PotentialInteraction => Bang.MurderComponentsLookup.MurderNextLookupId + 289;
        public static int PrePartyDecoration => Bang.MurderComponentsLookup.MurderNextLookupId + 290;
        public static int PreviousNpcPosition => Bang.MurderComponentsLookup.MurderNextLookupId + 291;
        public static int ProcessingItem => Bang.MurderComponentsLookup.MurderNextLookupId + 292;
        public static int ProcessingItemSounds => Bang.MurderComponentsLookup.MurderNextLookupId + 293;
        public static int Projectile => Bang.MurderComponentsLookup.MurderNextLookupId + 294;
        public static int PropagateNpcId => Bang.MurderComponentsLookup.MurderNextLookupId + 295;
        public static int QueuePauseMenuOnResume => Bang.MurderComponentsLookup.MurderNextLookupId + 296;
        public static int RandomRotation => Bang.MurderComponentsLookup.MurderNextLookupId + 297;
        public static int ReactedAt => Bang.MurderComponentsLookup.MurderNextLookupId + 298;
        public static int ReactWithDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 299;
        /// <summary>
        /// ReactWithEvent reaches offset 300, so exactly three hundred properties come before it in
        /// the run.
        /// </summary>
        public static int ReactWithEvent => Bang.MurderComponentsLookup.MurderNextLookupId + 300;
        public static int RemoveInteractionOnSituationEmpty => Bang.MurderComponentsLookup.MurderNextLookupId + 301;
        public static int RenderCollidersAtTiles => Bang.MurderComponentsLookup.MurderNextLookupId + 302;
        public static int RenderUi => Bang.MurderComponentsLookup.MurderNextLookupId + 303;
        public static int ResistDamage => Bang.MurderComponentsLookup.MurderNextLookupId + 304;
        public static int Resources => Bang.MurderComponentsLookup.MurderNextLookupId + 305;
        public static int RobotSpider => Bang.MurderComponentsLookup.MurderNextLookupId + 306;
        public static int RomanceChoice => Bang.MurderComponentsLookup.MurderNextLookupId + 307;
        public static int Rotatable => Bang.MurderComponentsLookup.MurderNextLookupId + 308;
        public static int RoutineManager => Bang.MurderComponentsLookup.MurderNextLookupId + 309;
        public static int RoutinePlayingId => Bang.MurderComponentsLookup.MurderNextLookupId + 310;
        public static int RuntimeDisableInteraction => Bang.MurderComponentsLookup.MurderNextLookupId + 311;
        public static int ScenarioKind => Bang.MurderComponentsLookup.MurderNextLookupId + 312;
        public static int ScrollingOnly => Bang.MurderComponentsLookup.MurderNextLookupId + 313;
        public static int ScrollingSprite => Bang.MurderComponentsLookup.MurderNextLookupId + 314;
        public static int ScrollingSpriteDistance => Bang.MurderComponentsLookup.MurderNextLookupId + 315;
        public static int ScrollSpeed => Bang.MurderComponentsLookup.MurderNextLookupId + 316;
        public static int Seasons => Bang.MurderComponentsLookup.MurderNextLookupId + 317;
        public static int ServerOff => Bang.MurderComponentsLookup.MurderNextLookupId + 318;
        public static int Shield => Bang.MurderComponentsLookup.MurderNextLookupId + 319;
        /// <summary>
        /// ShovelEquipped at 320 and ShovelHolder at 321 are adjacent, while InteractOnShovel sits
        /// far away at 181. Related names are grouped only where their spelling sorts them
        /// together.
        /// </summary>
        public static int ShovelEquipped => Bang.MurderComponentsLookup.MurderNextLookupId + 320;
        public static int ShovelHolder => Bang.MurderComponentsLookup.MurderNextLookupId + 321;
        public static int ShowEndOfDaySummary => Bang.MurderComponentsLookup.MurderNextLookupId + 322;
        public static int ShowTodo => Bang.MurderComponentsLookup.MurderNextLookupId + 323;
        public static int Silhouette => Bang.MurderComponentsLookup.MurderNextLookupId + 324;
        public static int SitDown => Bang.MurderComponentsLookup.MurderNextLookupId + 325;
        public static int Skill => Bang.MurderComponentsLookup.MurderNextLookupId + 326;
        public static int SkillEquipped => Bang.MurderComponentsLookup.MurderNextLookupId + 327;
        /// <summary>
        /// The Skip entries, SkipAllTalk through SkipSleeping, take 328 to 331. With a base of 700,
        /// SkipAllTalk reads 1028.
        /// </summary>
        public static int SkipAllTalk => Bang.MurderComponentsLookup.MurderNextLookupId + 328;
        public static int SkipDrawingCinematicBorder => Bang.MurderComponentsLookup.MurderNextLookupId + 329;
        public static int SkipOverridingDialogue => Bang.MurderComponentsLookup.MurderNextLookupId + 330;
        public static int SkipSleeping => Bang.MurderComponentsLookup.MurderNextLookupId + 331;
        public static int SlowTransition => Bang.MurderComponentsLookup.MurderNextLookupId + 332;
        public static int SpawnBurst => Bang.MurderComponentsLookup.MurderNextLookupId + 333;
        public static int Spawner => Bang.MurderComponentsLookup.MurderNextLookupId + 334;
        public static int SpawnerOnDayTime => Bang.MurderComponentsLookup.MurderNextLookupId + 335;
        public static int SpeechBubbleKind => Bang.MurderComponentsLookup.MurderNextLookupId + 336;
        public static int SpeechBubbleTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 337;
        public static int Spooky => Bang.MurderComponentsLookup.MurderNextLookupId + 338;
        public static int SpriteDropShadow => Bang.MurderComponentsLookup.MurderNextLookupId + 339;
        /// <summary>
        /// StaminaOnCooldown is base + 340. Any offset up to 387 belongs to exactly one property in
        /// the run, so a given offset maps back to a single name here.
        /// </summary>
        public static int StaminaOnCooldown => Bang.MurderComponentsLookup.MurderNextLookupId + 340;
        public static int StopDayTime => Bang.MurderComponentsLookup.MurderNextLookupId + 341;
        public static int StopPauseOrInteractions => Bang.MurderComponentsLookup.MurderNextLookupId + 342;
        /// <summary>
        /// StopSelectedSkills at 343 and StopSkills at 344 are neighbors in number only. They are
        /// distinct ints that a comparison treats as unrelated.
        /// </summary>
        public static int StopSelectedSkills => Bang.MurderComponentsLookup.MurderNextLookupId + 343;
        public static int StopSkills => Bang.MurderComponentsLookup.MurderNextLookupId + 344;
        public static int Stun => Bang.MurderComponentsLookup.MurderNextLookupId + 345;
        public static int StunResistance => Bang.MurderComponentsLookup.MurderNextLookupId + 346;
        public static int Sword => Bang.MurderComponentsLookup.MurderNextLookupId + 347;
        public static int SwordDialogueTrigger => Bang.MurderComponentsLookup.MurderNextLookupId + 348;
        public static int SwordSkill => Bang.MurderComponentsLookup.MurderNextLookupId + 349;
        /// <summary>
        /// TakingDamage at 350 and DamageReceiver at 78 are 272 apart whatever the base is, because
        /// only their literals differ.
        /// </summary>
        public static int TakingDamage => Bang.MurderComponentsLookup.MurderNextLookupId + 350;
        public static int Teleport => Bang.MurderComponentsLookup.MurderNextLookupId + 351;
        public static int TeleporterId => Bang.MurderComponentsLookup.MurderNextLookupId + 352;
        public static int TemporaryInvulnerability => Bang.MurderComponentsLookup.MurderNextLookupId + 353;
        public static int Threat => Bang.MurderComponentsLookup.MurderNextLookupId + 354;
        public static int TimeSlotChangeTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 355;
        public static int ToggleDoor => Bang.MurderComponentsLookup.MurderNextLookupId + 356;
        public static int TotalHarvestAccumulated => Bang.MurderComponentsLookup.MurderNextLookupId + 357;
        public static int TrackItemsNearby => Bang.MurderComponentsLookup.MurderNextLookupId + 358;
        /// <summary>
        /// TrackItemsNearbyEditor at 359 directly follows TrackItemsNearby at 358. Both ids come
        /// from the same base, so they rise or fall together if it changes.
        /// </summary>
        public static int TrackItemsNearbyEditor => Bang.MurderComponentsLookup.MurderNextLookupId + 359;
        public static int Training => Bang.MurderComponentsLookup.MurderNextLookupId + 360;
        public static int TrainingCorrupted => Bang.MurderComponentsLookup.MurderNextLookupId + 361;
        public static int TransitionArea => Bang.MurderComponentsLookup.MurderNextLookupId + 362;
        public static int TransitionLastArea => Bang.MurderComponentsLookup.MurderNextLookupId + 363;
        public static int TransitionTexture => Bang.MurderComponentsLookup.MurderNextLookupId + 364;
        public static int Trash => Bang.MurderComponentsLookup.MurderNextLookupId + 365;
        public static int TriggerAfterDays => Bang.MurderComponentsLookup.MurderNextLookupId + 366;
        public static int TriggerOnHarvestComplete => Bang.MurderComponentsLookup.MurderNextLookupId + 367;
        public static int TutorialWatcher => Bang.MurderComponentsLookup.MurderNextLookupId + 368;
        public static int Tv => Bang.MurderComponentsLookup.MurderNextLookupId + 369;
        /// <summary>
        /// UiOffset is base + 370. Its name contains Offset, but the value it returns is an id like
        /// every other entry here, not a separate offset.
        /// </summary>
        public static int UiOffset => Bang.MurderComponentsLookup.MurderNextLookupId + 370;
        public static int UnderAttackHistory => Bang.MurderComponentsLookup.MurderNextLookupId + 371;
        public static int UnfoldBuff => Bang.MurderComponentsLookup.MurderNextLookupId + 372;
        public static int Virus => Bang.MurderComponentsLookup.MurderNextLookupId + 373;
        public static int WaitForSecondsBefore => Bang.MurderComponentsLookup.MurderNextLookupId + 374;
        public static int WaitingForQuest => Bang.MurderComponentsLookup.MurderNextLookupId + 375;
        public static int WalkToInteract => Bang.MurderComponentsLookup.MurderNextLookupId + 376;
        /// <summary>
        /// WasInInteractionRange at 377 and IsInInteractionRange at 192 are different ids. At the
        /// level of these numbers, holding one says nothing about the other.
        /// </summary>
        public static int WasInInteractionRange => Bang.MurderComponentsLookup.MurderNextLookupId + 377;
        public static int WasInteracted => Bang.MurderComponentsLookup.MurderNextLookupId + 378;
        public static int WasKicked => Bang.MurderComponentsLookup.MurderNextLookupId + 379;
        public static int WavyMovement => Bang.MurderComponentsLookup.MurderNextLookupId + 380;
        /// <summary>
        /// Weight at 381 and InteractOnCollisionWithWeight at 174 are unrelated as numbers, 207
        /// apart for any base.
        /// </summary>
        public static int Weight => Bang.MurderComponentsLookup.MurderNextLookupId + 381;
        public static int Wet => Bang.MurderComponentsLookup.MurderNextLookupId + 382;
        public static int WetModifier => Bang.MurderComponentsLookup.MurderNextLookupId + 383;
        public static int WorkbenchId => Bang.MurderComponentsLookup.MurderNextLookupId + 384;
        public static int WorkbenchNotificationTracker => Bang.MurderComponentsLookup.MurderNextLookupId + 385;
        public static int WorldCustomPalette => Bang.MurderComponentsLookup.MurderNextLookupId + 386;
        /// <summary>
        /// Zoom at 387 closes the run with no gaps, giving 388 properties from 0 to 387. The next
        /// property, Purchasable, jumps to 468, so the 80 values in between are not returned by
        /// anything in this class. The largest sum here is base + 468; in an unchecked context, a
        /// base above int.MaxValue minus 468 would wrap it to a negative number.
        /// </summary>
        public static int Zoom => Bang.MurderComponentsLookup.MurderNextLookupId + 387;
        /// <summary>
        /// Added after the messages (388 to 467), so no id moves; the lookup's next free id follows it.
        /// </summary>
        public static int Purchasable => Bang.MurderComponentsLookup.MurderNextLookupId + 468;
    }
}
