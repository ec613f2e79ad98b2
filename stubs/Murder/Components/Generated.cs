// Stand-in for the engine's generated component and message ids, lookup and Entity/World extensions, written from this game's calls.
// Listed from the component and message structs in this folder; only the accessors that the game calls are here.
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using System.Numerics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Core.Ai;
using Murder.Core.Physics;
using Murder.Core.Dialogs;
using Murder.Helpers;
using Murder.Utilities;
using Murder.Messages;
using Murder.Messages.Physics;

namespace Bang.Entities
{
    /// <summary>Ids of the engine's components, right after the ECS's own ones.</summary>
    public static class MurderComponentTypes
    {
        public const int StateMachine = 0;
        public const int Interactive = 1;
        public static int ActivateOnStart => ComponentsLookup.NextLookupId + 0;
        public static int Agent => ComponentsLookup.NextLookupId + 1;
        public static int AgentImpulse => ComponentsLookup.NextLookupId + 2;
        public static int AgentOnMoveTracker => ComponentsLookup.NextLookupId + 3;
        public static int AgentPause => ComponentsLookup.NextLookupId + 4;
        public static int AgentPauseRuntime => ComponentsLookup.NextLookupId + 5;
        public static int AgentSpeedMultiplier => ComponentsLookup.NextLookupId + 6;
        public static int AgentSprite => ComponentsLookup.NextLookupId + 7;
        public static int Alpha => ComponentsLookup.NextLookupId + 8;
        public static int Ambience => ComponentsLookup.NextLookupId + 9;
        public static int AnimationComplete => ComponentsLookup.NextLookupId + 10;
        public static int AnimationOverload => ComponentsLookup.NextLookupId + 11;
        public static int AnimationStarted => ComponentsLookup.NextLookupId + 12;
        public static int AutomaticNextDialogue => ComponentsLookup.NextLookupId + 13;
        public static int BounceAmount => ComponentsLookup.NextLookupId + 14;
        public static int CameraFollow => ComponentsLookup.NextLookupId + 15;
        public static int Carve => ComponentsLookup.NextLookupId + 16;
        public static int ChangeSpriteBatchOnAnimationComplete => ComponentsLookup.NextLookupId + 17;
        public static int Choice => ComponentsLookup.NextLookupId + 18;
        public static int Collider => ComponentsLookup.NextLookupId + 19;
        public static int CollisionCache => ComponentsLookup.NextLookupId + 20;
        public static int CreatedAt => ComponentsLookup.NextLookupId + 21;
        public static int CustomCollisionMask => ComponentsLookup.NextLookupId + 22;
        public static int CustomDraw => ComponentsLookup.NextLookupId + 23;
        public static int CustomFadeScreenStyle => ComponentsLookup.NextLookupId + 24;
        public static int CustomTargetSpriteBatch => ComponentsLookup.NextLookupId + 25;
        public static int CutsceneAnchors => ComponentsLookup.NextLookupId + 26;
        public static int DeactivateHighlightSprite => ComponentsLookup.NextLookupId + 27;
        public static int DestroyAtTime => ComponentsLookup.NextLookupId + 28;
        public static int DestroyOnAnimationComplete => ComponentsLookup.NextLookupId + 29;
        public static int DisableAgent => ComponentsLookup.NextLookupId + 30;
        public static int DisableEntity => ComponentsLookup.NextLookupId + 31;
        public static int DisableParticleSystem => ComponentsLookup.NextLookupId + 32;
        public static int DisableSceneTransitionEffects => ComponentsLookup.NextLookupId + 33;
        public static int DoNotLoop => ComponentsLookup.NextLookupId + 34;
        public static int DoNotPause => ComponentsLookup.NextLookupId + 35;
        public static int DoNotPersistEntityOnSave => ComponentsLookup.NextLookupId + 36;
        public static int EntityTracker => ComponentsLookup.NextLookupId + 37;
        public static int EventListener => ComponentsLookup.NextLookupId + 38;
        public static int Facing => ComponentsLookup.NextLookupId + 39;
        public static int FacingTurn => ComponentsLookup.NextLookupId + 40;
        public static int FadeScreen => ComponentsLookup.NextLookupId + 41;
        public static int FadeScreenWithSolidColor => ComponentsLookup.NextLookupId + 42;
        public static int FadeSprite => ComponentsLookup.NextLookupId + 43;
        public static int FadeTransition => ComponentsLookup.NextLookupId + 44;
        public static int FadeWhenInArea => ComponentsLookup.NextLookupId + 45;
        public static int FadeWhenInCutscene => ComponentsLookup.NextLookupId + 46;
        public static int FlashSprite => ComponentsLookup.NextLookupId + 47;
        public static int FlipSprite => ComponentsLookup.NextLookupId + 48;
        public static int FollowPosition => ComponentsLookup.NextLookupId + 49;
        public static int ForceAnimationOnChance => ComponentsLookup.NextLookupId + 50;
        public static int FreeMovement => ComponentsLookup.NextLookupId + 51;
        public static int FreezeWorld => ComponentsLookup.NextLookupId + 52;
        public static int Friction => ComponentsLookup.NextLookupId + 53;
        public static int GravityMultiplier => ComponentsLookup.NextLookupId + 54;
        public static int GuidToIdTargetCollection => ComponentsLookup.NextLookupId + 55;
        public static int HighlightSprite => ComponentsLookup.NextLookupId + 56;
        public static int IdTargetCollection => ComponentsLookup.NextLookupId + 57;
        public static int IdTarget => ComponentsLookup.NextLookupId + 58;
        public static int IgnoreTriggersUntil => ComponentsLookup.NextLookupId + 59;
        public static int IgnoreUntil => ComponentsLookup.NextLookupId + 60;
        public static int ImmediatelyApplyEffects => ComponentsLookup.NextLookupId + 61;
        public static int InCamera => ComponentsLookup.NextLookupId + 62;
        public static int Indestructible => ComponentsLookup.NextLookupId + 63;
        public static int InsideMovementModArea => ComponentsLookup.NextLookupId + 64;
        public static int InstanceToEntityLookup => ComponentsLookup.NextLookupId + 65;
        public static int InteractOnCollision => ComponentsLookup.NextLookupId + 66;
        public static int InteractOnRuleMatch => ComponentsLookup.NextLookupId + 67;
        public static int Interactor => ComponentsLookup.NextLookupId + 68;
        public static int Invisible => ComponentsLookup.NextLookupId + 69;
        public static int Line => ComponentsLookup.NextLookupId + 70;
        public static int Map => ComponentsLookup.NextLookupId + 71;
        public static int MoveTo => ComponentsLookup.NextLookupId + 72;
        public static int MoveToMaxTime => ComponentsLookup.NextLookupId + 73;
        public static int MoveToPerfect => ComponentsLookup.NextLookupId + 74;
        public static int MoveToTarget => ComponentsLookup.NextLookupId + 75;
        public static int MuteAllEvents => ComponentsLookup.NextLookupId + 76;
        public static int MuteEvents => ComponentsLookup.NextLookupId + 77;
        public static int Name => ComponentsLookup.NextLookupId + 78;
        public static int OnEnterOnExit => ComponentsLookup.NextLookupId + 79;
        public static int OnlyApplyOnRule => ComponentsLookup.NextLookupId + 80;
        public static int OnlyApplyToTarget => ComponentsLookup.NextLookupId + 81;
        public static int OnlyTriggerInteractionOn => ComponentsLookup.NextLookupId + 82;
        public static int OverrideAgentSpeed => ComponentsLookup.NextLookupId + 83;
        public static int OverrideReflection => ComponentsLookup.NextLookupId + 84;
        public static int OverrideSituation => ComponentsLookup.NextLookupId + 85;
        public static int OverrideSpriteFacing => ComponentsLookup.NextLookupId + 86;
        public static int OverrideYOffset => ComponentsLookup.NextLookupId + 87;
        public static int ParticleSystemAngle => ComponentsLookup.NextLookupId + 88;
        public static int ParticleSystem => ComponentsLookup.NextLookupId + 89;
        public static int Pathfind => ComponentsLookup.NextLookupId + 90;
        public static int PathfindStatus => ComponentsLookup.NextLookupId + 91;
        public static int PauseStateMachineUpdate => ComponentsLookup.NextLookupId + 92;
        public static int Position => ComponentsLookup.NextLookupId + 93;
        public static int PrefabRef => ComponentsLookup.NextLookupId + 94;
        public static int PreviouslyPlayedCutscenes => ComponentsLookup.NextLookupId + 95;
        public static int PushAway => ComponentsLookup.NextLookupId + 96;
        public static int Quadtree => ComponentsLookup.NextLookupId + 97;
        public static int Reflection => ComponentsLookup.NextLookupId + 98;
        public static int RenderedSpriteCache => ComponentsLookup.NextLookupId + 99;
        public static int Rotation => ComponentsLookup.NextLookupId + 100;
        public static int Route => ComponentsLookup.NextLookupId + 101;
        public static int RuleWatcher => ComponentsLookup.NextLookupId + 102;
        public static int Scale => ComponentsLookup.NextLookupId + 103;
        public static int Situation => ComponentsLookup.NextLookupId + 104;
        public static int Skip => ComponentsLookup.NextLookupId + 105;
        public static int SoundEventPositionTracker => ComponentsLookup.NextLookupId + 106;
        public static int SoundShape => ComponentsLookup.NextLookupId + 107;
        public static int SoundWatcher => ComponentsLookup.NextLookupId + 108;
        public static int Speaker => ComponentsLookup.NextLookupId + 109;
        public static int SpriteClippingRect => ComponentsLookup.NextLookupId + 110;
        public static int Sprite => ComponentsLookup.NextLookupId + 111;
        public static int SpriteFacing => ComponentsLookup.NextLookupId + 112;
        public static int SpriteFrame => ComponentsLookup.NextLookupId + 113;
        public static int SpriteOffset => ComponentsLookup.NextLookupId + 114;
        public static int Squish => ComponentsLookup.NextLookupId + 115;
        public static int StateWatcher => ComponentsLookup.NextLookupId + 116;
        public static int StoryWatcher => ComponentsLookup.NextLookupId + 117;
        public static int Strafing => ComponentsLookup.NextLookupId + 118;
        public static int Texture => ComponentsLookup.NextLookupId + 119;
        public static int ThreeSlice => ComponentsLookup.NextLookupId + 120;
        public static int TileGrid => ComponentsLookup.NextLookupId + 121;
        public static int Tileset => ComponentsLookup.NextLookupId + 122;
        public static int TimeScale => ComponentsLookup.NextLookupId + 123;
        public static int Tint => ComponentsLookup.NextLookupId + 124;
        public static int TrackDistanceWithParameter => ComponentsLookup.NextLookupId + 125;
        public static int Tween => ComponentsLookup.NextLookupId + 126;
        public static int Velocity => ComponentsLookup.NextLookupId + 127;
        public static int VerticalPosition => ComponentsLookup.NextLookupId + 128;
        public static int WindowRefreshTracker => ComponentsLookup.NextLookupId + 129;
    }

    /// <summary>Ids of the engine's messages, after its components.</summary>
    public static class MurderMessageTypes
    {
        public static int AfterMessage => ComponentsLookup.NextLookupId + 130;
        public static int AnimationCompleteMessage => ComponentsLookup.NextLookupId + 131;
        public static int AnimationEventMessage => ComponentsLookup.NextLookupId + 132;
        public static int FatalDamageMessage => ComponentsLookup.NextLookupId + 133;
        public static int InteractMessage => ComponentsLookup.NextLookupId + 134;
        public static int InteractorMessage => ComponentsLookup.NextLookupId + 135;
        public static int IsInsideOfMessage => ComponentsLookup.NextLookupId + 136;
        public static int NextDialogMessage => ComponentsLookup.NextLookupId + 137;
        public static int OnCollisionMessage => ComponentsLookup.NextLookupId + 138;
        public static int OnExitMessage => ComponentsLookup.NextLookupId + 139;
        public static int OnReplacedMessage => ComponentsLookup.NextLookupId + 140;
        public static int PathNotPossibleMessage => ComponentsLookup.NextLookupId + 141;
        public static int PickChoiceMessage => ComponentsLookup.NextLookupId + 142;
        public static int RefreshPreferencesMessage => ComponentsLookup.NextLookupId + 143;
        public static int RevertMessage => ComponentsLookup.NextLookupId + 144;
        public static int TouchedGroundMessage => ComponentsLookup.NextLookupId + 145;
    }

