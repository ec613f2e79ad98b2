// Stand-in for the engine's entity helpers (Murder.Services.EntityServices), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;

namespace Murder.Services;

public static class EntityServices
{
    // Sprites.

    /// <summary>Plays <paramref name="animations"/> in turn on the entity's sprite; null when it has none.</summary>
    public static SpriteComponent? PlaySpriteAnimation(this Entity e, params ImmutableArray<string> animations)
    {
        if (e.TryGetSprite() is not SpriteComponent sprite)
        {
            return null;
        }

        SpriteComponent result = sprite with { NextAnimations = animations };
        e.SetSprite(result);
        e.SetAnimationStarted(Game.Now);
        e.RemoveAnimationComplete();
        return result;
    }

    public static SpriteComponent? PlaySpriteAnimation(this Entity e, IEnumerable<string> animations) => e.PlaySpriteAnimation([.. animations]);

    /// <summary>Plays <paramref name="animation"/> without looping.</summary>
    public static SpriteComponent? PlaySpriteAnimationOnce(this Entity e, string animation)
    {
        SpriteComponent? result = e.PlaySpriteAnimation(animation);
        if (result is not null)
        {
            e.SetDoNotLoop();
        }

        return result;
    }

    /// <summary>Queues <paramref name="animations"/> after the one playing.</summary>
    public static SpriteComponent? PlaySpriteAnimationNext(this Entity e, params ImmutableArray<string> animations)
    {
        if (e.TryGetSprite() is not SpriteComponent sprite)
        {
            return null;
        }

        SpriteComponent result = sprite with { NextAnimations = [sprite.CurrentAnimation, .. animations] };
        e.SetSprite(result);
        return result;
    }

    public static SpriteComponent? PlaySpriteAnimationNext(this Entity e, IEnumerable<string> animations) => e.PlaySpriteAnimationNext([.. animations]);

    /// <summary>Plays the animations when the entity's sprite asset has the first of them; null otherwise.</summary>
    public static SpriteComponent? TryPlaySpriteAnimation(this Entity e, params ImmutableArray<string> animations)
    {
        if (animations.IsDefaultOrEmpty || e.TryGetSprite() is not SpriteComponent sprite ||
            Game.Data.TryGetAsset<Murder.Assets.Graphics.SpriteAsset>(sprite.AnimationGuid) is not Murder.Assets.Graphics.SpriteAsset asset ||
            !asset.Animations.ContainsKey(animations[0]))
        {
            return null;
        }

        return e.PlaySpriteAnimation(animations);
    }

    /// <summary>Plays <paramref name="animation"/> with a y-sort offset on a sprite batch; null when the entity has no sprite.</summary>
    public static SpriteComponent? PlaySpriteAnimationWithOffsetAndBatch(this Entity e, string animation, int yOffset, int batch)
    {
        if (e.PlaySpriteAnimation(animation) is not SpriteComponent sprite)
        {
            return null;
        }

        SpriteComponent result = sprite with { YSortOffset = yOffset, TargetSpriteBatch = batch };
        e.SetSprite(result);
        return result;
    }

    /// <summary>Plays <paramref name="animations"/> in turn with a y-sort offset; null when the entity has no sprite.</summary>
    public static SpriteComponent? PlaySpriteAnimationWithOffset(this Entity e, int yOffset, params ImmutableArray<string> animations)
    {
        if (e.PlaySpriteAnimation(animations) is not SpriteComponent sprite)
        {
            return null;
        }

        SpriteComponent result = sprite with { YSortOffset = yOffset };
        e.SetSprite(result);
        return result;
    }

    /// <summary>Plays <paramref name="animation"/> unless it is already the current one; whether it did.</summary>
    public static bool TryPlayAfterWhenDifferent(this Entity e, string animation)
    {
        if (e.TryGetSprite() is not SpriteComponent sprite || sprite.CurrentAnimation == animation)
        {
            return false;
        }

        return e.PlaySpriteAnimation(animation) is not null;
    }

    /// <summary>Whether the entity's sprite asset has an animation named <paramref name="animation"/>.</summary>
    public static bool AnimationAvailable(this Entity e, string animation) =>
        e.TryGetSprite() is SpriteComponent sprite &&
        Game.Data.TryGetAsset<Murder.Assets.Graphics.SpriteAsset>(sprite.AnimationGuid) is Murder.Assets.Graphics.SpriteAsset asset &&
        asset.Animations.ContainsKey(animation);

