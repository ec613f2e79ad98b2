/*
 * Base for scripted cutscenes written as Bang state machine routines. Talk steps a dialogue
 * character line by line, putting a LineComponent or ChoiceComponent on the cutscene entity. It
 * then waits for NextDialogMessage, a delay or PickChoiceMessage, and OnMessage stores the picked
 * index in _choice for Talk to read. Other helpers start dialogues on a reusable child entity,
 * wrap talks in speaking animations, and resolve targets, children and anchors; the Required
 * variants throw InvalidStateMachineException when something is missing. Subclasses register their
 * own states and draw on the serialized _dialogs.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Road.StateMachines;

/// <summary>
/// State Machine to handle cutscenes.
/// </summary>
public abstract class CutsceneStateMachine : StateMachine
{
    /// <summary>
    /// Dialogues available to subclasses, looked up by index or, through TalkOnce, by situation
    /// name.
    /// </summary>
    [Serialize]
    protected readonly ImmutableArray<SituationComponent> _dialogs = ImmutableArray<SituationComponent>.Empty;

    /// <summary>
    /// Last choice index reported by a PickChoiceMessage; it stays set after use, so Talk only
    /// finds null when no choice has ever been picked.
    /// </summary>
    protected int? _choice;

    /// <summary>
    /// Name of the child entity that StartTalkOn and StartTalkOnNoFreeze reuse, so repeated calls
    /// reconfigure one dialogue entity instead of adding new ones.
    /// </summary>
    private const string _dialogueChildName = "child-talk";

    public CutsceneStateMachine()
    {
    }

    /// <summary>
    /// When true, Talk destroys the cutscene entity if the dialogue ends with no line on it, or if
    /// a choice arrives without a recorded index.
    /// </summary>
    protected virtual bool DestroyOnNoLine => false;

    protected IEnumerator<Wait> Talk(SituationComponent situation)
    {
        // Uses the library's player speaker; the two-argument overload lets subclasses pass
        // another speaker.
        return Talk(LibraryServices.GetRoadLibrary().PlayerSpeaker, situation);
    }

    /// <summary>
    /// Plays a dialogue between an interactor and the entity it interacted with. The interacted
    /// entity turns toward the interactor and plays its speaking animation, then gets its facing
    /// and animation back once the talk is over.
    /// </summary>
    public IEnumerator<Wait> DoTalkIntro(SituationComponent situation, Entity interactor, Entity interacted)
    {
        yield return Wait.ForSeconds(0.25f);

        OverrideOnSpeakAnimationComponent? animationOnSpeak = default;
        AnimationOverloadComponent? previousAnimationOverload = default;
        FacingComponent? previousFacing = default;

        if (interacted.HasAgentSprite())
        {
            previousFacing = interacted.GetFacing();
            // The vector runs from the interacted entity to the interactor, so the entity turns
            // toward whoever started the interaction.
            Direction direction = DirectionHelper.FromVector(interactor.GetGlobalPosition() - interacted.GetGlobalPosition());
            interacted.SetFacing(direction);

            animationOnSpeak = interacted.TryGetOverrideOnSpeakAnimation();
            if (animationOnSpeak != null)
            {
                previousAnimationOverload = interacted.TryGetAnimationOverload();
                // Queues the start and loop animations from the override component with the Loop
                // and Destroy flags, using the offset from that same component.
                interacted.PlayAnimationOverload([animationOnSpeak.Value.Start, animationOnSpeak.Value.Loop], AnimationOverloadProperties.Loop | AnimationOverloadProperties.Destroy, animationOnSpeak.Value.Offset);
            }
        }

        // When another line or choice is already showing, the routine ends here without starting
        // this dialogue, and nothing below runs.
        if (World.TryGetUniqueLine() != null || World.TryGetUniqueChoice() != null)
        {
            yield break;
        }

        // Border and freeze are disposed as soon as the talk finishes, before the closing
        // animation and the facing restore.
        using (var border = new CinematicBorder(World))
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            yield return Wait.ForRoutine(Talk(situation));
        }

        // The end animation replaces the loop only when the override defines one; otherwise the
        // loop stays until the previous overload is restored below.
        if (animationOnSpeak?.End != null)
            {
                interacted.PlayAnimationOverload(animationOnSpeak!.Value.End, AnimationOverloadProperties.Destroy, animationOnSpeak.Value.Offset);

                // we should only really wait this when this guy is inside camera
                if (interacted.HasInCamera())
                {
                    // Waits at most 4 seconds, and only while the entity is in camera, so an
                    // offscreen entity doesn't hold up the routine.
                    yield return Wait.ForMessage<AnimationCompleteMessage>(interacted, 4f);
                }
            }

        // stop the animation override
        if (previousAnimationOverload != null)
        {
            interacted.SetAnimationOverload(previousAnimationOverload.Value);
        }

        // wait 1 second and restore the facing
        if (previousFacing != null)
        {
            yield return Wait.ForSeconds(1f);
            interacted.SetFacing(previousFacing.Value);
        }
    }

    /// <summary>
    /// Runs the dialogue to its end. Each NextLine result is either a Line, shown until the player
    /// advances or its delay passes, or a ChoiceLine, shown until a choice is picked and then fed
    /// back to the character; a null result ends the routine.
    /// </summary>
    protected IEnumerator<Wait> Talk(SpeakerComponent speaker, SituationComponent situation)
    {
        Entity.SetSpeaker(speaker);
        // A character that can't be built from the situation is logged, and the routine ends
        // before the situation is set.
        CharacterRuntime? character = DialogueServices.CreateCharacterFrom(situation.Character, situation.Situation);
        if (character == null)
        {
            GameLogger.Error($"Unable to find character for {situation.Character}.");
            yield break;
        }

        Entity.SetSituation(situation);

        while (true)
        {
            DialogLine? line = character.NextLine(World, Entity);
            if (line == null)
            {
                // On the final null a leftover line is cleared; the entity is destroyed only when
                // no line is left and DestroyOnNoLine is true.
                if (Entity.HasLine())
                {
                    Entity.RemoveLine();
                }
                else
                {
                    if (DestroyOnNoLine)
                    {
                        Entity.Destroy();
                    }
                }

                yield break;
            }

            if (line.Value.Line is Line asLine)
            {
                LineComponent lineComponent = DialogueServices.CreateLine(asLine);
                Entity.SetLine(lineComponent);

                if (asLine.IsText)
                {
                    yield return Wait.NextFrame; // Wait an extra frame.

                    yield return Wait.ForMessage<NextDialogMessage>();
                }
                else
                {
                    if (asLine.Delay is float duration)
                    {
                        // Non-text lines move on by themselves after Delay seconds, rounded to
                        // whole milliseconds, e.g. 1.25 becomes 1250; a non-text line without
                        // Delay moves on at once.
                        int ms = Calculator.RoundToInt(duration * 1000);
                        yield return Wait.ForMs(ms);
                    }
                }
            }
            else if (line.Value.Choice is ChoiceLine asChoice)
            {
                ChoiceComponent choiceComponent = new(asChoice);
                Entity.SetChoice(choiceComponent);

                // OnMessage records the index from this same PickChoiceMessage in _choice.
                yield return Wait.ForMessage<PickChoiceMessage>();
                if (_choice == null)
                {
                    GameLogger.Error("How do we not track a choice made by the player?");
                    if (DestroyOnNoLine)
                    {
                        Entity.Destroy();
                    }
                    yield break;
                }

                // The character applies the choice, and the choice component is removed before the
                // next line is fetched.
                character.DoChoice((int)_choice, World, Entity);
                Entity.RemoveChoice();
            }
        }
    }

    /// <summary>
    /// Talks through the situation of this cutscene's dialogs named <paramref name="situationName"/>;
    /// a missing one is reported and skipped.
    /// </summary>
    protected Wait TalkOnce(string situationName)
    {
        // Linear search that returns the first dialog whose Situation equals situationName
        // exactly; later duplicates are never reached.
        foreach (SituationComponent situation in _dialogs)
        {
            if (situation.Situation == situationName)
            {
                return Wait.ForRoutine(Talk(situation));
            }
        }

        OnInvalidTarget(situationName);
        // A single-frame wait keeps callers that yield this result working when the dialog is
        // missing.
        return Wait.NextFrame;
    }

    /// <summary>
    /// <paramref name="e"/> plays <paramref name="start"/>, then loops <paramref name="talk"/> while this cutscene's dialog
    /// <paramref name="situationName"/> talks (see <see cref="TalkOnce"/>), then loops <paramref name="idle"/>.
    /// </summary>
    protected Wait SayWithAnimation(Entity e, string start, string talk, string idle, string situationName) =>
        Wait.ForRoutine(DoSayWithAnimation(e, start, talk, idle, situationName));

    private IEnumerator<Wait> DoSayWithAnimation(Entity e, string start, string talk, string idle, string situationName)
    {
        // The talk clip is queued after the start clip, and the Loop flag keeps it repeating while
        // TalkOnce runs.
        e.PlayAnimationOverload([start, talk], AnimationOverloadProperties.Loop);
        yield return TalkOnce(situationName);
        e.PlayAnimationOverload(idle, AnimationOverloadProperties.Loop);
    }

    /// <summary>
    /// Starts a dialogue on the child-talk entity and returns without waiting for it. The child
    /// advances lines automatically and runs a DialogStateMachine created with doNotFreeze, always
    /// with the library's player speaker. The caller gets the child back.
    /// </summary>
    protected Entity StartTalkOnNoFreeze(SituationComponent situation)
    {
        Entity? e = Entity.TryFetchChild(_dialogueChildName);
        if (e == null)
        {
            e = World.AddEntity();
            Entity.AddChild(e.EntityId, _dialogueChildName);
        }

        // Settings are copied on every call, before the dialogue components are set, so a reused
        // child picks up this entity's current settings.
        RoadTalkToInteraction.CopySettingsToDialogue(Entity, e);

        SpeakerComponent speaker = LibraryServices.GetRoadLibrary().PlayerSpeaker;
        e.SetAutomaticNextDialogue();
        e.SetSpeaker(speaker);
        e.SetSituation(situation);
        e.SetStateMachine(new StateMachineComponent<DialogStateMachine>(new DialogStateMachine(doNotFreeze: true)));

        return e;
    }

    /// <summary>
    /// Reuses the same child as StartTalkOnNoFreeze but runs a RoadDialogStateMachine and doesn't
    /// set automatic next dialogue. It takes an optional speaker and falls back to the library's
    /// player speaker when none is given.
    /// </summary>
    protected Entity StartTalkOn(SituationComponent situation, SpeakerComponent? speaker = default)
    {
        Entity? e = Entity.TryFetchChild(_dialogueChildName);
        if (e == null)
        {
            e = World.AddEntity();
            Entity.AddChild(e.EntityId, _dialogueChildName);
        }

        RoadTalkToInteraction.CopySettingsToDialogue(Entity, e);

        speaker ??= LibraryServices.GetRoadLibrary().PlayerSpeaker;

        e.SetSpeaker(speaker.Value);
        e.SetSituation(situation);
        e.SetStateMachine(new StateMachineComponent<RoadDialogStateMachine>(new RoadDialogStateMachine()));

        return e;
    }

    /// <summary>
    /// Base handling runs first; then the choice index is recorded for Talk.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is PickChoiceMessage c)
        {
            _choice = c.Choice;
        }
    }

    /// <summary>
    /// Send a GameLogger error.
    /// </summary>
    /// <param name="target">Target name</param>
    protected void OnInvalidTarget(string? target = null)
    {
        GameLogger.Error($"Unable to find target {target} for '{GetType()}'.");
    }

    /// <summary>
    /// Fetch a target or throw an exception if not set.
    /// </summary>
    /// <param name="name">Target name</param>
    /// <returns>The entity</returns>
    protected Entity FetchRequiredTarget(string name, [CallerMemberName] string? caller = null) => FetchRequiredTarget(Entity, name, caller);

    /// <summary>
    /// Fetch a target or throw an exception if not set.
    /// </summary>
    /// <param name="e">The entity trying to find the target</param>
    /// <param name="name">Target name</param>
    /// <returns>The entity</returns>
    protected Entity FetchRequiredTarget(Entity e, string name, [CallerMemberName] string? caller = null)
    {
        Entity? target = EntityServices.FetchTarget(e, World, name);
        if (target == null)
        {
            // caller is filled by CallerMemberName with the calling method's name; when it is
            // null, the type name is shown instead.
            throw new InvalidStateMachineException($"Unable to find target for '{name}' at '{caller ?? GetType().Name}'.");
        }

        return target;
    }

    /// <summary>
    /// Static form for callers without an instance; the message shows caller as given, with no
    /// type-name fallback.
    /// </summary>
    protected static Entity FetchRequiredTarget(Bang.World world, Entity e, string name, [CallerMemberName] string? caller = null)
    {
        Entity? target = EntityServices.FetchTarget(e, world, name);
        if (target == null)
        {
            throw new InvalidStateMachineException($"Unable to find target for '{name}' at '{caller}'.");
        }

        return target;
    }

    protected Entity FetchRequiredChild(string name, [CallerMemberName] string? caller = null) => FetchRequiredChild(Entity, name, caller);
    protected Entity FetchRequiredChild(Entity e, string name, [CallerMemberName] string? caller = null)
    {
        // Looks only among e's children by name, not at world targets.
        Entity? target = e.TryFetchChild(name);
        if (target == null)
        {
            throw new InvalidStateMachineException($"Unable to find child named '{name}' at '{caller ?? GetType().Name}'.");
        }

        return target;
    }

    protected bool IsNear(Entity e, string anchorName)
    {
        // The anchor is read from this cutscene's entity, not from e; a missing anchor counts as
        // not near.
        if (CinematicServices.TryGetAnchorPosition(Entity, anchorName) is not Vector2 v)
        {
            return false;
        }

        return IsNear(e, v);
    }

    protected bool IsNear(Entity e, Vector2 position)
    {
        // Near means within half a grid cell, boundary included: exactly HalfCellSize away still
        // returns true.
        if ((e.GetGlobalPosition() - position).Length() > Grid.HalfCellSize)
        {
            return false;
        }

        return true;
    }

    protected bool IsCloseBy(Entity from, Entity to, int minDistanceInCell)
    {
        var fromPosition = from.GetGlobalPosition();
        var toPosition = to.GetGlobalPosition();

        // Inclusive limit of minDistanceInCell cells, e.g. 2 allows up to two CellSize lengths; 0
        // passes only at identical positions and a negative value never passes.
        if ((fromPosition - toPosition).Length() > Grid.CellSize * minDistanceInCell)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same lookup as FetchRequiredAnchor, with the position converted to a Point.
    /// </summary>
    protected Point FetchRequiredAnchorToPoint(string name, [CallerMemberName] string? caller = null) => FetchRequiredAnchor(Entity, name, caller).ToPoint();

    /// <summary>
    /// Fetch the anchor or throw an exception if not set.
    /// </summary>
    /// <param name="name">Anchor name</param>
    /// <returns>The position</returns>
    protected Vector2 FetchRequiredAnchor(string name, [CallerMemberName] string? caller = null) => FetchRequiredAnchor(Entity, name, caller);

    /// <summary>
    /// Fetch an anchor or throw an exception if not set.
    /// </summary>
    /// <param name="e">The entity trying to find the anchor</param>
    /// <param name="name">Anchor name</param>
    /// <returns>The position</returns>
    protected Vector2 FetchRequiredAnchor(Entity e, string name, [CallerMemberName] string? caller = null)
    {
        if (CinematicServices.TryGetAnchorPosition(e, name) is not Vector2 anchor)
        {
            var message = $"Unable to find anchor for '{name}' at '{caller ?? GetType().Name}'.";
            // Reported through GameLogger.Fail before the throw, so the failure is logged even if
            // the exception is caught.
            GameLogger.Fail(message);
            throw new InvalidStateMachineException(message);
        }

        return anchor;
    }

    /// <summary>
    /// Walks <paramref name="e"/> to the anchor <paramref name="anchorName"/>, for at most <paramref name="maxTime"/>
    /// seconds, then faces it <paramref name="facing"/>.
    /// </summary>
    protected IEnumerator<Wait> Walk(string anchorName, Entity e, float maxTime, Direction facing)
    {
        // The anchor comes from this cutscene's entity while e is the one that moves; a missing
        // anchor throws before any movement starts.
        e.SetMoveTo(FetchRequiredAnchor(anchorName));
        // The deadline is absolute: Game.Now plus maxTime.
        e.SetMoveToMaxTime(Game.Now + maxTime);
        // The move target is removed on arrival, or once the time is up.
        while (e.HasMoveTo())
        {
            yield return Wait.NextFrame;
        }

        // Facing is applied whether e arrived or the time ran out.
        e.SetFacing(facing);
    }

    /// <summary>
    /// Fetch the first <typeparamref name="T"/> that an active entity of the world holds, or null if none does.
    /// </summary>
    protected T? FetchReference<T>() where T : struct, IComponent
    {
        // Returns on the first iteration, so when several entities hold T the result depends on
        // the world's enumeration order.
        foreach (Entity e in World.GetEntitiesWith<T>())
        {
            return e.GetComponent<T>();
        }

        return null;
    }
}
