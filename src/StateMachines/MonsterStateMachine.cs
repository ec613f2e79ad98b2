/*
 * Runs a monster whose behaviour comes from a MonsterAiTemplate asset, fetched on first use from
 * the _monsterAi id. Each state is a thin loop: it runs one of the template's AI routines through
 * WaitForAiStateRoutine, then picks the next state from the template's search and check
 * conditions. Start leads to Idle, Idle to Chase or Flee, Chase to Attack, Flee or Idle, and Stun
 * and Flee end in GetState, which picks again. _currentAiState records the last routine started,
 * so the GoTo override can call its ExitState before switching.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Ai;
using Road.Components.Damage;
using Road.Messages;
using Road.Services;
using Road.StateMachines.AiStates;
using System.Numerics;
using Murder.Attributes;
using Murder.Helpers;
using Bang.Components;

namespace Road.StateMachines;

public class MonsterStateMachine : StateMachine
{
    [Serialize]
    [GameAssetId(typeof(MonsterAiTemplate))]
    private readonly Guid _monsterAi = Guid.Empty;

    private readonly Lazy<MonsterAiTemplate> _template;

    private IAiStateBase? _currentAiState;

    /// <summary>
    /// How afraid this entity is of its target.
    /// </summary>
    [ShowInEditor] private int _fear = 0;

    private int _target = -1;

    public MonsterStateMachine()
    {
        State(Start);

        _template = new(() =>
        {
            MonsterAiTemplate? template = Game.Data.TryGetAsset<MonsterAiTemplate>(_monsterAi);
            return template;
        });
    }

    protected override void OnMessage(IMessage message)
    {
        var template = _template.Value;
        
        if (message is AnimationCompleteMessage)
        {
            return;
        }
        
        // Should I stop chasing? -> No, let it chase so it will continue after stun
        if (message is StunMessage stunMessage)
        {
            return;
        }
        
        // The target is updated in every state, but only Idle is interrupted; other states keep
        // running and read the new id later.
        if (message is AttackedByMessage attacked)
        {
            _target = attacked.Attacker;
            if (Name is "Idle")
            {
                SwitchState(Chase);
            }
            return;
        }
    }
    
    private IEnumerator<Wait> Start()
    {
        Entity.SetFacing(DirectionHelper.Random());
        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> GetState()
    {
        MonsterAiTemplate ai = _template.Value;
        // _target is an out argument, so the search overwrites it even when it returns false.
        if (ai.FindTarget.Search(World, Entity, out _target))
        {
            yield return GoTo(Chase);
        }
        else if (ai.FleeCondition is not null && ai.FleeCondition.Search(World, Entity, out _target))
        {
            if (_fear >= ai.Courage)
            {
                yield return GoTo(Flee);
            }
            else if (Game.Random.TryWithChanceOf(ai.FearChance))
            {
                _fear++;
            }
        }
        
        if (Entity.TryGetAttackedBy() is { } attackedBy)
        {
            // Did someone just shoot me?
            _target = attackedBy.Attacker;
            yield return GoTo(Chase);
        }

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        var template = _template.Value;
        while (true)
        {
            // During a cutscene (a FreezeWorldComponent exists) no targets are sought, but the
            // idle routine below still runs.
            if (!IsDuringCutscene(World))
            {
                if (template.FindTarget.Search(World, Entity, out _target))
                {
                    if (Random.Shared.TryWithChanceOf(75))
                    {
                        SetEmoji(EmojiType.Exclamation);
                    }

                    if (template.IdleExit is not null)
                    {
                        yield return WaitForAiStateRoutine(template.IdleExit);
                    }

                    yield return GoTo(Chase);
                }
                else if (template.FleeCondition is not null && template.FleeCondition.Search(World, Entity, out _target))
                {
                    if (_fear >= template.Courage)
                    {
                        yield return GoTo(Flee);
                    }
                    else if (Game.Random.TryWithChanceOf(template.FearChance))
                    {
                        _fear++;
                    }
                }
                
                if (Entity.TryGetAttackedBy() is { } attackedBy)
                {
                    // Did someone just shoot me?
                    _target = attackedBy.Attacker;
                    if (template.IdleExit is not null)
                    {
                        yield return WaitForAiStateRoutine(template.IdleExit);
                    }

                    yield return GoTo(Chase);
                }
            }

            // Each pass waits for the whole idle routine, so targets are only checked between its
            // runs.
            yield return WaitForAiStateRoutine(template.IdleState);
        }
    }

    private IEnumerator<Wait> StunState()
    {
        var template = _template.Value;
        yield return WaitForAiStateRoutine(template.StunState!);
        
        // The stun component is removed only after the stun routine ends; GetState then chooses
        // the next state.
        Entity.RemoveStun();
        yield return GoTo(GetState);
    }

    private IEnumerator<Wait> Flee()
    {
        MonsterAiTemplate template = _template.Value;

        // Reset on entering Flee, so fear builds up from zero again afterwards.
        _fear = 0;
        yield return WaitForAiStateRoutine(template.FleeState, _target);
        yield return GoTo(GetState);
    }

    private IEnumerator<Wait> Chase()
    {
        MonsterAiTemplate template = _template.Value;

        while (true)
        {
            // ChangeTarget and the flee search write to locals, so _target changes only on a match
            // or when actually fleeing.
            if (template.ChangeTarget is not null && template.ChangeTarget.Search(World, Entity, out var newTarget))
            {
                _target = newTarget;
            }
            yield return WaitForAiStateRoutine(template.ChaseState, _target);

            // Order after each chase run: flee or build fear, then attack when InTargetRange
            // holds, then give up when KeepChasing fails, a cutscene runs or no path is possible.
            if (template.FleeCondition is not null && template.FleeCondition.Search(World, Entity, out var target))
            {
                if (_fear >= template.Courage)
                {
                    _target = target;
                    yield return GoTo(Flee);
                }
                else if (Game.Random.TryWithChanceOf(template.FearChance))
                {
                    _fear++;
                }
            }
            else if (template.InTargetRange is not null && template.InTargetRange.Check(World, Entity, _target))
            {
                yield return GoTo(Attack);
            }
            else if (!template.KeepChasing.Check(World, Entity, _target) || IsDuringCutscene(World))
            {
                if (Random.Shared.TryWithChanceOf(75))
                {
                    SetEmoji(EmojiType.Confused);
                }
                yield return GoTo(Idle);
            }
            else if (Entity.HasPathNotPossibleMessage())
            {
                SetEmoji(EmojiType.Confused);
                yield return GoTo(Idle);
            }
            yield return Wait.NextFrame;
        }
    }

    private bool IsDuringCutscene(World world) => world.TryGetUniqueFreezeWorld() is FreezeWorldComponent;

    private IEnumerator<Wait> Attack()
    {
        MonsterAiTemplate template = _template.Value;

        // Attack if we haven't already
        if (template.AttackState is not null)
        {
            yield return WaitForAiStateRoutine(template.AttackState, _target);
        }
        else
        {
            // Uses the two-argument overload, so the idle routine still receives the target id.
            yield return WaitForAiStateRoutine(template.IdleState, _target);
        }

        if (template.KeepChasing.Check(World, Entity, _target) && !IsDuringCutscene(World))
        {
            yield return GoTo(Chase);
        }
        else
        {
            yield return GoTo(Idle);
        }
    }

    private void SetEmoji(EmojiType emoji)
    {
        // An existing emoji is not replaced; a new one is stamped with Game.Now.
        if (!Entity.HasEmoji())
            Entity.SetEmoji(emoji, Game.Now);
    }

    private Wait WaitForAiStateRoutine(IAiStateBase state, int targetId)
    {
        _currentAiState = state;

        // Simple routines ignore targetId, targeted ones receive it, and any other type throws; no
        // EnterState call is made on this path.
        return state switch
        {
            IAiSimpleState simpleAiState => Wait.ForRoutine(simpleAiState.State(World, Entity)),
            IAiTargetedState targetedAiState => Wait.ForRoutine(targetedAiState.State(World, Entity, targetId)),
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }

    private Wait WaitForAiStateRoutine(IAiSimpleState state)
    {
        _currentAiState = state;

        state.EnterState(World, Entity);
        return Wait.ForRoutine(state.State(World, Entity));
    }

    protected override Wait GoTo(Func<IEnumerator<Wait>> routine)
    {
        // Ends the running AI routine's state and forgets it, so a later GoTo does not exit it
        // twice.
        _currentAiState?.ExitState(World, Entity);
        _currentAiState = null;
        
        return base.GoTo(routine);
    }
}