    /// <summary>Whether the animation playing (overload first, then sprite) starts with <paramref name="prefix"/>.</summary>
    public static bool IsAnimatingStartingWith(this Entity e, string prefix)
    {
        if (e.TryGetAnimationOverload() is AnimationOverloadComponent overload)
        {
            return overload.CurrentAnimation.StartsWith(prefix, StringComparison.Ordinal);
        }

        return e.TryGetSprite() is SpriteComponent sprite && sprite.CurrentAnimation.StartsWith(prefix, StringComparison.Ordinal);
    }

    /// <summary>Plays <paramref name="animation"/> over the agent's own animation.</summary>
    public static void PlayAnimationOverload(this Entity e, string animation, AnimationOverloadProperties properties = AnimationOverloadProperties.None, int offset = 0, Guid? customSprite = null) =>
        e.PlayAnimationOverload([animation], properties, offset, customSprite);

    /// <summary>Plays <paramref name="animations"/> in turn over the agent's own animation.</summary>
    public static void PlayAnimationOverload(this Entity e, ImmutableArray<string> animations, AnimationOverloadProperties properties = AnimationOverloadProperties.None, int offset = 0, Guid? customSprite = null)
    {
        e.SetAnimationOverload(new AnimationOverloadComponent(animations,
            loop: properties.HasFlag(AnimationOverloadProperties.Loop),
            ignoreFacing: properties.HasFlag(AnimationOverloadProperties.IgnoreFacing),
            start: Game.Now, duration: -1, customSprite));
        e.RemoveAnimationComplete();
    }

    // Targets and hierarchy.

    /// <summary>The entity's target named <paramref name="name"/>, or its single target when no name is given.</summary>
    public static Entity? TryFindTarget(this Entity e, World world, string? name = null)
    {
        if (name is null)
        {
            return e.TryGetIdTarget() is IdTargetComponent target ? world.TryGetEntity(target.Target) : null;
        }

        return e.TryGetIdTargetCollection() is IdTargetCollectionComponent collection && collection.Targets is not null &&
            collection.Targets.TryGetValue(name, out int id) ? world.TryGetEntity(id) : null;
    }

    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Entity, HashSet<Entity>> _animationListeners = new();

    /// <summary>From now on, <paramref name="listener"/> also receives each animation event message sent to <paramref name="broadcaster"/>, until it is destroyed.</summary>
    public static void SubscribeToAnimationEvents(Entity listener, Entity broadcaster)
    {
        HashSet<Entity> listeners = _animationListeners.GetValue(broadcaster, b =>
        {
            HashSet<Entity> set = new();
            b.MessageReceived += (from, _, message) =>
            {
                if (message is not Murder.Core.Graphics.AnimationEventMessage) return;
                set.RemoveWhere(l => l.IsDestroyed);
                foreach (Entity l in set.ToArray())
                    if (!ReferenceEquals(l, from)) l.SendMessage(message);
            };
            return set;
        });
        listeners.Add(listener);
    }

    /// <summary>The entity's target named <paramref name="name"/>; logs when there is none.</summary>
    public static Entity? FetchTarget(this Entity e, World world, string name)
    {
        Entity? target = e.TryFindTarget(world, name);
        if (target is null)
        {
            GameLogger.Warning($"Unable to find target '{name}' of entity {e.EntityId}.");
        }

        return target;
    }

    /// <summary>The entity's target named <paramref name="name"/> in its own world; logs when there is none.</summary>
    public static Entity? FetchEntity(this Entity e, string name) => e.FetchTarget(e.OwnerWorld, name);

