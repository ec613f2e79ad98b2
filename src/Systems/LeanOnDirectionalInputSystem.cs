/*
 * Lets the player lean on an entity with a LeanComponent by holding a direction into it, and stand
 * up again by holding a direction out of it. Update runs CheckToLean while the player is not
 * leaning and CheckToStandupUp while they are. Three fields carry state between frames: which lean
 * target is being pushed toward, when that push or exit hold began, and when the lean started. The
 * Lean coroutine freezes the world while it starts the animation override. It can also start
 * WatchForInput, which sends an interact message after the enter direction is held. A lean whose
 * animation does not loop ends itself when the animation completes.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Input;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Murder.Components;

namespace Road.Systems;

[Filter(typeof(LeanComponent),typeof(CollisionCacheComponent))]
public class LeanOnDirectionalInputSystem : IUpdateSystem
{
    private const int MoveAxis = 100;

    /// <summary>
    /// -1 means no lean target is being pushed toward. A value of 0 in _timeStartedWaitingOnImpulse
    /// means no hold is being timed.
    /// </summary>
    int _targetEntity = -1;   
    float _timeStartedWaitingOnImpulse = 0;
    float _leanAt = 0;
    public void Update(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }

        if (!player.HasIsLeaning())
        {
            // When the player is not pushing toward any eligible target, the hold timer resets, so
            // the next push starts timing from scratch.
            if(!CheckToLean(context, player))
            {
                _targetEntity = -1;
                _timeStartedWaitingOnImpulse = 0;
            }
        }
        else
        {
            // The stand-up hold timer restarts on any frame where the exit input is not valid.
            if (!CheckToStandupUp(context.World, player))
            {
                _timeStartedWaitingOnImpulse = 0;
            }
        }

    }

    private bool CheckToLean(Context context, Entity player)
    {
        // While skills, the agent or the sit skill are stopped, or the agent runtime is paused,
        // leaning cannot start.
        if(player.HasStopSkills() ||
                player.HasDisableAgent() ||
                player.HasAgentPauseRuntime() ||
                player.HasStopSelectedSkillOf(StopSelectedFlags.Sit))
        {
            return false;
        }

        if(player.TryGetAgentImpulse() is not AgentImpulseComponent input ||
                input.Direction is not Murder.Helpers.Direction dir)
        {
            return false;
        }

        // The impulse is rounded to one of four directions before it becomes a flag, so a diagonal
        // push matches a single enter direction.
        dir = DirectionHelper.RoundTo4Directions(dir);
        DirectionFlags directionFlag = dir.ToDirectionFlag();

        foreach (var entity in context.Entities)
        {
            if (!entity.HasPlayerInside())
            {
                continue;
            }

            LeanComponent leanComponent = entity.GetLean();
            // The first entity the player is inside whose enter directions include this flag is
            // taken; any later ones are not checked.
            if (leanComponent.SupportedEnterDirections.HasFlag(directionFlag))
            {
                // The first frame on a new target starts the timer. The lean only fires once the
                // same target has been pushed toward for more than 0.25 s. Example: a push
                // starting at Now = 3.0 leans on the first update after 3.25.
                if(_targetEntity != entity.EntityId)
                {
                    _targetEntity = entity.EntityId;
                    _timeStartedWaitingOnImpulse = Game.Now;
                }
                else if(Game.Now - _timeStartedWaitingOnImpulse > 0.25f)
                {
                    player.SetFacing(dir);
                    entity.RunCoroutine(Lean(context.World, player, entity, leanComponent));
                    player.SetIsLeaning(Game.Now, entity.EntityId);
                    _leanAt = Game.Now;
                }
                // This returns true while the player is still only pushing, so Update does not
                // reset the timer before the lean fires.
                return true;
            }
        }

        return false;
    }
    
    private bool CheckToStandupUp(World world, Entity player)
    {
        // Stand-up input is ignored for 0.81 s after the lean starts.
        if(Game.Now - _leanAt < 0.81f)
        {
            return false;
        }

        Vector2 inputDir = Game.Input.GetAxis(MoveAxis)!.Value;
        if (!inputDir.HasValue())
        {
            return false;
        }

        Murder.Helpers.Direction dir = Murder.Helpers.DirectionHelper.FromVectorWith4Directions(inputDir);
        Murder.Helpers.DirectionFlags directionFlag = dir.ToDirectionFlag();

        // If we didn't set _targetEntity (for instance, when we quit the game and come back)
        // we need to find it.
        Entity? target = world.TryGetEntity(_targetEntity);
        // _targetEntity can be -1 while the player is still leaning, so the target stored in
        // IsLeaning is used instead.
        if(target is null && player.TryGetIsLeaning() is IsLeaningComponent isLeaning)
        {
            target = world.TryGetEntity(isLeaning.TargetEntity);
        }

        // If no target can be found, any direction is accepted for standing up.
        if (target is not null && !target.GetLean().SupportedExitDirections.HasFlag(directionFlag))
        {
            return false;
        }   
        
        // 0 marks an unstarted timer. The exit direction must then stay valid for more than 0.15
        // s; one invalid frame returns false and Update sets the timer back to 0.
        if (_timeStartedWaitingOnImpulse == 0)
        {
            _timeStartedWaitingOnImpulse = Game.Now;
        }
        else if (Game.Now - _timeStartedWaitingOnImpulse > 0.15f)
        {
            StopLeaning(player);
            player.SetFacing(dir);
        }

        return true;
    }

    private void StopLeaning(Entity player)
    {
        player.RemoveIsLeaning();
        player.RemoveAnimationOverload();
        _targetEntity = -1;
        _timeStartedWaitingOnImpulse = 0f;
    }

    public IEnumerator<Wait> Lean(World world, Entity player, Entity leanEntity, LeanComponent leanComponent)
    {
        // The lean loops unless its component has the DoNotLoop flag.
        bool isLoop = !leanComponent.Flags.HasFlag(LeanFlags.DoNotLoop);

        // The freeze ends when the using block exits: after the 1 s wait for looping leans, or
        // straight after the animation starts for non-looping ones.
        using (var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.AllowDamage))
        {
            var properties = Murder.Services.AnimationOverloadProperties.OverrideFacingDirection;
            if (isLoop)
            {
                properties |= Murder.Services.AnimationOverloadProperties.Loop;
            }

            var animation = LibraryServices.TryGetAnimation(leanComponent.Animation);
            player.PlayAnimationOverload(leanComponent.Animations, properties, customSprite: animation);

            if (isLoop)
            {
                yield return Wait.ForSeconds(1f);
            }
        }

        // The input watcher runs only when InteractAfter has a value; otherwise waitForInput stays
        // null.
        Coroutine? waitForInput = leanComponent.InteractAfter == null? null :
                        CoroutineServices.RunCoroutine(world, WatchForInput(player, leanEntity, leanComponent.SupportedEnterDirections, leanComponent.InteractAfter.Value));

        if (!isLoop)
        {
            // A non-looping lean waits for the player's AnimationCompleteMessage, then stops
            // leaning and stops the input watcher if one is running.
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(player, 5);

            StopLeaning(player);
            
            waitForInput?.Stop(world);
        }
    }

    public static IEnumerator<Wait> WatchForInput(Entity player, Entity leanEntity, Murder.Helpers.DirectionFlags directionFlags, float interactAfterSeconds)
    {
        // The start time moves forward on every frame where the input does not match. The interact
        // message therefore needs the direction held without a break for longer than
        // interactAfterSeconds. Example: with 0.5 s and a hold starting at 2.0, it fires on the
        // first frame after 2.5.
        float startedContinuePressingAt = Game.Now;

        yield return Wait.NextFrame;
        // The watch ends without interacting once the player is inactive or no longer leaning.
        while (player.IsActive && player.HasIsLeaning())
        {
            // We are searching for this direction
            bool directionMatches = false;
            Vector2 inputDir = Murder.Game.Input.GetAxis(MoveAxis)!.Value;
            if (inputDir != Vector2.Zero)
            {
                Murder.Helpers.DirectionFlags inputDirectionFlags = DirectionHelper.FromVectorWith4Directions(inputDir).ToDirectionFlag();
                // The match succeeds when the input's single direction is among the lean's enter
                // directions.
                directionMatches = directionFlags.HasFlag(inputDirectionFlags);
            }

            if (!directionMatches)
            {
                startedContinuePressingAt = Game.Now;
            }

            if (Game.Now > startedContinuePressingAt + interactAfterSeconds)
            {
                leanEntity.SendInteractMessage(player);
                yield break;
            }

            yield return Wait.NextFrame;
        }
    }
}