    public static partial class MurderEntityExtensions
    {
        public static bool HasStateMachine(this Entity e) => e.HasComponent(MurderComponentTypes.StateMachine);
        [OverloadResolutionPriority(1)] public static Entity SetStateMachine(this Entity e, IStateMachineComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.StateMachine); return e; }
        public static bool RemoveStateMachine(this Entity e) => e.RemoveComponent(MurderComponentTypes.StateMachine);
        public static bool HasInteractive(this Entity e) => e.HasComponent(MurderComponentTypes.Interactive);
        [OverloadResolutionPriority(1)] public static Entity SetInteractive(this Entity e, IInteractiveComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Interactive); return e; }
        public static bool RemoveInteractive(this Entity e) => e.RemoveComponent(MurderComponentTypes.Interactive);
        public static bool RemoveActivateOnStart(this Entity e) => e.RemoveComponent(MurderComponentTypes.ActivateOnStart);
        public static Murder.Components.AgentComponent GetAgent(this Entity e) => e.GetComponent<Murder.Components.AgentComponent>(MurderComponentTypes.Agent);
        public static bool HasAgent(this Entity e) => e.HasComponent(MurderComponentTypes.Agent);
        [OverloadResolutionPriority(1)] public static Entity SetAgent(this Entity e, Murder.Components.AgentComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Agent); return e; }
        public static Entity SetAgent(this Entity e, float speed, float acceleration, float friction = 0.1f) { e.AddOrReplaceComponent(new Murder.Components.AgentComponent(speed, acceleration, friction), MurderComponentTypes.Agent); return e; }
        public static bool RemoveAgent(this Entity e) => e.RemoveComponent(MurderComponentTypes.Agent);
        public static Murder.Components.AgentImpulseComponent? TryGetAgentImpulse(this Entity e) => e.HasComponent(MurderComponentTypes.AgentImpulse) ? e.GetComponent<Murder.Components.AgentImpulseComponent>(MurderComponentTypes.AgentImpulse) : null;
        [OverloadResolutionPriority(1)] public static Entity SetAgentImpulse(this Entity e, Murder.Components.AgentImpulseComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AgentImpulse); return e; }
        public static Entity SetAgentImpulse(this Entity e, Vector2 impulse) { e.AddOrReplaceComponent(new Murder.Components.AgentImpulseComponent(impulse), MurderComponentTypes.AgentImpulse); return e; }
        public static Entity SetAgentImpulse(this Entity e, Vector2 impulse, Direction? direction, AgentImpulseFlags flags = AgentImpulseFlags.None) { e.AddOrReplaceComponent(new Murder.Components.AgentImpulseComponent(impulse, direction, flags), MurderComponentTypes.AgentImpulse); return e; }
        public static Entity SetAgentImpulse(this Entity e, Direction direction, AgentImpulseFlags flags = AgentImpulseFlags.None) { e.AddOrReplaceComponent(new Murder.Components.AgentImpulseComponent(direction, flags), MurderComponentTypes.AgentImpulse); return e; }
        public static bool RemoveAgentImpulse(this Entity e) => e.RemoveComponent(MurderComponentTypes.AgentImpulse);
        [OverloadResolutionPriority(1)] public static Entity SetAgentOnMoveTracker(this Entity e, Murder.Components.AgentOnMoveTrackerComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AgentOnMoveTracker); return e; }
        public static Entity SetAgentOnMoveTracker(this Entity e, SoundEventId? sound) { e.AddOrReplaceComponent(new Murder.Components.AgentOnMoveTrackerComponent(sound), MurderComponentTypes.AgentOnMoveTracker); return e; }
        public static bool RemoveAgentOnMoveTracker(this Entity e) => e.RemoveComponent(MurderComponentTypes.AgentOnMoveTracker);
        public static bool HasAgentPause(this Entity e) => e.HasComponent(MurderComponentTypes.AgentPause);
        [OverloadResolutionPriority(1)] public static Entity SetAgentPause(this Entity e, Murder.Components.AgentPauseComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AgentPause); return e; }
        public static Entity SetAgentPause(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.AgentPauseComponent(), MurderComponentTypes.AgentPause); return e; }
        public static bool RemoveAgentPause(this Entity e) => e.RemoveComponent(MurderComponentTypes.AgentPause);
        public static bool HasAgentPauseRuntime(this Entity e) => e.HasComponent(MurderComponentTypes.AgentPauseRuntime);
        public static bool RemoveAgentPauseRuntime(this Entity e) => e.RemoveComponent(MurderComponentTypes.AgentPauseRuntime);
        [OverloadResolutionPriority(1)] public static Entity SetAgentSpeedMultiplier(this Entity e, Murder.Components.AgentSpeedMultiplierComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AgentSpeedMultiplier); return e; }
        public static Entity SetAgentSpeedMultiplier(this Entity e, ImmutableDictionary<int, float> speedMultipliers) { e.AddOrReplaceComponent(new Murder.Components.AgentSpeedMultiplierComponent(speedMultipliers), MurderComponentTypes.AgentSpeedMultiplier); return e; }
        public static bool RemoveAgentSpeedMultiplier(this Entity e) => e.RemoveComponent(MurderComponentTypes.AgentSpeedMultiplier);
        public static Murder.Components.AgentSpriteComponent GetAgentSprite(this Entity e) => e.GetComponent<Murder.Components.AgentSpriteComponent>(MurderComponentTypes.AgentSprite);
        public static bool HasAgentSprite(this Entity e) => e.HasComponent(MurderComponentTypes.AgentSprite);
        public static Murder.Components.AgentSpriteComponent? TryGetAgentSprite(this Entity e) => e.HasComponent(MurderComponentTypes.AgentSprite) ? e.GetComponent<Murder.Components.AgentSpriteComponent>(MurderComponentTypes.AgentSprite) : null;
        [OverloadResolutionPriority(1)] public static Entity SetAgentSprite(this Entity e, Murder.Components.AgentSpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AgentSprite); return e; }
        public static Entity SetAgentSprite(this Entity e, Guid animationGuid, int ySortOffset = 0, int targetSpriteBatch = 0, string idle = "idle_", string walk = "walk_") { e.AddOrReplaceComponent(new Murder.Components.AgentSpriteComponent(animationGuid, ySortOffset, targetSpriteBatch, idle, walk), MurderComponentTypes.AgentSprite); return e; }
        public static bool RemoveAgentSprite(this Entity e) => e.RemoveComponent(MurderComponentTypes.AgentSprite);
        public static Murder.Components.AlphaComponent GetAlpha(this Entity e) => e.GetComponent<Murder.Components.AlphaComponent>(MurderComponentTypes.Alpha);
        public static bool HasAlpha(this Entity e) => e.HasComponent(MurderComponentTypes.Alpha);
        public static Murder.Components.AlphaComponent? TryGetAlpha(this Entity e) => e.HasComponent(MurderComponentTypes.Alpha) ? e.GetComponent<Murder.Components.AlphaComponent>(MurderComponentTypes.Alpha) : null;
        [OverloadResolutionPriority(1)] public static Entity SetAlpha(this Entity e, Murder.Components.AlphaComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Alpha); return e; }
        public static Entity SetAlpha(this Entity e, float alpha) { e.AddOrReplaceComponent(new Murder.Components.AlphaComponent(alpha), MurderComponentTypes.Alpha); return e; }
        public static bool RemoveAlpha(this Entity e) => e.RemoveComponent(MurderComponentTypes.Alpha);
        public static Murder.Components.AmbienceComponent? TryGetAmbience(this Entity e) => e.HasComponent(MurderComponentTypes.Ambience) ? e.GetComponent<Murder.Components.AmbienceComponent>(MurderComponentTypes.Ambience) : null;
        public static bool HasAnimationComplete(this Entity e) => e.HasComponent(MurderComponentTypes.AnimationComplete);
        public static bool RemoveAnimationComplete(this Entity e) => e.RemoveComponent(MurderComponentTypes.AnimationComplete);
        public static bool HasAnimationOverload(this Entity e) => e.HasComponent(MurderComponentTypes.AnimationOverload);
        public static Murder.Components.AnimationOverloadComponent? TryGetAnimationOverload(this Entity e) => e.HasComponent(MurderComponentTypes.AnimationOverload) ? e.GetComponent<Murder.Components.AnimationOverloadComponent>(MurderComponentTypes.AnimationOverload) : null;
        [OverloadResolutionPriority(1)] public static Entity SetAnimationOverload(this Entity e, Murder.Components.AnimationOverloadComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AnimationOverload); return e; }
        public static Entity SetAnimationOverload(this Entity e, string animation, bool loop = true, bool ignoreFacing = false) { e.AddOrReplaceComponent(new Murder.Components.AnimationOverloadComponent(animation, loop, ignoreFacing), MurderComponentTypes.AnimationOverload); return e; }
        public static Entity SetAnimationOverload(this Entity e, string animation, float duration) { e.AddOrReplaceComponent(new Murder.Components.AnimationOverloadComponent(animation, duration), MurderComponentTypes.AnimationOverload); return e; }
        public static Entity SetAnimationOverload(this Entity e, ImmutableArray<string> animations, bool loop, bool ignoreFacing, float start, float duration, Guid? customSprite) { e.AddOrReplaceComponent(new Murder.Components.AnimationOverloadComponent(animations, loop, ignoreFacing, start, duration, customSprite), MurderComponentTypes.AnimationOverload); return e; }
        public static bool RemoveAnimationOverload(this Entity e) => e.RemoveComponent(MurderComponentTypes.AnimationOverload);
        public static Murder.Components.Graphics.AnimationStartedComponent? TryGetAnimationStarted(this Entity e) => e.HasComponent(MurderComponentTypes.AnimationStarted) ? e.GetComponent<Murder.Components.Graphics.AnimationStartedComponent>(MurderComponentTypes.AnimationStarted) : null;
        [OverloadResolutionPriority(1)] public static Entity SetAnimationStarted(this Entity e, Murder.Components.Graphics.AnimationStartedComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AnimationStarted); return e; }
        public static Entity SetAnimationStarted(this Entity e, float startTime) { e.AddOrReplaceComponent(new Murder.Components.Graphics.AnimationStartedComponent(startTime), MurderComponentTypes.AnimationStarted); return e; }
        public static bool RemoveAnimationStarted(this Entity e) => e.RemoveComponent(MurderComponentTypes.AnimationStarted);
        public static bool HasAutomaticNextDialogue(this Entity e) => e.HasComponent(MurderComponentTypes.AutomaticNextDialogue);
        [OverloadResolutionPriority(1)] public static Entity SetAutomaticNextDialogue(this Entity e, Murder.Components.AutomaticNextDialogueComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.AutomaticNextDialogue); return e; }
        public static Entity SetAutomaticNextDialogue(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.AutomaticNextDialogueComponent(), MurderComponentTypes.AutomaticNextDialogue); return e; }
        public static bool RemoveAutomaticNextDialogue(this Entity e) => e.RemoveComponent(MurderComponentTypes.AutomaticNextDialogue);
        [OverloadResolutionPriority(1)] public static Entity SetBounceAmount(this Entity e, Murder.Components.BounceAmountComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.BounceAmount); return e; }
        public static Entity SetBounceAmount(this Entity e, float bounciness, float gravityMod) { e.AddOrReplaceComponent(new Murder.Components.BounceAmountComponent(bounciness, gravityMod), MurderComponentTypes.BounceAmount); return e; }
        public static bool RemoveBounceAmount(this Entity e) => e.RemoveComponent(MurderComponentTypes.BounceAmount);
        public static Murder.Components.CameraFollowComponent GetCameraFollow(this Entity e) => e.GetComponent<Murder.Components.CameraFollowComponent>(MurderComponentTypes.CameraFollow);
        [OverloadResolutionPriority(1)] public static Entity SetCameraFollow(this Entity e, Murder.Components.CameraFollowComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.CameraFollow); return e; }
        public static Entity SetCameraFollow(this Entity e, bool trackPlayer) { e.AddOrReplaceComponent(new Murder.Components.CameraFollowComponent(trackPlayer), MurderComponentTypes.CameraFollow); return e; }
        public static Entity SetCameraFollow(this Entity e, bool trackPlayer, CameraStyle style) { e.AddOrReplaceComponent(new Murder.Components.CameraFollowComponent(trackPlayer, style), MurderComponentTypes.CameraFollow); return e; }
        public static Entity SetCameraFollow(this Entity e, bool trackPlayer, Bang.Entities.Entity? target) { e.AddOrReplaceComponent(new Murder.Components.CameraFollowComponent(trackPlayer, target), MurderComponentTypes.CameraFollow); return e; }
        public static Entity SetCameraFollow(this Entity e, bool trackPlayer, CameraStyle style, Bang.Entities.Entity? target) { e.AddOrReplaceComponent(new Murder.Components.CameraFollowComponent(trackPlayer, style, target), MurderComponentTypes.CameraFollow); return e; }
        public static Entity SetCameraFollow(this Entity e, Point targetPosition) { e.AddOrReplaceComponent(new Murder.Components.CameraFollowComponent(targetPosition), MurderComponentTypes.CameraFollow); return e; }
        public static Entity SetCameraFollow(this Entity e, Vector2 targetPosition) { e.AddOrReplaceComponent(new Murder.Components.CameraFollowComponent(targetPosition), MurderComponentTypes.CameraFollow); return e; }
        public static Murder.Components.CarveComponent GetCarve(this Entity e) => e.GetComponent<Murder.Components.CarveComponent>(MurderComponentTypes.Carve);
        [OverloadResolutionPriority(1)] public static Entity SetCarve(this Entity e, Murder.Components.CarveComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Carve); return e; }
        public static Entity SetCarve(this Entity e, bool blockVision, bool obstacle, bool clearPath, int weight) { e.AddOrReplaceComponent(new Murder.Components.CarveComponent(blockVision, obstacle, clearPath, weight), MurderComponentTypes.Carve); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetChangeSpriteBatchOnAnimationComplete(this Entity e, Murder.Components.ChangeSpriteBatchOnAnimationCompleteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.ChangeSpriteBatchOnAnimationComplete); return e; }
        public static Entity SetChangeSpriteBatchOnAnimationComplete(this Entity e, int spriteBatch, AnimationCompleteStyle when) { e.AddOrReplaceComponent(new Murder.Components.ChangeSpriteBatchOnAnimationCompleteComponent(spriteBatch, when), MurderComponentTypes.ChangeSpriteBatchOnAnimationComplete); return e; }
        public static Murder.Components.ChoiceComponent GetChoice(this Entity e) => e.GetComponent<Murder.Components.ChoiceComponent>(MurderComponentTypes.Choice);
        public static bool HasChoice(this Entity e) => e.HasComponent(MurderComponentTypes.Choice);
        [OverloadResolutionPriority(1)] public static Entity SetChoice(this Entity e, Murder.Components.ChoiceComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Choice); return e; }
        public static Entity SetChoice(this Entity e, ChoiceLine choice) { e.AddOrReplaceComponent(new Murder.Components.ChoiceComponent(choice), MurderComponentTypes.Choice); return e; }
        public static bool RemoveChoice(this Entity e) => e.RemoveComponent(MurderComponentTypes.Choice);
        public static Murder.Components.ColliderComponent GetCollider(this Entity e) => e.GetComponent<Murder.Components.ColliderComponent>(MurderComponentTypes.Collider);
        public static bool HasCollider(this Entity e) => e.HasComponent(MurderComponentTypes.Collider);
        public static Murder.Components.ColliderComponent? TryGetCollider(this Entity e) => e.HasComponent(MurderComponentTypes.Collider) ? e.GetComponent<Murder.Components.ColliderComponent>(MurderComponentTypes.Collider) : null;
        [OverloadResolutionPriority(1)] public static Entity SetCollider(this Entity e, Murder.Components.ColliderComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Collider); return e; }
        public static Entity SetCollider(this Entity e, IShape shape, int layer, Color color) { e.AddOrReplaceComponent(new Murder.Components.ColliderComponent(shape, layer, color), MurderComponentTypes.Collider); return e; }
        public static Entity SetCollider(this Entity e, ImmutableArray<IShape> shapes, int layer, Color color) { e.AddOrReplaceComponent(new Murder.Components.ColliderComponent(shapes, layer, color), MurderComponentTypes.Collider); return e; }
        public static bool RemoveCollider(this Entity e) => e.RemoveComponent(MurderComponentTypes.Collider);
        public static Murder.Components.CollisionCacheComponent GetCollisionCache(this Entity e) => e.GetComponent<Murder.Components.CollisionCacheComponent>(MurderComponentTypes.CollisionCache);
        public static Murder.Components.CollisionCacheComponent? TryGetCollisionCache(this Entity e) => e.HasComponent(MurderComponentTypes.CollisionCache) ? e.GetComponent<Murder.Components.CollisionCacheComponent>(MurderComponentTypes.CollisionCache) : null;
        public static bool RemoveCollisionCache(this Entity e) => e.RemoveComponent(MurderComponentTypes.CollisionCache);
        public static Murder.Components.CreatedAtComponent GetCreatedAt(this Entity e) => e.GetComponent<Murder.Components.CreatedAtComponent>(MurderComponentTypes.CreatedAt);
        public static Murder.Components.CreatedAtComponent? TryGetCreatedAt(this Entity e) => e.HasComponent(MurderComponentTypes.CreatedAt) ? e.GetComponent<Murder.Components.CreatedAtComponent>(MurderComponentTypes.CreatedAt) : null;
        [OverloadResolutionPriority(1)] public static Entity SetCreatedAt(this Entity e, Murder.Components.CreatedAtComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.CreatedAt); return e; }
        public static Entity SetCreatedAt(this Entity e, float when) { e.AddOrReplaceComponent(new Murder.Components.CreatedAtComponent(when), MurderComponentTypes.CreatedAt); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetCustomCollisionMask(this Entity e, Murder.Components.CustomCollisionMaskComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.CustomCollisionMask); return e; }
        public static Entity SetCustomCollisionMask(this Entity e, int collisionMask) { e.AddOrReplaceComponent(new Murder.Components.CustomCollisionMaskComponent(collisionMask), MurderComponentTypes.CustomCollisionMask); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetCustomDraw(this Entity e, Murder.Components.CustomDrawComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.CustomDraw); return e; }
        public static Entity SetCustomDraw(this Entity e, Action<RenderContext> draw) { e.AddOrReplaceComponent(new Murder.Components.CustomDrawComponent(draw), MurderComponentTypes.CustomDraw); return e; }
        public static bool RemoveCustomDraw(this Entity e) => e.RemoveComponent(MurderComponentTypes.CustomDraw);
        [OverloadResolutionPriority(1)] public static Entity SetCustomTargetSpriteBatch(this Entity e, Murder.Components.CustomTargetSpriteBatchComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.CustomTargetSpriteBatch); return e; }
        public static Entity SetCustomTargetSpriteBatch(this Entity e, int targetBatch) { e.AddOrReplaceComponent(new Murder.Components.CustomTargetSpriteBatchComponent(targetBatch), MurderComponentTypes.CustomTargetSpriteBatch); return e; }
        public static Murder.Components.Cutscenes.CutsceneAnchorsComponent? TryGetCutsceneAnchors(this Entity e) => e.HasComponent(MurderComponentTypes.CutsceneAnchors) ? e.GetComponent<Murder.Components.Cutscenes.CutsceneAnchorsComponent>(MurderComponentTypes.CutsceneAnchors) : null;
        [OverloadResolutionPriority(1)] public static Entity SetDeactivateHighlightSprite(this Entity e, Murder.Components.DeactivateHighlightSpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DeactivateHighlightSprite); return e; }
        public static Entity SetDeactivateHighlightSprite(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DeactivateHighlightSpriteComponent(), MurderComponentTypes.DeactivateHighlightSprite); return e; }
        public static Murder.Components.DestroyAtTimeComponent GetDestroyAtTime(this Entity e) => e.GetComponent<Murder.Components.DestroyAtTimeComponent>(MurderComponentTypes.DestroyAtTime);
        [OverloadResolutionPriority(1)] public static Entity SetDestroyAtTime(this Entity e, Murder.Components.DestroyAtTimeComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DestroyAtTime); return e; }
        public static Entity SetDestroyAtTime(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DestroyAtTimeComponent(), MurderComponentTypes.DestroyAtTime); return e; }
        public static Entity SetDestroyAtTime(this Entity e, float timeToDestroy) { e.AddOrReplaceComponent(new Murder.Components.DestroyAtTimeComponent(timeToDestroy), MurderComponentTypes.DestroyAtTime); return e; }
        public static Entity SetDestroyAtTime(this Entity e, RemoveStyle style, float timeToDestroy) { e.AddOrReplaceComponent(new Murder.Components.DestroyAtTimeComponent(style, timeToDestroy), MurderComponentTypes.DestroyAtTime); return e; }
        public static bool HasDestroyOnAnimationComplete(this Entity e) => e.HasComponent(MurderComponentTypes.DestroyOnAnimationComplete);
        [OverloadResolutionPriority(1)] public static Entity SetDestroyOnAnimationComplete(this Entity e, Murder.Components.DestroyOnAnimationCompleteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DestroyOnAnimationComplete); return e; }
        public static Entity SetDestroyOnAnimationComplete(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DestroyOnAnimationCompleteComponent(), MurderComponentTypes.DestroyOnAnimationComplete); return e; }
        public static Entity SetDestroyOnAnimationComplete(this Entity e, DestroyOnAnimationCompleteFlags settings) { e.AddOrReplaceComponent(new Murder.Components.DestroyOnAnimationCompleteComponent(settings), MurderComponentTypes.DestroyOnAnimationComplete); return e; }
        public static bool RemoveDestroyOnAnimationComplete(this Entity e) => e.RemoveComponent(MurderComponentTypes.DestroyOnAnimationComplete);
        public static bool HasDisableAgent(this Entity e) => e.HasComponent(MurderComponentTypes.DisableAgent);
        [OverloadResolutionPriority(1)] public static Entity SetDisableAgent(this Entity e, Murder.Components.DisableAgentComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DisableAgent); return e; }
        public static Entity SetDisableAgent(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DisableAgentComponent(), MurderComponentTypes.DisableAgent); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetDisableParticleSystem(this Entity e, Murder.Components.DisableParticleSystemComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DisableParticleSystem); return e; }
        public static Entity SetDisableParticleSystem(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DisableParticleSystemComponent(), MurderComponentTypes.DisableParticleSystem); return e; }
        public static bool RemoveDisableParticleSystem(this Entity e) => e.RemoveComponent(MurderComponentTypes.DisableParticleSystem);
        [OverloadResolutionPriority(1)] public static Entity SetDisableSceneTransitionEffects(this Entity e, Murder.Components.DisableSceneTransitionEffectsComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DisableSceneTransitionEffects); return e; }
        public static Entity SetDisableSceneTransitionEffects(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DisableSceneTransitionEffectsComponent(), MurderComponentTypes.DisableSceneTransitionEffects); return e; }
        public static Entity SetDisableSceneTransitionEffects(this Entity e, Vector2 overrideCameraPosition) { e.AddOrReplaceComponent(new Murder.Components.DisableSceneTransitionEffectsComponent(overrideCameraPosition), MurderComponentTypes.DisableSceneTransitionEffects); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetDoNotLoop(this Entity e, Murder.Components.DoNotLoopComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DoNotLoop); return e; }
        public static Entity SetDoNotLoop(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DoNotLoopComponent(), MurderComponentTypes.DoNotLoop); return e; }
        public static bool HasDoNotPause(this Entity e) => e.HasComponent(MurderComponentTypes.DoNotPause);
        [OverloadResolutionPriority(1)] public static Entity SetDoNotPause(this Entity e, Murder.Components.DoNotPauseComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DoNotPause); return e; }
        public static Entity SetDoNotPause(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DoNotPauseComponent(), MurderComponentTypes.DoNotPause); return e; }
        public static bool RemoveDoNotPause(this Entity e) => e.RemoveComponent(MurderComponentTypes.DoNotPause);
        [OverloadResolutionPriority(1)] public static Entity SetDoNotPersistEntityOnSave(this Entity e, Murder.Components.DoNotPersistEntityOnSaveComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.DoNotPersistEntityOnSave); return e; }
        public static Entity SetDoNotPersistEntityOnSave(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.DoNotPersistEntityOnSaveComponent(), MurderComponentTypes.DoNotPersistEntityOnSave); return e; }
        public static Murder.Components.EntityTrackerComponent GetEntityTracker(this Entity e) => e.GetComponent<Murder.Components.EntityTrackerComponent>(MurderComponentTypes.EntityTracker);
        public static bool HasEntityTracker(this Entity e) => e.HasComponent(MurderComponentTypes.EntityTracker);
        public static Murder.Components.EntityTrackerComponent? TryGetEntityTracker(this Entity e) => e.HasComponent(MurderComponentTypes.EntityTracker) ? e.GetComponent<Murder.Components.EntityTrackerComponent>(MurderComponentTypes.EntityTracker) : null;
        [OverloadResolutionPriority(1)] public static Entity SetEntityTracker(this Entity e, Murder.Components.EntityTrackerComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.EntityTracker); return e; }
        public static Entity SetEntityTracker(this Entity e, int target) { e.AddOrReplaceComponent(new Murder.Components.EntityTrackerComponent(target), MurderComponentTypes.EntityTracker); return e; }
        public static Murder.Components.EventListenerComponent GetEventListener(this Entity e) => e.GetComponent<Murder.Components.EventListenerComponent>(MurderComponentTypes.EventListener);
        public static Murder.Components.EventListenerComponent? TryGetEventListener(this Entity e) => e.HasComponent(MurderComponentTypes.EventListener) ? e.GetComponent<Murder.Components.EventListenerComponent>(MurderComponentTypes.EventListener) : null;
        [OverloadResolutionPriority(1)] public static Entity SetEventListener(this Entity e, Murder.Components.EventListenerComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.EventListener); return e; }
        public static Entity SetEventListener(this Entity e, ImmutableDictionary<string, SpriteEventInfo> events) { e.AddOrReplaceComponent(new Murder.Components.EventListenerComponent(events), MurderComponentTypes.EventListener); return e; }
        public static bool RemoveEventListener(this Entity e) => e.RemoveComponent(MurderComponentTypes.EventListener);
        public static Murder.Components.FacingComponent GetFacing(this Entity e) => e.GetComponent<Murder.Components.FacingComponent>(MurderComponentTypes.Facing);
        public static Murder.Components.FacingComponent? TryGetFacing(this Entity e) => e.HasComponent(MurderComponentTypes.Facing) ? e.GetComponent<Murder.Components.FacingComponent>(MurderComponentTypes.Facing) : null;
        [OverloadResolutionPriority(1)] public static Entity SetFacing(this Entity e, Murder.Components.FacingComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Facing); return e; }
        public static Entity SetFacing(this Entity e, Direction direction) { e.AddOrReplaceComponent(new Murder.Components.FacingComponent(direction), MurderComponentTypes.Facing); return e; }
        public static Entity SetFacing(this Entity e, float angle) { e.AddOrReplaceComponent(new Murder.Components.FacingComponent(angle), MurderComponentTypes.Facing); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetFacingTurn(this Entity e, Murder.Components.FacingTurnComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FacingTurn); return e; }
        public static Entity SetFacingTurn(this Entity e, Direction from, Direction to, float duration) { e.AddOrReplaceComponent(new Murder.Components.FacingTurnComponent(from, to, duration), MurderComponentTypes.FacingTurn); return e; }
        public static Murder.Components.FadeScreenComponent GetFadeScreen(this Entity e) => e.GetComponent<Murder.Components.FadeScreenComponent>(MurderComponentTypes.FadeScreen);
        [OverloadResolutionPriority(1)] public static Entity SetFadeScreen(this Entity e, Murder.Components.FadeScreenComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FadeScreen); return e; }
        public static Entity SetFadeScreen(this Entity e, FadeType fade, float startedTime, float duration, Color color, string customTexture = "", float sorting = 0, int bufferFrames = 0) { e.AddOrReplaceComponent(new Murder.Components.FadeScreenComponent(fade, startedTime, duration, color, customTexture, sorting, bufferFrames), MurderComponentTypes.FadeScreen); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetFadeScreenWithSolidColor(this Entity e, Murder.Components.FadeScreenWithSolidColorComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FadeScreenWithSolidColor); return e; }
        public static Entity SetFadeScreenWithSolidColor(this Entity e, Color color, FadeType fadeType, float duration = 1, float reverseCoverage = 1) { e.AddOrReplaceComponent(new Murder.Components.FadeScreenWithSolidColorComponent(color, fadeType, duration, reverseCoverage), MurderComponentTypes.FadeScreenWithSolidColor); return e; }
        public static Entity SetFadeScreenWithSolidColor(this Entity e, int layer, Color color, FadeType fadeType, float duration = 1, float max = 1) { e.AddOrReplaceComponent(new Murder.Components.FadeScreenWithSolidColorComponent(layer, color, fadeType, duration, max), MurderComponentTypes.FadeScreenWithSolidColor); return e; }
        public static bool RemoveFadeScreenWithSolidColor(this Entity e) => e.RemoveComponent(MurderComponentTypes.FadeScreenWithSolidColor);
        public static Murder.Components.FadeSpriteComponent? TryGetFadeSprite(this Entity e) => e.HasComponent(MurderComponentTypes.FadeSprite) ? e.GetComponent<Murder.Components.FadeSpriteComponent>(MurderComponentTypes.FadeSprite) : null;
        [OverloadResolutionPriority(1)] public static Entity SetFadeSprite(this Entity e, Murder.Components.FadeSpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FadeSprite); return e; }
        public static Entity SetFadeSprite(this Entity e, float time, FadeSpriteFlags flags = FadeSpriteFlags.None) { e.AddOrReplaceComponent(new Murder.Components.FadeSpriteComponent(time, flags), MurderComponentTypes.FadeSprite); return e; }
        public static Entity SetFadeSprite(this Entity e, float fadeStartTime, float fadeEndTime) { e.AddOrReplaceComponent(new Murder.Components.FadeSpriteComponent(fadeStartTime, fadeEndTime), MurderComponentTypes.FadeSprite); return e; }
        public static Entity SetFadeSprite(this Entity e, float fadeStartTime, float fadeEndTime, float startAlpha, float endAlpha, FadeSpriteFlags flags) { e.AddOrReplaceComponent(new Murder.Components.FadeSpriteComponent(fadeStartTime, fadeEndTime, startAlpha, endAlpha, flags), MurderComponentTypes.FadeSprite); return e; }
        public static bool RemoveFadeSprite(this Entity e) => e.RemoveComponent(MurderComponentTypes.FadeSprite);
        [OverloadResolutionPriority(1)] public static Entity SetFadeTransition(this Entity e, Murder.Components.FadeTransitionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FadeTransition); return e; }
        public static Entity SetFadeTransition(this Entity e, float duration, float startAlpha, float targetAlpha) { e.AddOrReplaceComponent(new Murder.Components.FadeTransitionComponent(duration, startAlpha, targetAlpha), MurderComponentTypes.FadeTransition); return e; }
        public static bool RemoveFadeTransition(this Entity e) => e.RemoveComponent(MurderComponentTypes.FadeTransition);
        public static Murder.Components.FadeWhenInAreaComponent GetFadeWhenInArea(this Entity e) => e.GetComponent<Murder.Components.FadeWhenInAreaComponent>(MurderComponentTypes.FadeWhenInArea);
        public static Murder.Components.FadeWhenInAreaComponent? TryGetFadeWhenInArea(this Entity e) => e.HasComponent(MurderComponentTypes.FadeWhenInArea) ? e.GetComponent<Murder.Components.FadeWhenInAreaComponent>(MurderComponentTypes.FadeWhenInArea) : null;
        public static bool RemoveFadeWhenInArea(this Entity e) => e.RemoveComponent(MurderComponentTypes.FadeWhenInArea);
        public static Murder.Components.FadeWhenInCutsceneComponent GetFadeWhenInCutscene(this Entity e) => e.GetComponent<Murder.Components.FadeWhenInCutsceneComponent>(MurderComponentTypes.FadeWhenInCutscene);
        [OverloadResolutionPriority(1)] public static Entity SetFadeWhenInCutscene(this Entity e, Murder.Components.FadeWhenInCutsceneComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FadeWhenInCutscene); return e; }
        public static Entity SetFadeWhenInCutscene(this Entity e, float duration, float previousAlpha) { e.AddOrReplaceComponent(new Murder.Components.FadeWhenInCutsceneComponent(duration, previousAlpha), MurderComponentTypes.FadeWhenInCutscene); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetFlashSprite(this Entity e, Murder.Components.FlashSpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FlashSprite); return e; }
        public static Entity SetFlashSprite(this Entity e, float destroyAtTime) { e.AddOrReplaceComponent(new Murder.Components.FlashSpriteComponent(destroyAtTime), MurderComponentTypes.FlashSprite); return e; }
        public static bool HasFlipSprite(this Entity e) => e.HasComponent(MurderComponentTypes.FlipSprite);
        [OverloadResolutionPriority(1)] public static Entity SetFlipSprite(this Entity e, Murder.Components.FlipSpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FlipSprite); return e; }
        public static Entity SetFlipSprite(this Entity e, ImageFlip orientation) { e.AddOrReplaceComponent(new Murder.Components.FlipSpriteComponent(orientation), MurderComponentTypes.FlipSprite); return e; }
        public static Entity SetFlipSprite(this Entity e, bool flip) { e.AddOrReplaceComponent(new Murder.Components.FlipSpriteComponent(flip), MurderComponentTypes.FlipSprite); return e; }
        public static bool RemoveFlipSprite(this Entity e) => e.RemoveComponent(MurderComponentTypes.FlipSprite);
        public static Murder.Components.FollowPositionComponent GetFollowPosition(this Entity e) => e.GetComponent<Murder.Components.FollowPositionComponent>(MurderComponentTypes.FollowPosition);
        public static bool HasFollowPosition(this Entity e) => e.HasComponent(MurderComponentTypes.FollowPosition);
        [OverloadResolutionPriority(1)] public static Entity SetFollowPosition(this Entity e, Murder.Components.FollowPositionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FollowPosition); return e; }
        public static Entity SetFollowPosition(this Entity e, int entityId, Vector2 initialPosition, FollowPositionFacingProperties facing = FollowPositionFacingProperties.None) { e.AddOrReplaceComponent(new Murder.Components.FollowPositionComponent(entityId, initialPosition, facing), MurderComponentTypes.FollowPosition); return e; }
        public static bool RemoveFollowPosition(this Entity e) => e.RemoveComponent(MurderComponentTypes.FollowPosition);
        public static bool RemoveForceAnimationOnChance(this Entity e) => e.RemoveComponent(MurderComponentTypes.ForceAnimationOnChance);
        public static bool HasFreeMovement(this Entity e) => e.HasComponent(MurderComponentTypes.FreeMovement);
        public static Murder.Components.FreeMovementComponent? TryGetFreeMovement(this Entity e) => e.HasComponent(MurderComponentTypes.FreeMovement) ? e.GetComponent<Murder.Components.FreeMovementComponent>(MurderComponentTypes.FreeMovement) : null;
        [OverloadResolutionPriority(1)] public static Entity SetFreeMovement(this Entity e, Murder.Components.FreeMovementComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FreeMovement); return e; }
        public static Entity SetFreeMovement(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.FreeMovementComponent(), MurderComponentTypes.FreeMovement); return e; }
        public static Entity SetFreeMovement(this Entity e, FreeMovementFlags flags) { e.AddOrReplaceComponent(new Murder.Components.FreeMovementComponent(flags), MurderComponentTypes.FreeMovement); return e; }
        public static bool RemoveFreeMovement(this Entity e) => e.RemoveComponent(MurderComponentTypes.FreeMovement);
        public static Murder.Components.FreezeWorldComponent GetFreezeWorld(this Entity e) => e.GetComponent<Murder.Components.FreezeWorldComponent>(MurderComponentTypes.FreezeWorld);
        [OverloadResolutionPriority(1)] public static Entity SetFreezeWorld(this Entity e, Murder.Components.FreezeWorldComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.FreezeWorld); return e; }
        public static Entity SetFreezeWorld(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.FreezeWorldComponent(), MurderComponentTypes.FreezeWorld); return e; }
        public static Entity SetFreezeWorld(this Entity e, float startTime, bool showUi) { e.AddOrReplaceComponent(new Murder.Components.FreezeWorldComponent(startTime, showUi), MurderComponentTypes.FreezeWorld); return e; }
        public static Entity SetFreezeWorld(this Entity e, float startTime, int count, bool showUi = false) { e.AddOrReplaceComponent(new Murder.Components.FreezeWorldComponent(startTime, count, showUi), MurderComponentTypes.FreezeWorld); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetFriction(this Entity e, Murder.Components.FrictionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Friction); return e; }
        public static Entity SetFriction(this Entity e, float amount) { e.AddOrReplaceComponent(new Murder.Components.FrictionComponent(amount), MurderComponentTypes.Friction); return e; }
        public static bool RemoveFriction(this Entity e) => e.RemoveComponent(MurderComponentTypes.Friction);
        [OverloadResolutionPriority(1)] public static Entity SetGravityMultiplier(this Entity e, Murder.Components.GravityMultiplierComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.GravityMultiplier); return e; }
        public static Entity SetGravityMultiplier(this Entity e, float multiply) { e.AddOrReplaceComponent(new Murder.Components.GravityMultiplierComponent(multiply), MurderComponentTypes.GravityMultiplier); return e; }
        public static bool RemoveGravityMultiplier(this Entity e) => e.RemoveComponent(MurderComponentTypes.GravityMultiplier);
        [OverloadResolutionPriority(1)] public static Entity SetHighlightSprite(this Entity e, Murder.Components.HighlightSpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.HighlightSprite); return e; }
        public static Entity SetHighlightSprite(this Entity e, Color color) { e.AddOrReplaceComponent(new Murder.Components.HighlightSpriteComponent(color), MurderComponentTypes.HighlightSprite); return e; }
        public static bool RemoveHighlightSprite(this Entity e) => e.RemoveComponent(MurderComponentTypes.HighlightSprite);
        public static Murder.Components.IdTargetCollectionComponent GetIdTargetCollection(this Entity e) => e.GetComponent<Murder.Components.IdTargetCollectionComponent>(MurderComponentTypes.IdTargetCollection);
        public static Murder.Components.IdTargetCollectionComponent? TryGetIdTargetCollection(this Entity e) => e.HasComponent(MurderComponentTypes.IdTargetCollection) ? e.GetComponent<Murder.Components.IdTargetCollectionComponent>(MurderComponentTypes.IdTargetCollection) : null;
        [OverloadResolutionPriority(1)] public static Entity SetIdTargetCollection(this Entity e, Murder.Components.IdTargetCollectionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.IdTargetCollection); return e; }
        public static Entity SetIdTargetCollection(this Entity e, ImmutableDictionary<string, int> targets) { e.AddOrReplaceComponent(new Murder.Components.IdTargetCollectionComponent(targets), MurderComponentTypes.IdTargetCollection); return e; }
        public static Murder.Components.IdTargetComponent GetIdTarget(this Entity e) => e.GetComponent<Murder.Components.IdTargetComponent>(MurderComponentTypes.IdTarget);
        public static bool HasIdTarget(this Entity e) => e.HasComponent(MurderComponentTypes.IdTarget);
        public static Murder.Components.IdTargetComponent? TryGetIdTarget(this Entity e) => e.HasComponent(MurderComponentTypes.IdTarget) ? e.GetComponent<Murder.Components.IdTargetComponent>(MurderComponentTypes.IdTarget) : null;
        [OverloadResolutionPriority(1)] public static Entity SetIdTarget(this Entity e, Murder.Components.IdTargetComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.IdTarget); return e; }
        public static Entity SetIdTarget(this Entity e, int target) { e.AddOrReplaceComponent(new Murder.Components.IdTargetComponent(target), MurderComponentTypes.IdTarget); return e; }
        public static bool RemoveIdTarget(this Entity e) => e.RemoveComponent(MurderComponentTypes.IdTarget);
        public static Murder.Components.IgnoreTriggersUntilComponent GetIgnoreTriggersUntil(this Entity e) => e.GetComponent<Murder.Components.IgnoreTriggersUntilComponent>(MurderComponentTypes.IgnoreTriggersUntil);
        [OverloadResolutionPriority(1)] public static Entity SetIgnoreTriggersUntil(this Entity e, Murder.Components.IgnoreTriggersUntilComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.IgnoreTriggersUntil); return e; }
        public static Entity SetIgnoreTriggersUntil(this Entity e, float until) { e.AddOrReplaceComponent(new Murder.Components.IgnoreTriggersUntilComponent(until), MurderComponentTypes.IgnoreTriggersUntil); return e; }
        public static bool RemoveIgnoreTriggersUntil(this Entity e) => e.RemoveComponent(MurderComponentTypes.IgnoreTriggersUntil);
        public static bool HasIgnoreUntil(this Entity e) => e.HasComponent(MurderComponentTypes.IgnoreUntil);
        public static Murder.Components.IgnoreUntilComponent? TryGetIgnoreUntil(this Entity e) => e.HasComponent(MurderComponentTypes.IgnoreUntil) ? e.GetComponent<Murder.Components.IgnoreUntilComponent>(MurderComponentTypes.IgnoreUntil) : null;
        [OverloadResolutionPriority(1)] public static Entity SetIgnoreUntil(this Entity e, Murder.Components.IgnoreUntilComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.IgnoreUntil); return e; }
        public static Entity SetIgnoreUntil(this Entity e, float until, bool allowInteract = false) { e.AddOrReplaceComponent(new Murder.Components.IgnoreUntilComponent(until, allowInteract), MurderComponentTypes.IgnoreUntil); return e; }
        public static Murder.Components.ImmediatelyApplyEffectsComponent GetImmediatelyApplyEffects(this Entity e) => e.GetComponent<Murder.Components.ImmediatelyApplyEffectsComponent>(MurderComponentTypes.ImmediatelyApplyEffects);
        [OverloadResolutionPriority(1)] public static Entity SetImmediatelyApplyEffects(this Entity e, Murder.Components.ImmediatelyApplyEffectsComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.ImmediatelyApplyEffects); return e; }
        public static Entity SetImmediatelyApplyEffects(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.ImmediatelyApplyEffectsComponent(), MurderComponentTypes.ImmediatelyApplyEffects); return e; }
        public static bool RemoveImmediatelyApplyEffects(this Entity e) => e.RemoveComponent(MurderComponentTypes.ImmediatelyApplyEffects);
        public static bool HasInCamera(this Entity e) => e.HasComponent(MurderComponentTypes.InCamera);
        [OverloadResolutionPriority(1)] public static Entity SetInCamera(this Entity e, Murder.Components.InCameraComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.InCamera); return e; }
        public static Entity SetInCamera(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.InCameraComponent(), MurderComponentTypes.InCamera); return e; }
        public static bool RemoveInCamera(this Entity e) => e.RemoveComponent(MurderComponentTypes.InCamera);
        [OverloadResolutionPriority(1)] public static Entity SetIndestructible(this Entity e, Murder.Components.IndestructibleComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Indestructible); return e; }
        public static Entity SetIndestructible(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.IndestructibleComponent(), MurderComponentTypes.Indestructible); return e; }
        public static bool RemoveIndestructible(this Entity e) => e.RemoveComponent(MurderComponentTypes.Indestructible);
        public static Murder.Components.InsideMovementModAreaComponent? TryGetInsideMovementModArea(this Entity e) => e.HasComponent(MurderComponentTypes.InsideMovementModArea) ? e.GetComponent<Murder.Components.InsideMovementModAreaComponent>(MurderComponentTypes.InsideMovementModArea) : null;
        [OverloadResolutionPriority(1)] public static Entity SetInsideMovementModArea(this Entity e, Murder.Components.InsideMovementModAreaComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.InsideMovementModArea); return e; }
        public static Entity SetInsideMovementModArea(this Entity e, AreaInfo area) { e.AddOrReplaceComponent(new Murder.Components.InsideMovementModAreaComponent(area), MurderComponentTypes.InsideMovementModArea); return e; }
        public static Entity SetInsideMovementModArea(this Entity e, ImmutableArray<AreaInfo> areas) { e.AddOrReplaceComponent(new Murder.Components.InsideMovementModAreaComponent(areas), MurderComponentTypes.InsideMovementModArea); return e; }
        public static bool RemoveInsideMovementModArea(this Entity e) => e.RemoveComponent(MurderComponentTypes.InsideMovementModArea);
        public static Murder.Components.InstanceToEntityLookupComponent GetInstanceToEntityLookup(this Entity e) => e.GetComponent<Murder.Components.InstanceToEntityLookupComponent>(MurderComponentTypes.InstanceToEntityLookup);
        public static Murder.Components.InteractOnCollisionComponent GetInteractOnCollision(this Entity e) => e.GetComponent<Murder.Components.InteractOnCollisionComponent>(MurderComponentTypes.InteractOnCollision);
        public static Murder.Components.InteractOnRuleMatchComponent? TryGetInteractOnRuleMatch(this Entity e) => e.HasComponent(MurderComponentTypes.InteractOnRuleMatch) ? e.GetComponent<Murder.Components.InteractOnRuleMatchComponent>(MurderComponentTypes.InteractOnRuleMatch) : null;
        [OverloadResolutionPriority(1)] public static Entity SetInteractOnRuleMatch(this Entity e, Murder.Components.InteractOnRuleMatchComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.InteractOnRuleMatch); return e; }
        public static Entity SetInteractOnRuleMatch(this Entity e, ImmutableArray<CriterionNode> requirements) { e.AddOrReplaceComponent(new Murder.Components.InteractOnRuleMatchComponent(requirements), MurderComponentTypes.InteractOnRuleMatch); return e; }
        public static bool RemoveInteractOnRuleMatch(this Entity e) => e.RemoveComponent(MurderComponentTypes.InteractOnRuleMatch);
        public static bool HasInteractor(this Entity e) => e.HasComponent(MurderComponentTypes.Interactor);
        [OverloadResolutionPriority(1)] public static Entity SetInvisible(this Entity e, Murder.Components.InvisibleComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Invisible); return e; }
        public static Entity SetInvisible(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.InvisibleComponent(), MurderComponentTypes.Invisible); return e; }
        public static bool RemoveInvisible(this Entity e) => e.RemoveComponent(MurderComponentTypes.Invisible);
        public static Murder.Components.LineComponent GetLine(this Entity e) => e.GetComponent<Murder.Components.LineComponent>(MurderComponentTypes.Line);
        public static bool HasLine(this Entity e) => e.HasComponent(MurderComponentTypes.Line);
        [OverloadResolutionPriority(1)] public static Entity SetLine(this Entity e, Murder.Components.LineComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Line); return e; }
        public static Entity SetLine(this Entity e, Murder.Core.Dialogs.Line line, float start) { e.AddOrReplaceComponent(new Murder.Components.LineComponent(line, start), MurderComponentTypes.Line); return e; }
        public static bool RemoveLine(this Entity e) => e.RemoveComponent(MurderComponentTypes.Line);
        public static Murder.Components.MoveToComponent GetMoveTo(this Entity e) => e.GetComponent<Murder.Components.MoveToComponent>(MurderComponentTypes.MoveTo);
        public static bool HasMoveTo(this Entity e) => e.HasComponent(MurderComponentTypes.MoveTo);
        public static Murder.Components.MoveToComponent? TryGetMoveTo(this Entity e) => e.HasComponent(MurderComponentTypes.MoveTo) ? e.GetComponent<Murder.Components.MoveToComponent>(MurderComponentTypes.MoveTo) : null;
        [OverloadResolutionPriority(1)] public static Entity SetMoveTo(this Entity e, Murder.Components.MoveToComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.MoveTo); return e; }
        public static Entity SetMoveTo(this Entity e, Vector2 target, float minDistance = 4, float slowDownDistance = 12) { e.AddOrReplaceComponent(new Murder.Components.MoveToComponent(target, minDistance, slowDownDistance), MurderComponentTypes.MoveTo); return e; }
        public static bool RemoveMoveTo(this Entity e) => e.RemoveComponent(MurderComponentTypes.MoveTo);
        [OverloadResolutionPriority(1)] public static Entity SetMoveToMaxTime(this Entity e, Murder.Components.MoveToMaxTimeComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.MoveToMaxTime); return e; }
        public static Entity SetMoveToMaxTime(this Entity e, float removeAt) { e.AddOrReplaceComponent(new Murder.Components.MoveToMaxTimeComponent(removeAt), MurderComponentTypes.MoveToMaxTime); return e; }
        public static Murder.Components.MoveToPerfectComponent GetMoveToPerfect(this Entity e) => e.GetComponent<Murder.Components.MoveToPerfectComponent>(MurderComponentTypes.MoveToPerfect);
        public static bool HasMoveToPerfect(this Entity e) => e.HasComponent(MurderComponentTypes.MoveToPerfect);
        [OverloadResolutionPriority(1)] public static Entity SetMoveToPerfect(this Entity e, Murder.Components.MoveToPerfectComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.MoveToPerfect); return e; }
        public static Entity SetMoveToPerfect(this Entity e, Vector2 target, float time, EaseKind ease = EaseKind.Linear, MoveToPerfectSettings settings = MoveToPerfectSettings.None) { e.AddOrReplaceComponent(new Murder.Components.MoveToPerfectComponent(target, time, ease, settings), MurderComponentTypes.MoveToPerfect); return e; }
        public static Entity SetMoveToPerfect(this Entity e, Vector2 target, Vector2? startPosition, float startTime, float duration, EaseKind ease, MoveToPerfectSettings settings = MoveToPerfectSettings.None) { e.AddOrReplaceComponent(new Murder.Components.MoveToPerfectComponent(target, startPosition, startTime, duration, ease, settings), MurderComponentTypes.MoveToPerfect); return e; }
        public static bool RemoveMoveToPerfect(this Entity e) => e.RemoveComponent(MurderComponentTypes.MoveToPerfect);
        public static Murder.Components.MoveToTargetComponent GetMoveToTarget(this Entity e) => e.GetComponent<Murder.Components.MoveToTargetComponent>(MurderComponentTypes.MoveToTarget);
        [OverloadResolutionPriority(1)] public static Entity SetMoveToTarget(this Entity e, Murder.Components.MoveToTargetComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.MoveToTarget); return e; }
        public static Entity SetMoveToTarget(this Entity e, int target, float minDistance, float slowDownDistance) { e.AddOrReplaceComponent(new Murder.Components.MoveToTargetComponent(target, minDistance, slowDownDistance), MurderComponentTypes.MoveToTarget); return e; }
        public static Entity SetMoveToTarget(this Entity e, int target, float minDistance, float slowDownDistance, Vector2 offset) { e.AddOrReplaceComponent(new Murder.Components.MoveToTargetComponent(target, minDistance, slowDownDistance, offset), MurderComponentTypes.MoveToTarget); return e; }
        public static bool RemoveMoveToTarget(this Entity e) => e.RemoveComponent(MurderComponentTypes.MoveToTarget);
        public static bool RemoveMuteEvents(this Entity e) => e.RemoveComponent(MurderComponentTypes.MuteEvents);
        public static Entity WithName(this Entity e, Murder.Components.NameComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Name); return e; }
        public static Murder.Components.OnEnterOnExitComponent GetOnEnterOnExit(this Entity e) => e.GetComponent<Murder.Components.OnEnterOnExitComponent>(MurderComponentTypes.OnEnterOnExit);
        public static Murder.Components.OnEnterOnExitComponent? TryGetOnEnterOnExit(this Entity e) => e.HasComponent(MurderComponentTypes.OnEnterOnExit) ? e.GetComponent<Murder.Components.OnEnterOnExitComponent>(MurderComponentTypes.OnEnterOnExit) : null;
        [OverloadResolutionPriority(1)] public static Entity SetOnEnterOnExit(this Entity e, Murder.Components.OnEnterOnExitComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.OnEnterOnExit); return e; }
        public static Entity SetOnEnterOnExit(this Entity e, IInteractiveComponent onEnter, IInteractiveComponent onExit) { e.AddOrReplaceComponent(new Murder.Components.OnEnterOnExitComponent(onEnter, onExit), MurderComponentTypes.OnEnterOnExit); return e; }
        public static bool RemoveOnEnterOnExit(this Entity e) => e.RemoveComponent(MurderComponentTypes.OnEnterOnExit);
        public static Murder.Components.OnlyApplyOnRuleComponent? TryGetOnlyApplyOnRule(this Entity e) => e.HasComponent(MurderComponentTypes.OnlyApplyOnRule) ? e.GetComponent<Murder.Components.OnlyApplyOnRuleComponent>(MurderComponentTypes.OnlyApplyOnRule) : null;
        public static bool HasOnlyApplyToTarget(this Entity e) => e.HasComponent(MurderComponentTypes.OnlyApplyToTarget);
        public static Murder.Components.OnlyTriggerInteractionOnComponent GetOnlyTriggerInteractionOn(this Entity e) => e.GetComponent<Murder.Components.OnlyTriggerInteractionOnComponent>(MurderComponentTypes.OnlyTriggerInteractionOn);
        public static Murder.Components.OnlyTriggerInteractionOnComponent? TryGetOnlyTriggerInteractionOn(this Entity e) => e.HasComponent(MurderComponentTypes.OnlyTriggerInteractionOn) ? e.GetComponent<Murder.Components.OnlyTriggerInteractionOnComponent>(MurderComponentTypes.OnlyTriggerInteractionOn) : null;
        [OverloadResolutionPriority(1)] public static Entity SetOnlyTriggerInteractionOn(this Entity e, Murder.Components.OnlyTriggerInteractionOnComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.OnlyTriggerInteractionOn); return e; }
        public static Entity SetOnlyTriggerInteractionOn(this Entity e, ImmutableArray<CriterionNode> conditions, IInteractiveComponent? onFailure = null) { e.AddOrReplaceComponent(new Murder.Components.OnlyTriggerInteractionOnComponent(conditions, onFailure), MurderComponentTypes.OnlyTriggerInteractionOn); return e; }
        public static Murder.Components.OverrideAgentSpeedComponent? TryGetOverrideAgentSpeed(this Entity e) => e.HasComponent(MurderComponentTypes.OverrideAgentSpeed) ? e.GetComponent<Murder.Components.OverrideAgentSpeedComponent>(MurderComponentTypes.OverrideAgentSpeed) : null;
        [OverloadResolutionPriority(1)] public static Entity SetOverrideAgentSpeed(this Entity e, Murder.Components.OverrideAgentSpeedComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.OverrideAgentSpeed); return e; }
        public static Entity SetOverrideAgentSpeed(this Entity e, float maxSpeed) { e.AddOrReplaceComponent(new Murder.Components.OverrideAgentSpeedComponent(maxSpeed), MurderComponentTypes.OverrideAgentSpeed); return e; }
        public static Entity SetOverrideAgentSpeed(this Entity e, float maxSpeed, float acceleration) { e.AddOrReplaceComponent(new Murder.Components.OverrideAgentSpeedComponent(maxSpeed, acceleration), MurderComponentTypes.OverrideAgentSpeed); return e; }
        public static bool RemoveOverrideAgentSpeed(this Entity e) => e.RemoveComponent(MurderComponentTypes.OverrideAgentSpeed);
        public static Murder.Components.OverrideReflectionComponent? TryGetOverrideReflection(this Entity e) => e.HasComponent(MurderComponentTypes.OverrideReflection) ? e.GetComponent<Murder.Components.OverrideReflectionComponent>(MurderComponentTypes.OverrideReflection) : null;
        [OverloadResolutionPriority(1)] public static Entity SetOverrideReflection(this Entity e, Murder.Components.OverrideReflectionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.OverrideReflection); return e; }
        public static Entity SetOverrideReflection(this Entity e, Vector2 offset) { e.AddOrReplaceComponent(new Murder.Components.OverrideReflectionComponent(offset), MurderComponentTypes.OverrideReflection); return e; }
        public static bool RemoveOverrideReflection(this Entity e) => e.RemoveComponent(MurderComponentTypes.OverrideReflection);
        public static Murder.Components.OverrideSituationComponent? TryGetOverrideSituation(this Entity e) => e.HasComponent(MurderComponentTypes.OverrideSituation) ? e.GetComponent<Murder.Components.OverrideSituationComponent>(MurderComponentTypes.OverrideSituation) : null;
        [OverloadResolutionPriority(1)] public static Entity SetOverrideSituation(this Entity e, Murder.Components.OverrideSituationComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.OverrideSituation); return e; }
        public static Entity SetOverrideSituation(this Entity e, SituationOrigin origin, SituationComponent situation) { e.AddOrReplaceComponent(new Murder.Components.OverrideSituationComponent(origin, situation), MurderComponentTypes.OverrideSituation); return e; }
        public static Entity SetOverrideSituation(this Entity e, ImmutableArray<(SituationOrigin Origin, SituationComponent Situation)> stack) { e.AddOrReplaceComponent(new Murder.Components.OverrideSituationComponent(stack), MurderComponentTypes.OverrideSituation); return e; }
        public static bool RemoveOverrideSituation(this Entity e) => e.RemoveComponent(MurderComponentTypes.OverrideSituation);
        public static Murder.Components.OverrideSpriteFacingComponent? TryGetOverrideSpriteFacing(this Entity e) => e.HasComponent(MurderComponentTypes.OverrideSpriteFacing) ? e.GetComponent<Murder.Components.OverrideSpriteFacingComponent>(MurderComponentTypes.OverrideSpriteFacing) : null;
        [OverloadResolutionPriority(1)] public static Entity SetOverrideYOffset(this Entity e, Murder.Components.OverrideYOffsetComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.OverrideYOffset); return e; }
        public static Entity SetOverrideYOffset(this Entity e, float yOffset) { e.AddOrReplaceComponent(new Murder.Components.OverrideYOffsetComponent(yOffset), MurderComponentTypes.OverrideYOffset); return e; }
        public static bool RemoveOverrideYOffset(this Entity e) => e.RemoveComponent(MurderComponentTypes.OverrideYOffset);
        [OverloadResolutionPriority(1)] public static Entity SetParticleSystemAngle(this Entity e, Murder.Components.ParticleSystemAngleComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.ParticleSystemAngle); return e; }
        public static Entity SetParticleSystemAngle(this Entity e, float angle) { e.AddOrReplaceComponent(new Murder.Components.ParticleSystemAngleComponent(angle), MurderComponentTypes.ParticleSystemAngle); return e; }
        public static bool HasParticleSystem(this Entity e) => e.HasComponent(MurderComponentTypes.ParticleSystem);
        public static Murder.Components.ParticleSystemComponent? TryGetParticleSystem(this Entity e) => e.HasComponent(MurderComponentTypes.ParticleSystem) ? e.GetComponent<Murder.Components.ParticleSystemComponent>(MurderComponentTypes.ParticleSystem) : null;
        [OverloadResolutionPriority(1)] public static Entity SetParticleSystem(this Entity e, Murder.Components.ParticleSystemComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.ParticleSystem); return e; }
        public static Entity SetParticleSystem(this Entity e, Guid asset, bool destroyWhenEmpty = true) { e.AddOrReplaceComponent(new Murder.Components.ParticleSystemComponent(asset, destroyWhenEmpty), MurderComponentTypes.ParticleSystem); return e; }
        public static bool RemoveParticleSystem(this Entity e) => e.RemoveComponent(MurderComponentTypes.ParticleSystem);
        public static bool HasPathfind(this Entity e) => e.HasComponent(MurderComponentTypes.Pathfind);
        public static Murder.Components.PathfindComponent? TryGetPathfind(this Entity e) => e.HasComponent(MurderComponentTypes.Pathfind) ? e.GetComponent<Murder.Components.PathfindComponent>(MurderComponentTypes.Pathfind) : null;
        [OverloadResolutionPriority(1)] public static Entity SetPathfind(this Entity e, Murder.Components.PathfindComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Pathfind); return e; }
        public static Entity SetPathfind(this Entity e, Vector2 end, PathfindAlgorithmKind algorithm = default) { e.AddOrReplaceComponent(new Murder.Components.PathfindComponent(end, algorithm), MurderComponentTypes.Pathfind); return e; }
        public static Entity SetPathfind(this Entity e, Point end, PathfindAlgorithmKind algorithm = default) { e.AddOrReplaceComponent(new Murder.Components.PathfindComponent(end, algorithm), MurderComponentTypes.Pathfind); return e; }
        public static bool RemovePathfind(this Entity e) => e.RemoveComponent(MurderComponentTypes.Pathfind);
        public static bool RemovePathfindStatus(this Entity e) => e.RemoveComponent(MurderComponentTypes.PathfindStatus);
        public static bool HasPauseStateMachineUpdate(this Entity e) => e.HasComponent(MurderComponentTypes.PauseStateMachineUpdate);
        [OverloadResolutionPriority(1)] public static Entity SetPauseStateMachineUpdate(this Entity e, Murder.Components.PauseStateMachineUpdateComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.PauseStateMachineUpdate); return e; }
        public static Entity SetPauseStateMachineUpdate(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.PauseStateMachineUpdateComponent(), MurderComponentTypes.PauseStateMachineUpdate); return e; }
        public static bool RemovePauseStateMachineUpdate(this Entity e) => e.RemoveComponent(MurderComponentTypes.PauseStateMachineUpdate);
        public static Bang.Components.PositionComponent GetPosition(this Entity e) => e.GetComponent<Bang.Components.PositionComponent>(MurderComponentTypes.Position);
        public static bool HasPosition(this Entity e) => e.HasComponent(MurderComponentTypes.Position);
        public static Bang.Components.PositionComponent? TryGetPosition(this Entity e) => e.HasComponent(MurderComponentTypes.Position) ? e.GetComponent<Bang.Components.PositionComponent>(MurderComponentTypes.Position) : null;
        [OverloadResolutionPriority(1)] public static Entity SetPosition(this Entity e, Bang.Components.PositionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Position); return e; }
        public static Entity SetPosition(this Entity e, float x, float y) { e.AddOrReplaceComponent(new Bang.Components.PositionComponent(x, y), MurderComponentTypes.Position); return e; }
        public static Entity SetPosition(this Entity e, Vector2 v) { e.AddOrReplaceComponent(new Bang.Components.PositionComponent(v), MurderComponentTypes.Position); return e; }
        public static Murder.Components.PrefabRefComponent GetPrefabRef(this Entity e) => e.GetComponent<Murder.Components.PrefabRefComponent>(MurderComponentTypes.PrefabRef);
        public static Murder.Components.PrefabRefComponent? TryGetPrefabRef(this Entity e) => e.HasComponent(MurderComponentTypes.PrefabRef) ? e.GetComponent<Murder.Components.PrefabRefComponent>(MurderComponentTypes.PrefabRef) : null;
        public static Murder.Components.PreviouslyPlayedCutscenesComponent? TryGetPreviouslyPlayedCutscenes(this Entity e) => e.HasComponent(MurderComponentTypes.PreviouslyPlayedCutscenes) ? e.GetComponent<Murder.Components.PreviouslyPlayedCutscenesComponent>(MurderComponentTypes.PreviouslyPlayedCutscenes) : null;
        [OverloadResolutionPriority(1)] public static Entity SetPreviouslyPlayedCutscenes(this Entity e, Murder.Components.PreviouslyPlayedCutscenesComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.PreviouslyPlayedCutscenes); return e; }
        public static Entity SetPreviouslyPlayedCutscenes(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.PreviouslyPlayedCutscenesComponent(), MurderComponentTypes.PreviouslyPlayedCutscenes); return e; }
        public static Murder.Components.PushAwayComponent GetPushAway(this Entity e) => e.GetComponent<Murder.Components.PushAwayComponent>(MurderComponentTypes.PushAway);
        public static bool RemovePushAway(this Entity e) => e.RemoveComponent(MurderComponentTypes.PushAway);
        public static Murder.Components.ReflectionComponent GetReflection(this Entity e) => e.GetComponent<Murder.Components.ReflectionComponent>(MurderComponentTypes.Reflection);
        public static Murder.Components.Graphics.RenderedSpriteCacheComponent GetRenderedSpriteCache(this Entity e) => e.GetComponent<Murder.Components.Graphics.RenderedSpriteCacheComponent>(MurderComponentTypes.RenderedSpriteCache);
        public static Murder.Components.Graphics.RenderedSpriteCacheComponent? TryGetRenderedSpriteCache(this Entity e) => e.HasComponent(MurderComponentTypes.RenderedSpriteCache) ? e.GetComponent<Murder.Components.Graphics.RenderedSpriteCacheComponent>(MurderComponentTypes.RenderedSpriteCache) : null;
        [OverloadResolutionPriority(1)] public static Entity SetRotation(this Entity e, Murder.Components.RotationComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Rotation); return e; }
        public static Entity SetRotation(this Entity e, float rotation) { e.AddOrReplaceComponent(new Murder.Components.RotationComponent(rotation), MurderComponentTypes.Rotation); return e; }
        public static Murder.Components.RouteComponent GetRoute(this Entity e) => e.GetComponent<Murder.Components.RouteComponent>(MurderComponentTypes.Route);
        [OverloadResolutionPriority(1)] public static Entity SetRoute(this Entity e, Murder.Components.RouteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Route); return e; }
        public static Entity SetRoute(this Entity e, ImmutableDictionary<Point, Point> nodes, Point initial, Point target) { e.AddOrReplaceComponent(new Murder.Components.RouteComponent(nodes, initial, target), MurderComponentTypes.Route); return e; }
        public static bool RemoveRoute(this Entity e) => e.RemoveComponent(MurderComponentTypes.Route);
        [OverloadResolutionPriority(1)] public static Entity SetScale(this Entity e, Murder.Components.ScaleComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Scale); return e; }
        public static Entity SetScale(this Entity e, Vector2 scale) { e.AddOrReplaceComponent(new Murder.Components.ScaleComponent(scale), MurderComponentTypes.Scale); return e; }
        public static Entity SetScale(this Entity e, float x, float y) { e.AddOrReplaceComponent(new Murder.Components.ScaleComponent(x, y), MurderComponentTypes.Scale); return e; }
        public static bool RemoveScale(this Entity e) => e.RemoveComponent(MurderComponentTypes.Scale);
        public static Murder.Components.SituationComponent GetSituation(this Entity e) => e.GetComponent<Murder.Components.SituationComponent>(MurderComponentTypes.Situation);
        public static Murder.Components.SituationComponent? TryGetSituation(this Entity e) => e.HasComponent(MurderComponentTypes.Situation) ? e.GetComponent<Murder.Components.SituationComponent>(MurderComponentTypes.Situation) : null;
        [OverloadResolutionPriority(1)] public static Entity SetSituation(this Entity e, Murder.Components.SituationComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Situation); return e; }
        public static Entity SetSituation(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.SituationComponent(), MurderComponentTypes.Situation); return e; }
        public static Entity SetSituation(this Entity e, Guid character, string situation) { e.AddOrReplaceComponent(new Murder.Components.SituationComponent(character, situation), MurderComponentTypes.Situation); return e; }
        public static bool RemoveSituation(this Entity e) => e.RemoveComponent(MurderComponentTypes.Situation);
        [OverloadResolutionPriority(1)] public static Entity SetSoundEventPositionTracker(this Entity e, Murder.Components.SoundEventPositionTrackerComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.SoundEventPositionTracker); return e; }
        public static Entity SetSoundEventPositionTracker(this Entity e, SoundEventId sound) { e.AddOrReplaceComponent(new Murder.Components.SoundEventPositionTrackerComponent(sound), MurderComponentTypes.SoundEventPositionTracker); return e; }
        public static bool RemoveSoundEventPositionTracker(this Entity e) => e.RemoveComponent(MurderComponentTypes.SoundEventPositionTracker);
        public static Murder.Components.SpeakerComponent GetSpeaker(this Entity e) => e.GetComponent<Murder.Components.SpeakerComponent>(MurderComponentTypes.Speaker);
        public static Murder.Components.SpeakerComponent? TryGetSpeaker(this Entity e) => e.HasComponent(MurderComponentTypes.Speaker) ? e.GetComponent<Murder.Components.SpeakerComponent>(MurderComponentTypes.Speaker) : null;
        [OverloadResolutionPriority(1)] public static Entity SetSpeaker(this Entity e, Murder.Components.SpeakerComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Speaker); return e; }
        public static Entity SetSpeaker(this Entity e, Guid speaker) { e.AddOrReplaceComponent(new Murder.Components.SpeakerComponent(speaker), MurderComponentTypes.Speaker); return e; }
        public static bool RemoveSpeaker(this Entity e) => e.RemoveComponent(MurderComponentTypes.Speaker);
        public static Murder.Components.SpriteClippingRectComponent? TryGetSpriteClippingRect(this Entity e) => e.HasComponent(MurderComponentTypes.SpriteClippingRect) ? e.GetComponent<Murder.Components.SpriteClippingRectComponent>(MurderComponentTypes.SpriteClippingRect) : null;
        [OverloadResolutionPriority(1)] public static Entity SetSpriteClippingRect(this Entity e, Murder.Components.SpriteClippingRectComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.SpriteClippingRect); return e; }
        public static Entity SetSpriteClippingRect(this Entity e, float left, float up, float right, float down, SpriteClippingRectComponent.ClippingStyle style) { e.AddOrReplaceComponent(new Murder.Components.SpriteClippingRectComponent(left, up, right, down, style), MurderComponentTypes.SpriteClippingRect); return e; }
        public static bool RemoveSpriteClippingRect(this Entity e) => e.RemoveComponent(MurderComponentTypes.SpriteClippingRect);
        public static Murder.Components.SpriteComponent GetSprite(this Entity e) => e.GetComponent<Murder.Components.SpriteComponent>(MurderComponentTypes.Sprite);
        public static bool HasSprite(this Entity e) => e.HasComponent(MurderComponentTypes.Sprite);
        public static Murder.Components.SpriteComponent? TryGetSprite(this Entity e) => e.HasComponent(MurderComponentTypes.Sprite) ? e.GetComponent<Murder.Components.SpriteComponent>(MurderComponentTypes.Sprite) : null;
        [OverloadResolutionPriority(1)] public static Entity SetSprite(this Entity e, Murder.Components.SpriteComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Sprite); return e; }
        public static Entity SetSprite(this Entity e, Portrait portrait) { e.AddOrReplaceComponent(new Murder.Components.SpriteComponent(portrait), MurderComponentTypes.Sprite); return e; }
        public static Entity SetSprite(this Entity e, Guid guid) { e.AddOrReplaceComponent(new Murder.Components.SpriteComponent(guid), MurderComponentTypes.Sprite); return e; }
        public static Entity SetSprite(this Entity e, Guid guid, string animation) { e.AddOrReplaceComponent(new Murder.Components.SpriteComponent(guid, animation), MurderComponentTypes.Sprite); return e; }
        public static Entity SetSprite(this Entity e, Guid guid, Vector2 offset, ImmutableArray<string> animations, int ySortOffset = 0,
            bool rotateWithFacing = false, OutlineStyle highlightStyle = OutlineStyle.Full, int targetSpriteBatch = 0) { e.AddOrReplaceComponent(new Murder.Components.SpriteComponent(guid, offset, animations, ySortOffset, rotateWithFacing, highlightStyle, targetSpriteBatch), MurderComponentTypes.Sprite); return e; }
        public static bool RemoveSprite(this Entity e) => e.RemoveComponent(MurderComponentTypes.Sprite);
        public static Murder.Components.SpriteFacingComponent? TryGetSpriteFacing(this Entity e) => e.HasComponent(MurderComponentTypes.SpriteFacing) ? e.GetComponent<Murder.Components.SpriteFacingComponent>(MurderComponentTypes.SpriteFacing) : null;
        [OverloadResolutionPriority(1)] public static Entity SetSpriteFacing(this Entity e, Murder.Components.SpriteFacingComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.SpriteFacing); return e; }
        public static Entity SetSpriteFacing(this Entity e, ImmutableArray<string> facingInfo) { e.AddOrReplaceComponent(new Murder.Components.SpriteFacingComponent(facingInfo), MurderComponentTypes.SpriteFacing); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetSpriteFrame(this Entity e, Murder.Components.SpriteFrameComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.SpriteFrame); return e; }
        public static Entity SetSpriteFrame(this Entity e, string animation, int frame, float sorting) { e.AddOrReplaceComponent(new Murder.Components.SpriteFrameComponent(animation, frame, sorting), MurderComponentTypes.SpriteFrame); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetSpriteOffset(this Entity e, Murder.Components.SpriteOffsetComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.SpriteOffset); return e; }
        public static Entity SetSpriteOffset(this Entity e, float x, float y) { e.AddOrReplaceComponent(new Murder.Components.SpriteOffsetComponent(x, y), MurderComponentTypes.SpriteOffset); return e; }
        public static bool RemoveSpriteOffset(this Entity e) => e.RemoveComponent(MurderComponentTypes.SpriteOffset);
        [OverloadResolutionPriority(1)] public static Entity SetSquish(this Entity e, Murder.Components.SquishComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Squish); return e; }
        public static Entity SetSquish(this Entity e, EaseKind ease, float start, float time, float intensity) { e.AddOrReplaceComponent(new Murder.Components.SquishComponent(ease, start, time, intensity), MurderComponentTypes.Squish); return e; }
        public static Entity SetSquish(this Entity e, EaseKind easeIn, EaseKind easeOut, float start, float time, float intensity) { e.AddOrReplaceComponent(new Murder.Components.SquishComponent(easeIn, easeOut, start, time, intensity), MurderComponentTypes.Squish); return e; }
        public static bool RemoveSquish(this Entity e) => e.RemoveComponent(MurderComponentTypes.Squish);
        [OverloadResolutionPriority(1)] public static Entity SetStateWatcher(this Entity e, Murder.Components.StateWatcherComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.StateWatcher); return e; }
        public static Entity SetStateWatcher(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.StateWatcherComponent(), MurderComponentTypes.StateWatcher); return e; }
        [OverloadResolutionPriority(1)] public static Entity SetStrafing(this Entity e, Murder.Components.StrafingComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Strafing); return e; }
        public static Entity SetStrafing(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.StrafingComponent(), MurderComponentTypes.Strafing); return e; }
        public static bool RemoveStrafing(this Entity e) => e.RemoveComponent(MurderComponentTypes.Strafing);
        public static Murder.Components.TextureComponent? TryGetTexture(this Entity e) => e.HasComponent(MurderComponentTypes.Texture) ? e.GetComponent<Murder.Components.TextureComponent>(MurderComponentTypes.Texture) : null;
        public static Murder.Components.ThreeSliceComponent GetThreeSlice(this Entity e) => e.GetComponent<Murder.Components.ThreeSliceComponent>(MurderComponentTypes.ThreeSlice);
        public static Murder.Components.TileGridComponent GetTileGrid(this Entity e) => e.GetComponent<Murder.Components.TileGridComponent>(MurderComponentTypes.TileGrid);
        [OverloadResolutionPriority(1)] public static Entity SetTimeScale(this Entity e, Murder.Components.TimeScaleComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.TimeScale); return e; }
        public static Entity SetTimeScale(this Entity e, float value) { e.AddOrReplaceComponent(new Murder.Components.TimeScaleComponent(value), MurderComponentTypes.TimeScale); return e; }
        public static bool RemoveTimeScale(this Entity e) => e.RemoveComponent(MurderComponentTypes.TimeScale);
        [OverloadResolutionPriority(1)] public static Entity SetTint(this Entity e, Murder.Components.TintComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Tint); return e; }
        public static Entity SetTint(this Entity e, Color color) { e.AddOrReplaceComponent(new Murder.Components.TintComponent(color), MurderComponentTypes.Tint); return e; }
        public static bool RemoveTint(this Entity e) => e.RemoveComponent(MurderComponentTypes.Tint);
        public static Murder.Components.TrackDistanceWithParameterComponent GetTrackDistanceWithParameter(this Entity e) => e.GetComponent<Murder.Components.TrackDistanceWithParameterComponent>(MurderComponentTypes.TrackDistanceWithParameter);
        [OverloadResolutionPriority(1)] public static Entity SetTween(this Entity e, Murder.Components.TweenComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Tween); return e; }
        public static Entity SetTween(this Entity e, float startTime, float endTime) { e.AddOrReplaceComponent(new Murder.Components.TweenComponent(startTime, endTime), MurderComponentTypes.Tween); return e; }
        public static Murder.Components.VelocityComponent GetVelocity(this Entity e) => e.GetComponent<Murder.Components.VelocityComponent>(MurderComponentTypes.Velocity);
        public static bool HasVelocity(this Entity e) => e.HasComponent(MurderComponentTypes.Velocity);
        public static Murder.Components.VelocityComponent? TryGetVelocity(this Entity e) => e.HasComponent(MurderComponentTypes.Velocity) ? e.GetComponent<Murder.Components.VelocityComponent>(MurderComponentTypes.Velocity) : null;
        [OverloadResolutionPriority(1)] public static Entity SetVelocity(this Entity e, Murder.Components.VelocityComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.Velocity); return e; }
        public static Entity SetVelocity(this Entity e) { e.AddOrReplaceComponent(new Murder.Components.VelocityComponent(), MurderComponentTypes.Velocity); return e; }
        public static Entity SetVelocity(this Entity e, Vector2 velocity) { e.AddOrReplaceComponent(new Murder.Components.VelocityComponent(velocity), MurderComponentTypes.Velocity); return e; }
        public static Entity SetVelocity(this Entity e, float x, float y) { e.AddOrReplaceComponent(new Murder.Components.VelocityComponent(x, y), MurderComponentTypes.Velocity); return e; }
        public static bool RemoveVelocity(this Entity e) => e.RemoveComponent(MurderComponentTypes.Velocity);
        public static Murder.Components.VerticalPositionComponent GetVerticalPosition(this Entity e) => e.GetComponent<Murder.Components.VerticalPositionComponent>(MurderComponentTypes.VerticalPosition);
        public static bool HasVerticalPosition(this Entity e) => e.HasComponent(MurderComponentTypes.VerticalPosition);
        public static Murder.Components.VerticalPositionComponent? TryGetVerticalPosition(this Entity e) => e.HasComponent(MurderComponentTypes.VerticalPosition) ? e.GetComponent<Murder.Components.VerticalPositionComponent>(MurderComponentTypes.VerticalPosition) : null;
        [OverloadResolutionPriority(1)] public static Entity SetVerticalPosition(this Entity e, Murder.Components.VerticalPositionComponent component) { e.AddOrReplaceComponent(component, MurderComponentTypes.VerticalPosition); return e; }
        public static Entity SetVerticalPosition(this Entity e, float z, float zVelocity = 0, bool hasGravity = true) { e.AddOrReplaceComponent(new Murder.Components.VerticalPositionComponent(z, zVelocity, hasGravity), MurderComponentTypes.VerticalPosition); return e; }
        public static bool RemoveVerticalPosition(this Entity e) => e.RemoveComponent(MurderComponentTypes.VerticalPosition);
        public static void SendAnimationEventMessage(this Entity e, Murder.Core.Graphics.AnimationEventMessage message) => e.SendMessage(MurderMessageTypes.AnimationEventMessage, message);
        public static void SendAnimationEventMessage(this Entity e) => e.SendMessage(MurderMessageTypes.AnimationEventMessage, new Murder.Core.Graphics.AnimationEventMessage());
        public static void SendAnimationEventMessage(this Entity e, string @event) => e.SendMessage(MurderMessageTypes.AnimationEventMessage, new Murder.Core.Graphics.AnimationEventMessage(@event));
        public static void SendFatalDamageMessage(this Entity e, Murder.Messages.FatalDamageMessage message) => e.SendMessage(MurderMessageTypes.FatalDamageMessage, message);
        public static void SendFatalDamageMessage(this Entity e) => e.SendMessage(MurderMessageTypes.FatalDamageMessage, new Murder.Messages.FatalDamageMessage());
        public static void SendFatalDamageMessage(this Entity e, FatalDamageFlags flags) => e.SendMessage(MurderMessageTypes.FatalDamageMessage, new Murder.Messages.FatalDamageMessage(flags));
        public static void SendFatalDamageMessage(this Entity e, int fromId, FatalDamageFlags flags = FatalDamageFlags.None) => e.SendMessage(MurderMessageTypes.FatalDamageMessage, new Murder.Messages.FatalDamageMessage(fromId, flags));
        public static bool HasInteractMessage(this Entity e) => e.HasMessage(MurderMessageTypes.InteractMessage);
        public static void SendInteractMessage(this Entity e, Murder.Messages.InteractMessage message) => e.SendMessage(MurderMessageTypes.InteractMessage, message);
        public static void SendInteractMessage(this Entity e) => e.SendMessage(MurderMessageTypes.InteractMessage, new Murder.Messages.InteractMessage());
        public static void SendInteractMessage(this Entity e, Entity? interactor) => e.SendMessage(MurderMessageTypes.InteractMessage, new Murder.Messages.InteractMessage(interactor));
        public static void SendNextDialogMessage(this Entity e, Murder.Messages.NextDialogMessage message) => e.SendMessage(MurderMessageTypes.NextDialogMessage, message);
        public static void SendNextDialogMessage(this Entity e) => e.SendMessage(MurderMessageTypes.NextDialogMessage, new Murder.Messages.NextDialogMessage());
        public static void SendOnCollisionMessage(this Entity e, Murder.Messages.Physics.OnCollisionMessage message) => e.SendMessage(MurderMessageTypes.OnCollisionMessage, message);
        public static void SendOnCollisionMessage(this Entity e) => e.SendMessage(MurderMessageTypes.OnCollisionMessage, new Murder.Messages.Physics.OnCollisionMessage());
        public static void SendOnCollisionMessage(this Entity e, int entityId, CollisionDirection movement = CollisionDirection.Enter) => e.SendMessage(MurderMessageTypes.OnCollisionMessage, new Murder.Messages.Physics.OnCollisionMessage(entityId, movement));
        public static void SendOnExitMessage(this Entity e, Murder.Messages.Physics.OnExitMessage message) => e.SendMessage(MurderMessageTypes.OnExitMessage, message);
        public static void SendOnExitMessage(this Entity e) => e.SendMessage(MurderMessageTypes.OnExitMessage, new Murder.Messages.Physics.OnExitMessage());
        public static bool HasPathNotPossibleMessage(this Entity e) => e.HasMessage(MurderMessageTypes.PathNotPossibleMessage);
        public static void SendPickChoiceMessage(this Entity e, Murder.Messages.PickChoiceMessage message) => e.SendMessage(MurderMessageTypes.PickChoiceMessage, message);
        public static void SendPickChoiceMessage(this Entity e) => e.SendMessage(MurderMessageTypes.PickChoiceMessage, new Murder.Messages.PickChoiceMessage());
        public static void SendPickChoiceMessage(this Entity e, int choice) => e.SendMessage(MurderMessageTypes.PickChoiceMessage, new Murder.Messages.PickChoiceMessage(choice));
        public static void SendPickChoiceMessage(this Entity e, bool cancel) => e.SendMessage(MurderMessageTypes.PickChoiceMessage, new Murder.Messages.PickChoiceMessage(cancel));
        public static void SendRevertMessage(this Entity e, Murder.Messages.RevertMessage message) => e.SendMessage(MurderMessageTypes.RevertMessage, message);
        public static void SendRevertMessage(this Entity e) => e.SendMessage(MurderMessageTypes.RevertMessage, new Murder.Messages.RevertMessage());
    }
}