    /// <summary>Ids of the entity's targets whose names start with <paramref name="prefix"/>.</summary>
    public static IEnumerable<int> FindAllTargets(this Entity e, string prefix) =>
        e.TryGetIdTargetCollection()?.Targets?.Where(t => t.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(t => t.Value) ?? [];

    /// <summary>The topmost parent of the entity (itself when it has no parent).</summary>
    public static Entity? FindRootEntity(this Entity e)
    {
        Entity root = e;
        while (root.TryFetchParent() is Entity parent)
        {
            root = parent;
        }

        return root;
    }

    /// <summary>Id of the entity's target named <paramref name="name"/>, if it has one.</summary>
    public static int? FindTarget(this Entity e, string name) =>
        e.TryGetIdTargetCollection()?.Targets is ImmutableDictionary<string, int> targets && targets.TryGetValue(name, out int id) ? id : null;

    public static Entity? FindChild(Entity e, string name) => e.TryFetchChild(name);

    /// <summary>The child named <paramref name="name"/>; logs when there is none.</summary>
    public static Entity FetchRequiredChild(this Entity e, string name)
    {
        Entity? child = e.TryFetchChild(name);
        if (child is null)
        {
            GameLogger.Error($"Unable to find required child '{name}' of entity {e.EntityId}.");
        }

        return child!;
    }

    /// <summary>Whether <paramref name="child"/> is <paramref name="parent"/> or below it.</summary>
    public static bool IsChildOf(World world, Entity child, Entity parent)
    {
        for (Entity? e = child; e is not null; e = e.TryFetchParent())
        {
            if (e.EntityId == parent.EntityId) return true;
        }

        return false;
    }

    public static bool Exists(Entity? e) => e is not null && !e.IsDestroyed;

    public static void QueueActivation(Entity e) => e.Activate();

    // Position.

    /// <summary>Position in the world (its own plus its parents'), or null when destroyed or without a position.</summary>
    public static Vector2? GetGlobalPositionIfValid(this Entity? e)
    {
        if (e is null || e.IsDestroyed || !e.HasPosition())
        {
            return null;
        }

        Vector2 position = e.GetPosition().ToVector2();
        for (Entity? parent = e.TryFetchParent(); parent is not null; parent = parent.TryFetchParent())
        {
            if (parent.TryGetPosition() is Bang.Components.PositionComponent p) position += p.ToVector2();
        }

        return position;
    }

    public static bool IsInCamera(this Entity e, World world) => e.HasInCamera();

    /// <summary>The entity's scale; one when it has none.</summary>
    public static Vector2 FetchScale(this Entity e) => e.TryGetComponent(out ScaleComponent scale) ? scale.Scale : Vector2.One;

    // Facing.

    public static void TurnFaceTowards(this Entity e, Direction direction, float duration = 0)
    {
        Direction current = e.TryGetFacing()?.Direction ?? direction;
        e.SetFacing(direction);
        if (duration > 0 && current != direction)
        {
            e.SetFacingTurn(current, direction, duration);
        }
    }

    public static void TurnFaceTowards(this Entity e, Vector2 position, float duration = 0)
    {
        if (e.GetGlobalPositionIfValid() is Vector2 from && from != position)
        {
            e.TurnFaceTowards(DirectionHelper.FromVector(position - from), duration);
        }
    }

    public static void TurnFaceTowards(this Entity e, Entity target, float duration = 0)
    {
        if (target.GetGlobalPositionIfValid() is Vector2 position)
        {
            e.TurnFaceTowards(position, duration);
        }
    }

    // Agents.

    /// <summary>Whether the entity moves: it has a velocity other than zero, or a move it was ordered to make.</summary>
    public static bool IsMoving(Entity e) => e.TryGetVelocity() is VelocityComponent velocity && velocity.Velocity != Vector2.Zero
        || e.HasMoveTo() || e.HasComponent(MurderComponentTypes.MoveToTarget) || e.HasMoveToPerfect() || e.HasPathfind();

    public static void AddDisableAgent(this Entity e) => e.SetDisableAgent();

    public static void RemoveDisableAgent(this Entity e) => e.RemoveComponent(MurderComponentTypes.DisableAgent);

    public static void PauseAgent(this Entity e) => e.SetAgentPause();

    public static void UnpauseAgent(this Entity e) => e.RemoveAgentPause();

    /// <summary>Sets the speed multiplier in slot <paramref name="Priority"/>.</summary>
    public static void SetAgentSpeedMultiplier(this Entity e, int Priority, float speed)
    {
        var multipliers = e.TryGetComponent(out AgentSpeedMultiplierComponent current) ? current.SpeedMultipliers : ImmutableDictionary<int, float>.Empty;
        e.SetAgentSpeedMultiplier(multipliers.SetItem(Priority, speed));
    }

    public static void RemoveSpeedMultiplier(this Entity e, int Priority)
    {
        if (!e.TryGetComponent(out AgentSpeedMultiplierComponent current) || current.SpeedMultipliers is not ImmutableDictionary<int, float> multipliers)
        {
            return;
        }

        multipliers = multipliers.Remove(Priority);
        if (multipliers.IsEmpty) e.RemoveAgentSpeedMultiplier();
        else e.SetAgentSpeedMultiplier(multipliers);
    }

    public static void AddVerticalVelocity(this Entity e, float velocity)
    {
        VerticalPositionComponent current = e.TryGetVerticalPosition() ?? new VerticalPositionComponent(0, 0);
        e.SetVerticalPosition(current.Z, current.ZVelocity + velocity, current.HasGravity);
    }

    /// <summary>Adds <paramref name="velocity"/> to the entity's velocity.</summary>
    public static void AddVelocity(this Entity e, Vector2 velocity) =>
        e.SetVelocity((e.TryGetVelocity()?.Velocity ?? Vector2.Zero) + velocity);

    /// <summary>Moves the agent to <paramref name="position"/> (static form of the entity's SetMoveTo).</summary>
    public static void SetMoveTo(Entity e, Vector2 position) => e.SetMoveTo(position);
}
