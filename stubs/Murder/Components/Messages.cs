// Stand-in for the engine's messages (Murder.Messages, Murder.Messages.Physics), written from this game's calls.
using Bang.Components;
using Bang.Entities;

namespace Murder.Messages
{
    public readonly struct AnimationCompleteMessage : IMessage { }

    /// <summary>Sent to the entity that is interacted with; carries who interacted, if anyone.</summary>
    public readonly struct InteractMessage : IMessage
    {
        public readonly Entity? Interactor;

        public InteractMessage() { }
        public InteractMessage(Entity? interactor) => Interactor = interactor;
    }

    public readonly struct InteractorMessage : IMessage { }

    [Flags] public enum FatalDamageFlags { None = 0, Animate = 1, NoAnimation = 2, KeepXp = 4 }

    public readonly struct FatalDamageMessage : IMessage
    {
        public readonly int FromId;
        public readonly FatalDamageFlags Flags;

        public FatalDamageMessage() => FromId = -1;
        public FatalDamageMessage(FatalDamageFlags flags) : this(-1, flags) { }
        public FatalDamageMessage(int fromId, FatalDamageFlags flags = FatalDamageFlags.None) { FromId = fromId; Flags = flags; }
    }

    public readonly struct NextDialogMessage : IMessage { }

    public readonly struct PickChoiceMessage : IMessage
    {
        public readonly int Choice;
        public readonly bool IsCancel;

        public PickChoiceMessage(int choice) => Choice = choice;
        public PickChoiceMessage(bool cancel) { Choice = -1; IsCancel = cancel; }
    }

    public readonly struct OnReplacedMessage : IMessage { }

    public readonly struct RevertMessage : IMessage { }

    public readonly struct AfterMessage : IMessage { }

    public readonly struct TouchedGroundMessage : IMessage { }

    public readonly struct PathNotPossibleMessage : IMessage { }

    public readonly struct RefreshPreferencesMessage : IMessage { }
}

namespace Murder.Utilities
{
    /// <summary>Whether a collision began or ended.</summary>
    public enum CollisionDirection { Enter, Exit }
}

namespace Murder.Messages.Physics
{
    using Murder.Utilities;

    /// <summary>Sent to both entities when they start or stop colliding.</summary>
    public readonly struct OnCollisionMessage : IMessage
    {
        public readonly int EntityId;
        public readonly CollisionDirection Movement;

        public OnCollisionMessage(int entityId, CollisionDirection movement = CollisionDirection.Enter) { EntityId = entityId; Movement = movement; }
    }

    public readonly struct OnExitMessage : IMessage { }

    public readonly struct IsInsideOfMessage : IMessage
    {
        public readonly int InsideOf;

        public IsInsideOfMessage(int insideOf) => InsideOf = insideOf;
    }
}

namespace Murder.Core.Graphics
{

    public readonly struct AnimationEventMessage : IMessage
    {
        public readonly string Event;

        public AnimationEventMessage(string @event) => Event = @event;

        public bool Starts(string prefix) => Event is not null && Event.StartsWith(prefix, StringComparison.Ordinal);
    }
}
