/*
 * Base for scripted NPC routines. It starts in WaitForStart, which applies the per-NPC overrides
 * from Situations and then hands control to the subclass's Go coroutine. Ending goes through
 * SkipAndStop. Skip lets the subclass move actors to their end state, and Stop then strips
 * overrides from the configured NPCs and from every actor fetched during the run before detaching
 * the state machine. Actors come through TryFetchRequiredActor, which caches entity ids in
 * _npcIdsOnRuntime so repeated fetches reuse one entity. Skip, Stop and, when allowed, Interrupt
 * messages end the routine.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Road.StateMachines;

public abstract class RoutineStateMachine : CutsceneStateMachine
{
    #region Record Timeline

    /// <summary>
    /// Backing value for RecordPlayed, serialized with the state machine.
    /// </summary>
    [Murder.Attributes.HideInEditor]
    [Bang.Serialize]
    private bool _played = false;

    /// <summary>
    /// Set once SkipAndStop has run, so later calls do nothing, for example Finish after OnMessage
    /// has already stopped the routine; WaitForStart clears it.
    /// </summary>
    [Murder.Attributes.HideInEditor]
    [Bang.Serialize]
    private bool _stopped = false;

    /// <summary>
    /// Whether we should record this routine played by changing the global time structure.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    protected bool RecordPlayed
    {
        get => _played;
        // Setting the same value again returns early, so the hook and the save record fire only on
        // a real change. The hook runs before recording and also on a change to false. Only a
        // change to true writes to the save, and only when the entity has a RoutinePlayingId
        // component with a non-null Index; a null Index logs an error instead.
        set
        {
            if (_played == value)
            {
                return;
            }

            _played = value;

            OnAfterRecordPlayedModified();

            if (value)
            {
                // Record this time as played.
                if (Entity.TryGetRoutinePlayingId() is Components.RoutinePlayingIdComponent routinePlayingIndex)
                {
                    if (routinePlayingIndex.Index == null)
                    {
                        Murder.Diagnostics.GameLogger.Error("How is the routine index -1?");
                        return;
                    }

                    // The save is created if none exists yet, so recording does not depend on an
                    // earlier save.
                    var save = Services.SaveServices.GetOrCreateSave();
                    save.RecordRoutinePlayed(routinePlayingIndex.Index);
                    Murder.Diagnostics.GameLogger.Log($"Recording routine {routinePlayingIndex.Index} at {save.Time}.");
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Situations to be applied on the npcs while the routine plays
    /// </summary>
    [Bang.Serialize]
    [Murder.Attributes.ShowInEditor]
    [Murder.Attributes.Tooltip("Situations applied to each npc while the routine is happening")]
    protected ImmutableDictionary<Core.NpcId, NpcRoutineProperties> Situations = ImmutableDictionary<Core.NpcId, NpcRoutineProperties>.Empty;

    /// <summary>
    /// Maps each NpcId fetched during this run to its entity id. Later fetches return the same
    /// entity, and Stop can clean up every actor touched, including ones not listed in Situations.
    /// </summary>
    [Bang.Serialize]
    [Murder.Attributes.HideInEditor]
    private readonly Dictionary<Core.NpcId, int> _npcIdsOnRuntime = [];

    /// <summary>
    /// Every routine begins in WaitForStart, which sets up the overrides before Go runs.
    /// </summary>
    public RoutineStateMachine()
    {
        State(WaitForStart);
    }

    protected abstract IEnumerator<Wait> Go();
    protected abstract void Skip();
    protected virtual bool SupportsInterrupted => true;
    protected virtual bool ShouldFinishBeforeProceedingToNext => true;

    /// <summary>
    /// Entry state: applies the Situations table, calls OnStartImpl, then moves to the subclass's
    /// Go. An NPC that cannot be fetched is reported through OnInvalidTarget and skipped, and the
    /// others still get their overrides.
    /// </summary>
    protected IEnumerator<Wait> WaitForStart()
    {
        // Cleared so that a routine that starts again can be stopped again.
        _stopped = false;

        // Actor situations are kept between frames, so we need to reinitialize this on each iteration
        foreach (var (id, properties) in Situations)
        {
            // ForceReset reinitializes the NPC, and DoNotActivate keeps it inactive at this point.
            // Clothes fall back to None when the table gives none.
            Entity? actor = TryFetchRequiredActor(id, properties.Clothes ?? Assets.ClothesKind.None, Services.NpcInitializeFlags.DoNotActivate | Services.NpcInitializeFlags.ForceReset);
            if (actor == null)
            {
                OnInvalidTarget($"{id}");
                continue;
            }

            // Situation, speaker and face-speaker overrides go on the interaction target, while
            // the NPC-UI and dialogue-skip flags go on the actor itself; Stop removes them from
            // the same places.
            Entity target = actor.InteractionTarget();

            if (properties.Situation is SituationComponent situation)
            {
                target.SetOverrideSituation(Murder.Components.SituationOrigin.Routine, situation);
            }

            if (properties.OtherSpeaker is Guid targetSpeaker)
            {
                target.SetOverrideSpeaker(targetSpeaker);
            }

            if (properties.Properties != null)
            {
                // Properties is nullable, so it is cast once and each flag is tested on its own,
                // letting both apply together.
                var p = (SituationProperties)properties.Properties;
                if (p.HasFlag(SituationProperties.IgnoreNpcUi))
                {
                    actor.SetIgnoreNpcUi();
                }

                if (p.HasFlag(SituationProperties.FaceNpc))
                {
                    target.SetFaceSpeakerWhileTalking();
                }
            }

            if (properties.Skip is ImmutableArray<Murder.Components.SituationOrigin> skip)
            {
                // Copies the listed origins into a new array for the actor's skip list.
                actor.SetSkipOverridingDialogue([.. skip.AsSpan().ToArray()]);
            }
        }

        OnStartImpl();

        yield return GoTo(Go);
    }

    /// <summary>
    /// State entered after a message ends the routine. Its SkipAndStop call returns at once when
    /// OnMessage has already run it.
    /// </summary>
    protected IEnumerator<Wait> Finish()
    {
        SkipAndStop();
        yield return Wait.Stop;
    }
    /// <summary>
    /// Skip runs before Stop, so the subclass places its actors in their end state before the
    /// overrides are stripped and the state machine is removed.
    /// </summary>
    protected void SkipAndStop()
    {
        if (_stopped)
        {
            return;
        }
        _stopped = true;

        Skip();
        Stop();
    }

    protected virtual void OnAfterRecordPlayedModified() { }
    protected virtual void OnStartImpl() { }
    protected virtual void OnStopImpl() { }

    /// <summary>
    /// Tears the routine down in order. It clears the Situations overrides per NPC, then clears
    /// movement, animation, shadow, emote and talk state on every actor in _npcIdsOnRuntime. Last
    /// it calls OnStopImpl, removes the state machine from its entity and calls OnDestroyed.
    /// </summary>
    protected Wait Stop()
    {
        // Remove situations on all npcs from these routine
        foreach ((var id, _) in Situations)
        {
            // Fetched without clothes and with DoNotActivate, so cleanup does not activate an
            // inactive NPC.
            var actor = TryFetchRequiredActor(id, NpcInitializeFlags.DoNotActivate);

            if (actor is null)
            {
                OnInvalidTarget($"{id}");
                continue;
            }

           actor.RemoveIgnoreNpcUi();

            var target = actor.InteractionTarget();

            target.RemoveOverrideSituation(Murder.Components.SituationOrigin.Routine);
            target.RemoveOverrideSpeaker();
            target.RemoveFaceSpeakerWhileTalking();
            target.RemoveOverrideDropShadow();
            target.RemoveOverrideYOffset();
        }

        // An entity may have left the world since it was fetched, so every call here is
        // null-conditional.
        foreach ((_, int actorId) in _npcIdsOnRuntime)
        {
            var entity = World.TryGetEntity(actorId);
            entity?.StopMoving();
            entity?.RemoveOverrideAgentSpeed();
            entity?.RemoveSkipOverridingDialogue();
            entity?.RemoveOverrideOnSpeakAnimation();
            entity?.RemoveKeepFacing();
            entity?.RemoveDisableDropShadow();
            entity?.RemoveOverrideDropShadow();
            entity?.RemoveAnimationOverload();
            entity?.RemoveCosmeticSprite();
            entity?.RemoveAgentPause();
            entity?.RemoveAgentPauseRuntime();
            entity?.RemoveDisableAgent();
            entity?.StopEmote();
            entity?.InteractionTarget().RemoveSkipAllTalk();
        }

        OnStopImpl();

        Entity.RemoveStateMachine();
        OnDestroyed();
        return Wait.Stop;
    }

    /// <summary>
    /// Interrupt ends the routine only when SupportsInterrupted is true, and Skip and Stop always
    /// end it. Any other message gets only the base handling. Ending calls SkipAndStop and then
    /// transitions to Finish, whose own SkipAndStop call is then a no-op.
    /// </summary>
    protected override void OnMessage(Bang.Components.IMessage message)
    {
        base.OnMessage(message);

        if (message is Messages.InterruptMessage)
        {
            if (!SupportsInterrupted)
            {
                return;
            }
        }
        else if (message is not Messages.SkipMessage && message is not Messages.StopMessage)
        {
            return;
        }

        SkipAndStop();
        Transition(Finish);
    }

    /// <summary>
    /// Shows <paramref name="text"/> in a floating balloon over this routine's entity; the balloon goes away by itself.
    /// </summary>
    protected void Say(string text)
    {
        World.AddEntity(new Bang.Components.PositionComponent(Entity.GetGlobalPosition()), new Components.FloatingBalloonComponent(text));
    }

    /// <summary>
    /// When false, every fetch gets DoNotActivate added, so this routine never activates its
    /// actors.
    /// </summary>
    protected virtual bool ActivateOnStart => true;

    protected Entity? TryFetchRequiredActor(Core.NpcId id, NpcInitializeFlags flags) =>
        TryFetchRequiredActor(id, Assets.ClothesKind.None, flags);
    
    /// <summary>
    /// Throwing variant of TryFetchRequiredActor. CallerMemberName fills caller with the calling
    /// method's name, for example Go, so the exception says where the fetch failed; the type name
    /// is used when caller is null.
    /// </summary>
    protected Entity FetchRequiredActor(Core.NpcId id, Assets.ClothesKind clothes = Assets.ClothesKind.None, 
        NpcInitializeFlags flags = NpcInitializeFlags.DoNotActivate, [CallerMemberName] string? caller = null)
    {
        var actor = TryFetchRequiredActor(id, clothes, flags);
        if (actor == null)
        {
            throw new Bang.StateMachines.InvalidStateMachineException($"Unable to find actor for '{id}' at '{caller ?? GetType().Name}'.");
        }

        return actor;
    }
    /// <summary>
    /// Reuses the cached entity when its id still resolves in the world, activating it only if
    /// activation is allowed and it is deactivated. When the id is unknown or its entity is gone,
    /// the NPC is fetched and initialized anew and the cache entry is replaced. A failed fetch
    /// returns null and leaves the cache as it was.
    /// </summary>
    protected Entity? TryFetchRequiredActor(Core.NpcId id, Assets.ClothesKind clothes, NpcInitializeFlags flags)
    {
        if (!ActivateOnStart)
        {
            flags |= NpcInitializeFlags.DoNotActivate;
        }

        if (_npcIdsOnRuntime.TryGetValue(id, out int actorId))
        {
            var character = World.TryGetEntity(actorId);
            if (character != null)
            {
                // In case this is the first time we fetch it, we should activate it.
                if (!flags.HasFlag(NpcInitializeFlags.DoNotActivate) && character.IsDeactivated)
                {
                    character.Activate();
                }

                return character;
            }
        }
        
        var c = Services.NpcServices.TryFetchAndInitializeNpc(World, id, clothes, flags);
        if (c == null)
        {
            return null;
        }
        _npcIdsOnRuntime[id] = c.EntityId;
        
        return c;
    }
}