namespace Bang
{
    public static class MurderWorldExtensions
    {
        public static Entity GetUniqueEntityCameraFollow(this World w) => w.GetUniqueEntity<Murder.Components.CameraFollowComponent>(MurderComponentTypes.CameraFollow);
        public static Entity? TryGetUniqueEntityCameraFollow(this World w) => w.TryGetUniqueEntity<Murder.Components.CameraFollowComponent>(MurderComponentTypes.CameraFollow);
        public static Murder.Components.ChoiceComponent? TryGetUniqueChoice(this World w) => w.TryGetUnique<Murder.Components.ChoiceComponent>(MurderComponentTypes.Choice);
        public static Entity? TryGetUniqueEntityChoice(this World w) => w.TryGetUniqueEntity<Murder.Components.ChoiceComponent>(MurderComponentTypes.Choice);
        public static Murder.Components.CustomFadeScreenStyleComponent? TryGetUniqueCustomFadeScreenStyle(this World w) => w.TryGetUnique<Murder.Components.CustomFadeScreenStyleComponent>(MurderComponentTypes.CustomFadeScreenStyle);
        public static Murder.Components.DisableSceneTransitionEffectsComponent? TryGetUniqueDisableSceneTransitionEffects(this World w) => w.TryGetUnique<Murder.Components.DisableSceneTransitionEffectsComponent>(MurderComponentTypes.DisableSceneTransitionEffects);
        public static Entity? TryGetUniqueEntityDisableSceneTransitionEffects(this World w) => w.TryGetUniqueEntity<Murder.Components.DisableSceneTransitionEffectsComponent>(MurderComponentTypes.DisableSceneTransitionEffects);
        public static Murder.Components.FreezeWorldComponent? TryGetUniqueFreezeWorld(this World w) => w.TryGetUnique<Murder.Components.FreezeWorldComponent>(MurderComponentTypes.FreezeWorld);
        public static Entity? TryGetUniqueEntityFreezeWorld(this World w) => w.TryGetUniqueEntity<Murder.Components.FreezeWorldComponent>(MurderComponentTypes.FreezeWorld);
        public static Entity? TryGetUniqueEntityImmediatelyApplyEffects(this World w) => w.TryGetUniqueEntity<Murder.Components.ImmediatelyApplyEffectsComponent>(MurderComponentTypes.ImmediatelyApplyEffects);
        public static Murder.Components.InstanceToEntityLookupComponent? TryGetUniqueInstanceToEntityLookup(this World w) => w.TryGetUnique<Murder.Components.InstanceToEntityLookupComponent>(MurderComponentTypes.InstanceToEntityLookup);
        public static Murder.Components.LineComponent? TryGetUniqueLine(this World w) => w.TryGetUnique<Murder.Components.LineComponent>(MurderComponentTypes.Line);
        public static Entity? TryGetUniqueEntityLine(this World w) => w.TryGetUniqueEntity<Murder.Components.LineComponent>(MurderComponentTypes.Line);
        public static Murder.Components.MapComponent GetUniqueMap(this World w) => w.GetUnique<Murder.Components.MapComponent>(MurderComponentTypes.Map);
        public static Murder.Components.MapComponent? TryGetUniqueMap(this World w) => w.TryGetUnique<Murder.Components.MapComponent>(MurderComponentTypes.Map);
        public static Entity? TryGetUniqueEntityMuteAllEvents(this World w) => w.TryGetUniqueEntity<Murder.Components.MuteAllEventsComponent>(MurderComponentTypes.MuteAllEvents);
        public static Murder.Components.QuadtreeComponent GetUniqueQuadtree(this World w) => w.GetUnique<Murder.Components.QuadtreeComponent>(MurderComponentTypes.Quadtree);
        public static Entity? TryGetUniqueEntityStateWatcher(this World w) => w.TryGetUniqueEntity<Murder.Components.StateWatcherComponent>(MurderComponentTypes.StateWatcher);
        public static Murder.Components.TilesetComponent? TryGetUniqueTileset(this World w) => w.TryGetUnique<Murder.Components.TilesetComponent>(MurderComponentTypes.Tileset);
        public static Entity? TryGetUniqueEntityWindowRefreshTracker(this World w) => w.TryGetUniqueEntity<Murder.Components.WindowRefreshTrackerComponent>(MurderComponentTypes.WindowRefreshTracker);
    }

