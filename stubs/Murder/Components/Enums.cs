// Stand-in for the engine's component enums (Murder.Components), written from this game's calls.
namespace Murder.Components
{
    [Flags] public enum AgentImpulseFlags { None = 0, Bumped = 1, IgnoreFacing = 2, ChangePerspective = 4 }

    public enum FadeType { Idle, In, Out, InLinear, FadeIn, FadeOut, FadeInToOut, GoingIn, Close, Pop, SolidToTransparent, TransparentToSolid, StretchFade }

    public enum CameraStyle { Perfect, Direct, DeadZone, Center, Teleport, TowardsTarget, Absolute, AnchorPosition, ElasticEaseOut, Locked, LockedAbove, Loose }

    [Flags]
    public enum DestroyOnAnimationCompleteFlags
    {
        None = 0, Destroy = 1, Deactivate = 2, RemoveSolid = 4, RemoveRenderer = 8, RemoveMover = 16, LastFrame = 32,
        RemoveSituation = 64, RemoveComponent = 128, RemoveEntity = 256, DestroyEntity = 512, DeactivateEntity = 1024,
        DestroyMessageOnly = 2048, ParticleSystem = 4096
    }

    [Flags] public enum FreeMovementFlags { None = 0, AllowIdle = 1, Player = 2 }

    [Flags] public enum FadeSpriteFlags { None = 0, Alpha = 1, DeactivateOnEnd = 2, FadeEnd = 4, Fill = 8, OnSpawnMessage = 16, RemoveEntityOnFadeEnd = 32 }

    public enum SituationOrigin { Code, Map, Routine, Cutscene, External, Interaction, StateMachine }

    public enum RemoveStyle { None, Deactivate, Destroy }

    public enum AnimationCompleteStyle { CurrentAnimation, LastAnimation }

    [Flags]
    public enum OnEnterOnExitKind
    {
        None = 0, Player = 1, AnyNpc = 2, FirstNpc = 4, Body = 8, OnPress = 16, WhenPlayer = 32, WhenInteract = 64,
        TriggerOnEnter = 128, OnlyIfNobodyElseIsInside = 256, OnlyTriggerWhenActive = 512
    }


    [Flags] public enum TrackDistanceFlags { None = 0, Mirror = 1 }

    [Flags] public enum InteractOnCollisionFlags { None = 0, OnlyPlayer = 1 }

    /// <summary>Names of the animation events that the engine itself sends.</summary>
    public static class EventMessage
    {
        public const string Flash = "Flash";
        public const string FadeToClose = "FadeToClose";
        public const string FadeFromClose = "FadeFromClose";
        public const string AppearFullCutscene = "AppearFullCutscene";
    }
}
