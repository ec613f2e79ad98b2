/*
 * Runs the stun lifecycle for any positioned entity with a stun component. Each fixed update
 * removes stuns whose end time has passed. Adding a stun sends a stun animation event, and
 * removing one sends recover. While stunned, a stun sprite bobs above the entity in the game UI
 * batch.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Assets.Graphics;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System;
using System.Collections.Immutable;
using System.Numerics;
using Murder;
using Murder.Components;

namespace Road.Systems;

[Filter(ContextAccessorFilter.AllOf, typeof(Components.StunComponent), typeof(PositionComponent))]
[Watch(typeof(Components.StunComponent))]
public class StunSystem : IMurderRenderSystem, IFixedUpdateSystem, IReactiveSystem
{
    public void Draw(RenderContext render, Context context)
    {
        SpriteAsset? sprite = LibraryServices.GetRoadLibrary().StunSprite.TryAsset;
        if (sprite is null)
        {
            GameLogger.Warning($"Stun sprite not set!");
            return;
        }

        foreach (var e in context.Entities)
        {
            var stun = e.GetStun();
            // Elapsed stun time is clamped to the stun length and fed to the sine as radians. A
            // progress of π/2 gives a Y offset of 5 - 24 = -19.
            float progress = Calculator.ClampTime(Game.Now - stun.StunStart, stun.StunEnd - stun.StunStart);
            Vector2 position = e.GetGlobalPosition().ToPoint() + new Vector2(0f, MathF.Sin(progress) * 5 - 24);
            
            RenderServices.DrawSprite(
                render.GameUiBatch,
                sprite,
                position,
                new DrawInfo(0.8f));
        }
    }

    public void FixedUpdate(Context context)
    {
        foreach (var e in context.Entities)
        {
            var stun = e.GetStun();
            // The end is strictly exceeded before removal, which then triggers OnRemoved.
            if (Game.Now > stun.StunEnd)
            {
                e.RemoveStun();
            }
        }
    }

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            entity.SendAnimationEventMessage("stun");
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            entity.SendAnimationEventMessage("recover");
        }
    }
}