    /// <summary>
    /// The ECS's lookup with the engine's components and messages added; a game's lookup derives from this one
    /// and numbers its own ids from <see cref="MurderNextLookupId"/>.
    /// </summary>
    public class MurderComponentsLookup : ComponentsLookup
    {
        public static int MurderNextLookupId => NextLookupId + 146;

        public MurderComponentsLookup()
        {
            ComponentsIndex = ComponentsIndex.AddRange(new Dictionary<Type, int>
            {
                { typeof(Murder.Components.ActivateOnStartComponent), MurderComponentTypes.ActivateOnStart },
                { typeof(Murder.Components.AgentComponent), MurderComponentTypes.Agent },
                { typeof(Murder.Components.AgentImpulseComponent), MurderComponentTypes.AgentImpulse },
                { typeof(Murder.Components.AgentOnMoveTrackerComponent), MurderComponentTypes.AgentOnMoveTracker },
                { typeof(Murder.Components.AgentPauseComponent), MurderComponentTypes.AgentPause },
                { typeof(Murder.Components.AgentPauseRuntimeComponent), MurderComponentTypes.AgentPauseRuntime },
                { typeof(Murder.Components.AgentSpeedMultiplierComponent), MurderComponentTypes.AgentSpeedMultiplier },
                { typeof(Murder.Components.AgentSpriteComponent), MurderComponentTypes.AgentSprite },
                { typeof(Murder.Components.AlphaComponent), MurderComponentTypes.Alpha },
                { typeof(Murder.Components.AmbienceComponent), MurderComponentTypes.Ambience },
                { typeof(Murder.Components.AnimationCompleteComponent), MurderComponentTypes.AnimationComplete },
                { typeof(Murder.Components.AnimationOverloadComponent), MurderComponentTypes.AnimationOverload },
                { typeof(Murder.Components.Graphics.AnimationStartedComponent), MurderComponentTypes.AnimationStarted },
                { typeof(Murder.Components.AutomaticNextDialogueComponent), MurderComponentTypes.AutomaticNextDialogue },
                { typeof(Murder.Components.BounceAmountComponent), MurderComponentTypes.BounceAmount },
                { typeof(Murder.Components.CameraFollowComponent), MurderComponentTypes.CameraFollow },
                { typeof(Murder.Components.CarveComponent), MurderComponentTypes.Carve },
                { typeof(Murder.Components.ChangeSpriteBatchOnAnimationCompleteComponent), MurderComponentTypes.ChangeSpriteBatchOnAnimationComplete },
                { typeof(Murder.Components.ChoiceComponent), MurderComponentTypes.Choice },
                { typeof(Murder.Components.ColliderComponent), MurderComponentTypes.Collider },
                { typeof(Murder.Components.CollisionCacheComponent), MurderComponentTypes.CollisionCache },
                { typeof(Murder.Components.CreatedAtComponent), MurderComponentTypes.CreatedAt },
                { typeof(Murder.Components.CustomCollisionMaskComponent), MurderComponentTypes.CustomCollisionMask },
                { typeof(Murder.Components.CustomDrawComponent), MurderComponentTypes.CustomDraw },
                { typeof(Murder.Components.CustomFadeScreenStyleComponent), MurderComponentTypes.CustomFadeScreenStyle },
                { typeof(Murder.Components.CustomTargetSpriteBatchComponent), MurderComponentTypes.CustomTargetSpriteBatch },
                { typeof(Murder.Components.Cutscenes.CutsceneAnchorsComponent), MurderComponentTypes.CutsceneAnchors },
                { typeof(Murder.Components.DeactivateHighlightSpriteComponent), MurderComponentTypes.DeactivateHighlightSprite },
                { typeof(Murder.Components.DestroyAtTimeComponent), MurderComponentTypes.DestroyAtTime },
                { typeof(Murder.Components.DestroyOnAnimationCompleteComponent), MurderComponentTypes.DestroyOnAnimationComplete },
                { typeof(Murder.Components.DisableAgentComponent), MurderComponentTypes.DisableAgent },
                { typeof(Murder.Components.DisableEntityComponent), MurderComponentTypes.DisableEntity },
                { typeof(Murder.Components.DisableParticleSystemComponent), MurderComponentTypes.DisableParticleSystem },
                { typeof(Murder.Components.DisableSceneTransitionEffectsComponent), MurderComponentTypes.DisableSceneTransitionEffects },
                { typeof(Murder.Components.DoNotLoopComponent), MurderComponentTypes.DoNotLoop },
                { typeof(Murder.Components.DoNotPauseComponent), MurderComponentTypes.DoNotPause },
                { typeof(Murder.Components.DoNotPersistEntityOnSaveComponent), MurderComponentTypes.DoNotPersistEntityOnSave },
                { typeof(Murder.Components.EntityTrackerComponent), MurderComponentTypes.EntityTracker },
                { typeof(Murder.Components.EventListenerComponent), MurderComponentTypes.EventListener },
                { typeof(Murder.Components.FacingComponent), MurderComponentTypes.Facing },
                { typeof(Murder.Components.FacingTurnComponent), MurderComponentTypes.FacingTurn },
                { typeof(Murder.Components.FadeScreenComponent), MurderComponentTypes.FadeScreen },
                { typeof(Murder.Components.FadeScreenWithSolidColorComponent), MurderComponentTypes.FadeScreenWithSolidColor },
                { typeof(Murder.Components.FadeSpriteComponent), MurderComponentTypes.FadeSprite },
                { typeof(Murder.Components.FadeTransitionComponent), MurderComponentTypes.FadeTransition },
                { typeof(Murder.Components.FadeWhenInAreaComponent), MurderComponentTypes.FadeWhenInArea },
                { typeof(Murder.Components.FadeWhenInCutsceneComponent), MurderComponentTypes.FadeWhenInCutscene },
                { typeof(Murder.Components.FlashSpriteComponent), MurderComponentTypes.FlashSprite },
                { typeof(Murder.Components.FlipSpriteComponent), MurderComponentTypes.FlipSprite },
                { typeof(Murder.Components.FollowPositionComponent), MurderComponentTypes.FollowPosition },
                { typeof(Murder.Components.ForceAnimationOnChanceComponent), MurderComponentTypes.ForceAnimationOnChance },
                { typeof(Murder.Components.FreeMovementComponent), MurderComponentTypes.FreeMovement },
                { typeof(Murder.Components.FreezeWorldComponent), MurderComponentTypes.FreezeWorld },
                { typeof(Murder.Components.FrictionComponent), MurderComponentTypes.Friction },
                { typeof(Murder.Components.GravityMultiplierComponent), MurderComponentTypes.GravityMultiplier },
                { typeof(Murder.Components.GuidToIdTargetCollectionComponent), MurderComponentTypes.GuidToIdTargetCollection },
                { typeof(Murder.Components.HighlightSpriteComponent), MurderComponentTypes.HighlightSprite },
                { typeof(Murder.Components.IdTargetCollectionComponent), MurderComponentTypes.IdTargetCollection },
                { typeof(Murder.Components.IdTargetComponent), MurderComponentTypes.IdTarget },
                { typeof(Murder.Components.IgnoreTriggersUntilComponent), MurderComponentTypes.IgnoreTriggersUntil },
                { typeof(Murder.Components.IgnoreUntilComponent), MurderComponentTypes.IgnoreUntil },
                { typeof(Murder.Components.ImmediatelyApplyEffectsComponent), MurderComponentTypes.ImmediatelyApplyEffects },
                { typeof(Murder.Components.InCameraComponent), MurderComponentTypes.InCamera },
                { typeof(Murder.Components.IndestructibleComponent), MurderComponentTypes.Indestructible },
                { typeof(Murder.Components.InsideMovementModAreaComponent), MurderComponentTypes.InsideMovementModArea },
                { typeof(Murder.Components.InstanceToEntityLookupComponent), MurderComponentTypes.InstanceToEntityLookup },
                { typeof(Murder.Components.InteractOnCollisionComponent), MurderComponentTypes.InteractOnCollision },
                { typeof(Bang.Interactions.InteractiveComponent<Murder.Interactions.SendMessageInteraction>), MurderComponentTypes.Interactive },
                { typeof(Murder.Components.InteractOnRuleMatchComponent), MurderComponentTypes.InteractOnRuleMatch },
                { typeof(Murder.Components.InteractorComponent), MurderComponentTypes.Interactor },
                { typeof(Murder.Components.InvisibleComponent), MurderComponentTypes.Invisible },
                { typeof(Murder.Components.LineComponent), MurderComponentTypes.Line },
                { typeof(Murder.Components.MapComponent), MurderComponentTypes.Map },
                { typeof(Murder.Components.MoveToComponent), MurderComponentTypes.MoveTo },
                { typeof(Murder.Components.MoveToMaxTimeComponent), MurderComponentTypes.MoveToMaxTime },
                { typeof(Murder.Components.MoveToPerfectComponent), MurderComponentTypes.MoveToPerfect },
                { typeof(Murder.Components.MoveToTargetComponent), MurderComponentTypes.MoveToTarget },
                { typeof(Murder.Components.MuteAllEventsComponent), MurderComponentTypes.MuteAllEvents },
                { typeof(Murder.Components.MuteEventsComponent), MurderComponentTypes.MuteEvents },
                { typeof(Murder.Components.NameComponent), MurderComponentTypes.Name },
                { typeof(Murder.Components.OnEnterOnExitComponent), MurderComponentTypes.OnEnterOnExit },
                { typeof(Murder.Components.OnlyApplyOnRuleComponent), MurderComponentTypes.OnlyApplyOnRule },
                { typeof(Murder.Components.OnlyApplyToTargetComponent), MurderComponentTypes.OnlyApplyToTarget },
                { typeof(Murder.Components.OnlyTriggerInteractionOnComponent), MurderComponentTypes.OnlyTriggerInteractionOn },
                { typeof(Murder.Components.OverrideAgentSpeedComponent), MurderComponentTypes.OverrideAgentSpeed },
                { typeof(Murder.Components.OverrideReflectionComponent), MurderComponentTypes.OverrideReflection },
                { typeof(Murder.Components.OverrideSituationComponent), MurderComponentTypes.OverrideSituation },
                { typeof(Murder.Components.OverrideSpriteFacingComponent), MurderComponentTypes.OverrideSpriteFacing },
                { typeof(Murder.Components.OverrideYOffsetComponent), MurderComponentTypes.OverrideYOffset },
                { typeof(Murder.Components.ParticleSystemAngleComponent), MurderComponentTypes.ParticleSystemAngle },
                { typeof(Murder.Components.ParticleSystemComponent), MurderComponentTypes.ParticleSystem },
                { typeof(Murder.Components.PathfindComponent), MurderComponentTypes.Pathfind },
                { typeof(Murder.Components.PathfindStatusComponent), MurderComponentTypes.PathfindStatus },
                { typeof(Murder.Components.PauseStateMachineUpdateComponent), MurderComponentTypes.PauseStateMachineUpdate },
                { typeof(Bang.Components.PositionComponent), MurderComponentTypes.Position },
                { typeof(Murder.Components.PrefabRefComponent), MurderComponentTypes.PrefabRef },
                { typeof(Murder.Components.PreviouslyPlayedCutscenesComponent), MurderComponentTypes.PreviouslyPlayedCutscenes },
                { typeof(Murder.Components.PushAwayComponent), MurderComponentTypes.PushAway },
                { typeof(Murder.Components.QuadtreeComponent), MurderComponentTypes.Quadtree },
                { typeof(Murder.Components.ReflectionComponent), MurderComponentTypes.Reflection },
                { typeof(Murder.Components.Graphics.RenderedSpriteCacheComponent), MurderComponentTypes.RenderedSpriteCache },
                { typeof(Murder.Components.RotationComponent), MurderComponentTypes.Rotation },
                { typeof(Murder.Components.RouteComponent), MurderComponentTypes.Route },
                { typeof(Murder.Components.RuleWatcherComponent), MurderComponentTypes.RuleWatcher },
                { typeof(Murder.Components.ScaleComponent), MurderComponentTypes.Scale },
                { typeof(Murder.Components.SituationComponent), MurderComponentTypes.Situation },
                { typeof(Murder.Components.SkipComponent), MurderComponentTypes.Skip },
                { typeof(Murder.Components.SoundEventPositionTrackerComponent), MurderComponentTypes.SoundEventPositionTracker },
                { typeof(Murder.Components.SoundShapeComponent), MurderComponentTypes.SoundShape },
                { typeof(Murder.Components.SoundWatcherComponent), MurderComponentTypes.SoundWatcher },
                { typeof(Murder.Components.SpeakerComponent), MurderComponentTypes.Speaker },
                { typeof(Murder.Components.SpriteClippingRectComponent), MurderComponentTypes.SpriteClippingRect },
                { typeof(Murder.Components.SpriteComponent), MurderComponentTypes.Sprite },
                { typeof(Murder.Components.SpriteFacingComponent), MurderComponentTypes.SpriteFacing },
                { typeof(Murder.Components.SpriteFrameComponent), MurderComponentTypes.SpriteFrame },
                { typeof(Murder.Components.SpriteOffsetComponent), MurderComponentTypes.SpriteOffset },
                { typeof(Murder.Components.SquishComponent), MurderComponentTypes.Squish },
                { typeof(Murder.Components.StateWatcherComponent), MurderComponentTypes.StateWatcher },
                { typeof(Murder.Components.StoryWatcherComponent), MurderComponentTypes.StoryWatcher },
                { typeof(Murder.Components.StrafingComponent), MurderComponentTypes.Strafing },
                { typeof(Murder.Components.TextureComponent), MurderComponentTypes.Texture },
                { typeof(Murder.Components.ThreeSliceComponent), MurderComponentTypes.ThreeSlice },
                { typeof(Murder.Components.TileGridComponent), MurderComponentTypes.TileGrid },
                { typeof(Murder.Components.TilesetComponent), MurderComponentTypes.Tileset },
                { typeof(Murder.Components.TimeScaleComponent), MurderComponentTypes.TimeScale },
                { typeof(Murder.Components.TintComponent), MurderComponentTypes.Tint },
                { typeof(Murder.Components.TrackDistanceWithParameterComponent), MurderComponentTypes.TrackDistanceWithParameter },
                { typeof(Murder.Components.TweenComponent), MurderComponentTypes.Tween },
                { typeof(Murder.Components.VelocityComponent), MurderComponentTypes.Velocity },
                { typeof(Murder.Components.VerticalPositionComponent), MurderComponentTypes.VerticalPosition },
                { typeof(Murder.Components.WindowRefreshTrackerComponent), MurderComponentTypes.WindowRefreshTracker },
            });
            MessagesIndex = MessagesIndex.AddRange(new Dictionary<Type, int>
            {
                { typeof(Murder.Messages.AfterMessage), MurderMessageTypes.AfterMessage },
                { typeof(Murder.Messages.AnimationCompleteMessage), MurderMessageTypes.AnimationCompleteMessage },
                { typeof(Murder.Core.Graphics.AnimationEventMessage), MurderMessageTypes.AnimationEventMessage },
                { typeof(Murder.Messages.FatalDamageMessage), MurderMessageTypes.FatalDamageMessage },
                { typeof(Murder.Messages.InteractMessage), MurderMessageTypes.InteractMessage },
                { typeof(Murder.Messages.InteractorMessage), MurderMessageTypes.InteractorMessage },
                { typeof(Murder.Messages.Physics.IsInsideOfMessage), MurderMessageTypes.IsInsideOfMessage },
                { typeof(Murder.Messages.NextDialogMessage), MurderMessageTypes.NextDialogMessage },
                { typeof(Murder.Messages.Physics.OnCollisionMessage), MurderMessageTypes.OnCollisionMessage },
                { typeof(Murder.Messages.Physics.OnExitMessage), MurderMessageTypes.OnExitMessage },
                { typeof(Murder.Messages.OnReplacedMessage), MurderMessageTypes.OnReplacedMessage },
                { typeof(Murder.Messages.PathNotPossibleMessage), MurderMessageTypes.PathNotPossibleMessage },
                { typeof(Murder.Messages.PickChoiceMessage), MurderMessageTypes.PickChoiceMessage },
                { typeof(Murder.Messages.RefreshPreferencesMessage), MurderMessageTypes.RefreshPreferencesMessage },
                { typeof(Murder.Messages.RevertMessage), MurderMessageTypes.RevertMessage },
                { typeof(Murder.Messages.TouchedGroundMessage), MurderMessageTypes.TouchedGroundMessage },
            });
            RelativeComponents = RelativeComponents.Union([MurderComponentTypes.Position]);
        }
    }
}
