using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public class FollowShadowOnWeaponCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Added 1.5 seconds after the first dialogue starts, through a world callback instead of this
    /// coroutine.
    /// </summary>
    [GameAssetId<TodoAsset>]
    public readonly Guid ReturnToParty = Guid.Empty;

    /// <summary>
    /// Added only on the Entrance branch, 1.5 seconds after the second dialogue starts.
    /// </summary>
    [GameAssetId<TodoAsset>]
    public readonly Guid TodoCutVines = Guid.Empty;
    
    public FollowShadowOnWeaponCutscene()
    {
        State(Run);
    }

    public IEnumerator<Wait> Run()
    {
        var player = World.GetUniqueEntityPlayer();
        var thief = FetchRequiredTarget("thief");
        var bottle = FetchRequiredTarget("bottle");
        Vector2 shelfHide = FetchRequiredAnchor("thief1");

        yield return Wait.ForSeconds(2);
        
        thief.SetPathfind(shelfHide);

        // Polls every frame with no timeout until the thief stops moving.
        while(thief.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        // Distances are compared squared to avoid a square root. With a cell size of c, the player
        // must be within 4c, checked as (4c)^2.
        double minimumDistance = Math.Pow(Grid.CellSize * 4, 2);
        
        while (true)
        {
            // If the player is destroyed or deactivated before coming close, the scene ends here
            // and the thief stays behind the shelf.
            if (player.IsDestroyed)
            {
                yield break;
            }

            if (player.IsDeactivated)
            {
                yield break;
            }

            var isPlayerClose = (player.GetGlobalPosition() - shelfHide).LengthSquared() < minimumDistance;
            if (isPlayerClose)
            {
                break;
            }
            
            yield return Wait.NextFrame;
        }
        
        // These block-scoped usings release the freeze and border as soon as the sprite swap is
        // done, before the thief runs to thief3.
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            thief.SetPathfind(FetchRequiredAnchor("thief2"));
            yield return Wait.ForSeconds(0.75f);
            
            thief.PlayAnimationOverload("fall", AnimationOverloadProperties.IgnoreProgress);
            // The bottle is activated at the animation event partway through "fall", and the code
            // then waits for the animation to complete.
            yield return Wait.ForMessage<AnimationEventMessage>(thief);
            
            /* Launch bottle */
            bottle.Activate();
            
            yield return Wait.ForMessage<AnimationCompleteMessage>(thief);
            // From here on, the thief's idle and run animations use the idle_empty_ and run_empty_
            // prefixes.
            thief.SetAgentSprite(thief.GetAgentSprite().WithIdleAndWalkPrefix("idle_empty_", "run_empty_"));
        }

        thief.SetMoveTo(FetchRequiredAnchor("thief3"));

        while(thief.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        thief.Deactivate();
        FetchRequiredTarget("exit").Deactivate();

        yield return Wait.ForSeconds(1f);

        Entity dialogue = StartTalkOnNoFreeze(_dialogs[0]);

        // The callback fires on the world after 1.5 seconds, independent of how long the loop
        // below runs.
        CoroutineServices.FireAfter(World, 1.5f, () =>
        {
            RoadSaveData save = SaveServices.GetOrCreateSave();
            ToDoServices.AddTodo(World, save, ReturnToParty, false, false);
        }, CoroutineFlags.None);
        
        var entrance = Entity.TryFetchChild("Entrance");
        var deeper = Entity.TryFetchChild("Deeper");
        // A missing child of either kind is reported under the name Entrance.
        if (entrance is null || deeper is null)
        {
            OnInvalidTarget("Entrance");
            yield break;
        }

        Entity sword = FetchRequiredTarget("sword");
        Entity vines = FetchRequiredTarget("vines");
        
        // Checks run in this order each frame. Entrance closes the vines and ends the loop. Deeper
        // plays its dialog once and is then destroyed. Sword ends the loop, and it activates the
        // vines and closes their collider only if the vines were not already active.
        while(true)
        {
            if (entrance.HasPlayerInside())
            {
                vines.Activate();
                vines.PlaySpriteAnimation("close", "closed");

                yield return Wait.ForSeconds(1.5f);
                // The first dialogue entity is destroyed and replaced by the second.
                dialogue.Destroy(); 
                dialogue = StartTalkOnNoFreeze(_dialogs[1]);

                yield return Wait.ForSeconds(1.5f);

                var save = SaveServices.GetOrCreateSave();
                ToDoServices.AddTodo(World, save, TodoCutVines, false, false);
                
                deeper.Destroy();
                break;
            }

            if (!deeper.IsDestroyed && deeper.HasPlayerInside())
            {
                // Talk is awaited, so polling pauses until that dialog finishes.
                yield return Wait.ForRoutine(Talk(_dialogs[2]));
                deeper.Destroy();
            }

            if (sword.HasPlayerInside())
            {
                if (vines.IsActive)
                {
                    break;
                }
                
                vines.Activate();

                var collider = vines.TryFetchChild("Collider");
                if (collider is null)
                {
                    break;
                }
                
                collider.PlaySpriteAnimation("closed");
                break;
            }
            
            yield return Wait.NextFrame;
        }
    }


}
