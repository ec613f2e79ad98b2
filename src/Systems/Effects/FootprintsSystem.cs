/*
 * Leaves fading footprints behind moving entities and draws them on the floor batch. Update drops
 * a new print when a grounded entity has moved farther than its floor style's interval from its
 * last print, alternating left and right of its facing. Draw renders every live print and fades or
 * shrinks it according to the style. All prints share one fixed ring buffer, and a map keeps each
 * entity's last slot so the next print can measure distance and pick a side.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Effects;
using Road.Core;
using Road.Services;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(FootprintsComponent), typeof(AgentFootprintsComponent))]
public class FootprintsSystem : IMurderRenderSystem, IUpdateSystem
{
    private const int MAX_FOOTPRINTS = 1000;
    /// <summary>
    /// Ring buffer of prints; once it is full, the oldest slot is overwritten. A slot still at its
    /// default value has StartFade 0, and Draw skips it.
    /// </summary>
    private readonly Footprint[] _footprints = new Footprint[MAX_FOOTPRINTS];
    private int _nextIndex;

    /// <summary>
    /// Maps an entity id to the buffer slot of its most recent print.
    /// </summary>
    private readonly Dictionary<int, int> _footprintInfoIndex = [];

    private int GetNextIndex()
    {
        int index = _nextIndex;
        // Wraps to 0 after slot 999, so the 1001st print overwrites the first.
        _nextIndex = (_nextIndex + 1) % MAX_FOOTPRINTS;
        return index;
    }

    public void Update(Context context)
    {
        var roadLibrary = LibraryServices.GetRoadLibrary();
        foreach (var entity in context.Entities)
        {
            FloorKind floorKind = entity.GetFootprints().FloorKind;
            var footprintComponent = entity.GetAgentFootprints();
            // No prints while standing still, dashing, paused, or lifted more than 0.5 on Z.
            if (!entity.IsMoving() || entity.HasDashing() || entity.HasAgentPause() || (entity.TryGetVerticalPosition() is { } vertical && vertical.Z > 0.5f))
            {
                continue;
            }
            Vector2? prevPosition = null;
            bool prevLeft = false;
            bool shouldSpawn = false;
            if (_footprintInfoIndex.TryGetValue(entity.EntityId, out int footprintIndex)
                && _footprints.TryGet(footprintIndex) is Footprint value)
            {
                prevPosition = value.Position;
                // Flipping the last print's side makes consecutive prints alternate. An entity
                // with no print yet starts with false, which puts its first print on the right.
                prevLeft = !value.Side;
            }
            if (entity.GetGlobalPositionIfValid() is Vector2 position)
            {
                // Jitter within ±Variance on each axis, plus a fixed 3 on Y.
                position += new Vector2(Game.Random.NextFloat(-footprintComponent.Variance.X, footprintComponent.Variance.X),
                    3f + Game.Random.NextFloat(-footprintComponent.Variance.Y, footprintComponent.Variance.Y));
                // Floors without a style in the road library never get prints.
                if (roadLibrary.Footsteps.TryGetValue(floorKind, out FootprintStyle style))
                {
                    if (prevPosition == null)
                    {
                        shouldSpawn = true;
                    }
                    else if (Vector2.Distance(position, (Vector2)prevPosition) > style.Interval)
                    {
                        shouldSpawn = true;
                    }
                    if (shouldSpawn)
                    {
                        Vector2 direction = entity.TryGetFacing() is FacingComponent facing ? facing.Direction.ToVector() : Vector2.Zero;
                        // Without a facing the direction is zero, so LegDistance adds no sideways
                        // offset.
                        Vector2 side = prevLeft ? direction.PerpendicularLeft() : direction.PerpendicularRight();
                        Vector2 footPosition = position + side * footprintComponent.LegDistance;

                        int index = GetNextIndex();
                        float duration = Game.Random.NextFloat(style.MinDuration, style.MaxDuration);
                        // Fading begins after 60% of the chosen duration and then runs for one
                        // full duration. With duration 2, the print stays solid until 1.2 s and is
                        // gone at 3.2 s.
                        float fadeStart = Game.Now + duration * .6f;

                        _footprints[index] = new(footPosition, floorKind, fadeStart, duration, footprintComponent.FootprintScale, prevLeft);
                        _footprintInfoIndex[entity.EntityId] = index;
                    }
                }
            }
        }
    }

    public void Draw(RenderContext render, Context context)
    {
        var roadLibrary = LibraryServices.GetRoadLibrary();
        if (Game.Data.TryGetAsset<SpriteAsset>(roadLibrary.FootprintSprite) is not SpriteAsset normalSprite)
        {
            return;
        }
        if (Game.Data.TryGetAsset<SpriteAsset>(roadLibrary.FootprintLargeSprite) is not SpriteAsset largeSprite)
        {
            return;
        }

        for (int i = 0; i < _footprints.Length; i++)
        {
            Footprint footprint = _footprints[i];
            // StartFade 0 marks a slot that has never been written.
            if (footprint.StartFade == 0)
            {
                continue;
            }
            if (!roadLibrary.Footsteps.TryGetValue(footprint.Floor, out FootprintStyle style))
            {
                continue;
            }
            float animationTime = Calculator.ClampTime(Game.Now - footprint.StartFade, footprint.Duration);
            // Fully faded prints are skipped but stay in the buffer until they are overwritten.
            if (animationTime >= 1)
            {
                continue;
            }
            float easedTime = Ease.QuadOut(animationTime);
            Vector2 draw = footprint.Position;
            // Prints scaled above 1 use the large sprite at half scale, so a scale of 2 draws it
            // at 1.
            if (footprint.Scale > 1)
            {
                render.FloorBatch.DrawSprite(largeSprite, draw, new DrawInfo(RenderServices.YSort(draw.Y + 8 + style.YOffset))
                {
                    Color = style.Color * (style.FadeAlpha ? 1f - easedTime : 1),
                    Scale = Vector2.One * (style.FadeScale ? 1f - easedTime : 1) * footprint.Scale * .5f
                });
            }
            else
            {
                render.FloorBatch.DrawSprite(normalSprite, draw, new DrawInfo(RenderServices.YSort(draw.Y + 8 + style.YOffset))
                {
                    Color = style.Color * (style.FadeAlpha ? 1f - easedTime : 1),
                    Scale = Vector2.One * (style.FadeScale ? 1f - easedTime : 1) * footprint.Scale
                });
            }
        }
    }


    public struct Footprint
    {
        public Vector2 Position;
        public FloorKind Floor;
        public float StartFade;
        public float Duration;
        public float Scale;
        public bool Side;

        public Footprint(Vector2 position, FloorKind floor, float startFade, float duration, float scale, bool side)
        {
            Position = position;
            Floor = floor;
            Duration = duration;
            Side = side;
            Scale = scale;
            StartFade = startFade;
        }
    }
}
