/*
 * Runs a boss enemy as a chain of coroutine states that share the tree positions, the helper
 * entities and two counters. Intro loads six tree anchors and four helper entities, then waits for
 * the player to come close. Shuffle walks to a nearby tree, hides and teleports, and sometimes
 * repeats once before handing over to LookOutside. LookOutside stalks the player and then picks
 * among Jump, ThrowWeapon and a spinning chase, and each of these paths ends back in Shuffle. The
 * helpers are woken through ActivateProjectileTree.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Services;
using Murder.Utilities;
using Bang.Entities;
using Bang.StateMachines;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Core.Ai;
using Murder.Core.Physics;
using Bang;
using Murder.Core.Sounds;
using Bang.Components;
using Road.Components;
using Road.Services;
using Bang.Components;
using Bang.StateMachines;
using Murder.Messages;
using Road.Core;
using static Road.Services.RoadSoundServices;
using Murder.Data;
using Bang.Contexts;
using Murder.Diagnostics;

namespace Road.StateMachines.Enemies;

public partial class EnemyDreamer : CutsceneStateMachine
{
    [Serialize]
    private readonly AssetRef<PrefabAsset> _projectile;

    [Serialize, ShowInEditor]
    private readonly Portrait _hitGroundFx = new();
     
    /// <summary>
    /// Six anchor positions read in Intro. Shuffle walks to one of them, and HideAndTeleport picks
    /// its landing spot from all six.
    /// </summary>
    private ImmutableArray<Vector2> _trees = ImmutableArray<Vector2>.Empty;
    /// <summary>
    /// The four helper entities, indexed by ActivateProjectileTree.
    /// </summary>
    private ImmutableArray<Entity> _treesHelpers = ImmutableArray<Entity>.Empty;

    private Vector2 _currentTarget;

    /// <summary>
    /// Set after a jump is chosen so that the next LookOutside pass cannot choose Jump again.
    /// </summary>
    private bool _justJumped = false;

    /// <summary>
    /// Counts LookOutside passes since the last throw, and it only decreases while no throw is
    /// picked.
    /// </summary>
    private int _helpersCooldown = 0;

    public EnemyDreamer() : base()
    {
        State(Intro);
    }

    private IEnumerator<Wait> Intro()
    {
        // Anchors live on the "battle-points" target, while the helpers are separate targets that
        // share the tree names.
        var battleTarget =  FetchRequiredTarget("battle-points", "Intro");
        _trees = 
        [
            FetchRequiredAnchor(battleTarget, "tree_1", "Intro"),
            FetchRequiredAnchor(battleTarget, "tree_2", "Intro"),
            FetchRequiredAnchor(battleTarget, "tree_3", "Intro"),
            FetchRequiredAnchor(battleTarget, "tree_4", "Intro"),
            FetchRequiredAnchor(battleTarget, "tree_5", "Intro"),
            FetchRequiredAnchor(battleTarget, "tree_6", "Intro"),
        ];

        _treesHelpers = 
        [
            FetchRequiredTarget("tree_1", "Intro"),
            FetchRequiredTarget("tree_2", "Intro"),
            FetchRequiredTarget("tree_3", "Intro"),
            FetchRequiredTarget("tree_4", "Intro"),
        ];

        // Polls once per frame and only leaves once the player is within 80 units.
        while(true)
        {
            var player = World.TryGetUniqueEntityPlayer();
            // With no player the routine ends and the machine stays in Intro without advancing.
            if (player is null) 
            { 
                GameLogger.Error("Where's the player?", "Intro");
                yield break;
            }

            Vector2 myPosition = Entity.GetPosition().ToVector2();
            Vector2 playerPosition = player.GetPosition().ToVector2();

            if (Calculator.DistanceCheck(myPosition, playerPosition, 80))
            {
                yield return GoTo(Shuffle);
            }
            
            yield return Wait.NextFrame;
        }
    }


    private IEnumerator<Wait> Shuffle()
    {
        // The removals below only change this local copy, so every Shuffle starts again from all
        // six trees.
        var availableTrees = _trees; 

        // Find the tree I'm closer to
        Vector2 myPosition = Entity.GetPosition().ToVector2();
        (Vector2 targetPosition, int nextIndex) = GetNearestTree(myPosition, availableTrees);

        // Removing the walked-to tree keeps the optional second hop from choosing it again.
        availableTrees = availableTrees.RemoveAt(nextIndex);

        yield return Wait.ForRoutine(MoveTo(targetPosition));

        // The teleport picks from the full _trees, so the boss can reappear anywhere, including
        // the tree it just left.
        yield return Wait.ForRoutine(HideAndTeleport());

        // Half the time the boss makes a second walk and hide to one of the five remaining trees.
        if (Game.Random.FlipACoin())
        {
            // Travel from the current position to the next one
            int nextSpot = Game.Random.Next(0, availableTrees.Length);
            targetPosition = availableTrees[nextSpot];

            availableTrees = availableTrees.RemoveAt(nextSpot);

            yield return Wait.ForRoutine(MoveTo(targetPosition));
            yield return Wait.ForRoutine(HideAndTeleport());
        }

        yield return GoTo(LookOutside);
    }

    private IEnumerator<Wait> LookOutside()
    {
        var player = World.TryGetUniqueEntityPlayer();
        if (player is null) 
        { 
            GameLogger.Error("Where's the player?", "LookOutside");
            yield break;
        }
        
        // The boss walks toward where the player was for 1 to 2 seconds, stops, and pauses for 0.3
        // to 0.5 seconds before deciding what to do.
        Entity.SetPathfind(player.GetPosition().ToVector2(), PathfindAlgorithmKind.Astar);
        yield return Wait.ForSeconds(Game.Random.NextFloat(1,2));
        Entity.StopMoving();
        yield return Wait.ForSeconds(Game.Random.NextFloat(0.3f,0.5f));

        // A jump is possible on at most every other pass, because a pass that skips it clears the
        // flag.
        if (!_justJumped && Game.Random.FlipACoin())
        {
            _justJumped = true;
            yield return GoTo(Jump);
        }
        else
        {
            _justJumped = false;
        }

        Entity.PlayAnimationOverload("prepare", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.Freeze);
        yield return Wait.NextFrame; // prepare animation needs a frame
        // The timeout is 1 second, so a missed completion message cannot stall the state.
        yield return Wait.ForMessage<AnimationCompleteMessage>(1);

        // After a throw the counter is 3, and the passes that see 3, 2 and 1 each decrement it, so
        // three passes must go by before another throw is possible.
        if (_helpersCooldown <= 0 && Game.Random.FlipACoin())
        {
            _helpersCooldown = 3;
            yield return GoTo(ThrowWeapon);
        }
        else 
        {
            _helpersCooldown = _helpersCooldown - 1;
        }

        // The spin attack needs the player within 120 units plus a coin flip, and otherwise the
        // state goes straight back to Shuffle.
        if (IsPlayerWithin(120) && Game.Random.FlipACoin())
        {
            Entity.PlayAnimationOverload("spin-attack");
            yield return Wait.ForSeconds(0.1f);

            // Deal damage
            var damage = Entity.FetchRequiredChild("spin-damage");
            // The damage child stays active for the whole chase and is turned off only after the
            // loop.
            damage.Activate();

            // Slow this boy
            Entity.SetAgentSpeedMultiplier(0, 0.5f);

            // Chase
            float chaseDuration = 3.5f;
            // For 3.5 seconds of game time the boss re-targets the player every frame with direct
            // pathing, at half speed.
            while (chaseDuration > 0)
            {
                chaseDuration -= Game.DeltaTime;

                player = World.TryGetUniqueEntityPlayer();
                if (player is null) 
                { 
                    GameLogger.Error("Where's the player?", "LookOutside");
                    yield break;
                }
                
                Entity.SetPathfind(player.GetPosition().ToVector2(), PathfindAlgorithmKind.Direct);
                yield return Wait.NextFrame;
            }
            // Disable and end
            Entity.RemoveAgentSpeedMultiplier();
            // Movement stops and the damage child turns off before the tired animation, so the
            // 2-second rest cannot hurt the player.
            Entity.StopMoving();
            damage.Deactivate();
            
            // Tired
            Entity.PlayAnimationOverload("tired");
            yield return Wait.ForSeconds(2);
            Entity.RemoveAnimationOverload();

            // Back to shuffle            
            yield return GoTo(Shuffle);
        }

        // Back to being chill
        yield return GoTo(Shuffle);
    }

    /// <summary>
    /// Makes two leaps at the player, each followed by a landing hit, then pauses 0.5 seconds and
    /// returns to Shuffle.
    /// </summary>
    private IEnumerator<Wait> Jump()
    {
        for (int i = 0; i < 2; i++)
        {
            Entity.PlayAnimationOverload("jump_prepare", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.Freeze);
            yield return Wait.NextFrame; // prepare animation needs a frame
            yield return Wait.ForMessage<AnimationCompleteMessage>(1f);

            // Set jump animation
            Entity.PlayAnimationOverload("jump");

            // Set jump parameters
            Entity? target = World.TryGetUniqueEntityPlayer();
            if (target is null) 
            {
                GameLogger.Error("Where's the player?", "Jump");
                yield break;
            }
            Vector2 myPosition = Entity.GetPosition().ToVector2();
            Vector2 targetPosition = target.GetPosition().ToVector2();

            var jumpDamage = Entity.FetchRequiredChild("jump-damage");
            var health = Entity.FetchRequiredChild("health");

            // Deal the damage!
            Vector2 playerPosition = target.GetPosition().ToVector2();

            const float jumpTime = 1;
            // The horizontal target is fixed at takeoff, so a player who moves during the second
            // it takes can dodge the landing spot.
            Entity.SetMoveToPerfect(playerPosition, jumpTime, Murder.Utilities.EaseKind.CircInOut);

            float currentTime = 0;
            while (currentTime < jumpTime)
            {
                currentTime += Game.DeltaTime;
                float progress = currentTime / jumpTime; // Ease functions take a 0.0f-1.0f progress

                // Height eases out toward 38 as progress reaches 1. For example, at progress 0.5,
                // CircOut gives about 0.87, which is about 33 units up.
                Entity.SetVerticalPosition(Ease.CircOut(progress) * 38);

                // After 30% of the flight the health child is off, so the boss can't be hit for
                // most of the airtime. It turns back on once the flight loop ends.
                if (progress > 0.3f)
                {
                    health.Deactivate();
                }

                yield return Wait.NextFrame;
            }
            health.Activate();
            // jumpDamage is turned on at landing and turned off after the landing pause.
            jumpDamage.Activate();

            // Enough time for hurt state
            var ground = World.CreateQuickSprite(new QuickSpriteInfo(_hitGroundFx));
            // The impact effect is placed at the landing position and drawn with a YSortOffset of
            // -12.
            ground.SetPosition(Entity.GetPosition());
            var sprite = ground.GetSprite();
            sprite.YSortOffset = - 12;
            ground.SetSprite(sprite);
            
            float groundTime = 0.1f;
            currentTime = 0;
            // Over 0.1 seconds the height drops from 32 to 0 using CircIn of the remaining
            // progress.
            while (currentTime < groundTime)
            {
                currentTime += Game.DeltaTime;
                float progress = currentTime / groundTime;
                Entity.SetVerticalPosition(Ease.CircIn(1 - progress) * 32);

                yield return Wait.NextFrame;
            }


            ((MonoWorld)World).Camera.Shake(0.2f, 0.2f);
            // Plays "jump-hit" and then "idle_s" as the squish and camera shake land.
            Entity.PlayAnimationOverload(["jump-hit", "idle_s"], AnimationOverloadProperties.IgnoreFacing);
            Entity.SetSquish(EaseKind.QuadOut, Game.Now, 0.2f, 0.1f);

            // The landing damage stays active for this 0.75-second pause.
            yield return Wait.ForSeconds(0.75f);

            Entity.RemoveAnimationOverload();
            jumpDamage.Deactivate();
            jumpDamage = null!;
            health = null!;
        }

        yield return Wait.ForSeconds(0.5f);

        yield return GoTo(Shuffle);
    }

    private IEnumerator<Wait> PlayThrowAnimation()
    {
        Entity.PlayAnimationOverload("throw_s", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.Freeze);
        yield return Wait.NextFrame; // prepare animation needs a frame
        yield return Wait.ForMessage<AnimationCompleteMessage>(1f);
        Entity.PlayAnimationOverload("no_weapon");
    }

    /// <summary>
    /// Wakes one helper by index, and indexes at or beyond the helper count are ignored. The helper
    /// reacts to the interact message by healing and starting to shoot.
    /// </summary>
    private void ActivateProjectileTree(int currentIndex)
    {
        if (currentIndex >= _treesHelpers.Length) return;

        _treesHelpers[currentIndex].SendInteractMessage();
    }

    /// <summary>
    /// Returns false when there is no player, after logging the error.
    /// </summary>
    private bool IsPlayerWithin(float distance)
    {
        var player = World.TryGetUniqueEntityPlayer();
        if (player is null) 
        {
            GameLogger.Error("Where's the player?", "IsPlayerWithin");
            return false;
        }

        Vector2 playerPosition = player.GetPosition().ToVector2();
        Vector2 myPosition = Entity.GetPosition().ToVector2();

        return Calculator.DistanceCheck(playerPosition, myPosition, distance);
    }

    /// <summary>
    /// Returns the closest tree that lies at least 16 units away, or (Vector2.Zero, -1) when every
    /// tree is nearer than that.
    /// </summary>
    private (Vector2 nearestTree, int nextIndex) GetNearestTree(Vector2 myPosition, ImmutableArray<Vector2> availableTrees)
    {            
        Vector2 nearestTree = Vector2.Zero;
        float nearestTreeSquared = float.MaxValue;

        // Distances are compared squared, so 256 is 16 units. From (0,0), trees at (10,0), (30,0)
        // and (0,40) give 100, 900 and 1600: the first is skipped and (30,0) wins.
        float minDistance = 16*16;

        int nextIndex = -1;

        // Find the nearest tree available
        for (int i = 0; i < availableTrees.Length; i++) 
        {
            Vector2 treePosition = availableTrees[i];
            float squaredDistance = (myPosition-treePosition).LengthSquared();

            if (squaredDistance < minDistance) 
            { 
                continue;
            }

            if (squaredDistance < nearestTreeSquared)
            {
                nearestTreeSquared = squaredDistance;
                nearestTree = treePosition;
                nextIndex = i;
            }
        } 

        return (nearestTree, nextIndex);
    }


    /// <summary>
    /// Finishes only after both the move-to and pathfind components are gone from the entity.
    /// </summary>
    private IEnumerator<Wait> MoveTo(Vector2 target)
    {
        Entity.SetPathfind(target, PathfindAlgorithmKind.Astar);

        while (Entity.HasMoveTo() || Entity.HasPathfind())
        {
            yield return Wait.NextFrame;
        }    
    }

    private IEnumerator<Wait> HideAndTeleport()
    {
        Entity.PlayAnimationOverload(["hide", "hidden"], AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreFacing);
        yield return Wait.NextFrame; // prepare animation needs a frame
        // Waits up to 1.4 seconds for the hide animation, then holds "hidden" for 0.2 seconds
        // before the position jump.
        yield return Wait.ForMessage<AnimationCompleteMessage>(1.4f);
        Entity.PlayAnimationOverload("hidden");

        // Hide for some seconds
        yield return Wait.ForSeconds(0.2f);
        Entity.RemoveAnimationOverload();
        
        // Chose next position at random
        Vector2 target = _trees[Game.Random.Next(0, _trees.Length)];
        // The position is set directly, and the animation override was removed first, so the boss
        // reappears in its normal animation.
        Entity.SetPosition(target);

        // Wait a bit to complete
        yield return Wait.ForSeconds(0.2f);
    }
}
