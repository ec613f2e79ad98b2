/*
 * Shows an experience bar at the bottom of the HUD whenever the player gains experience for a
 * trace attribute. Each LevelExperienceUiMessage becomes a from/to pair of fill ratios in
 * _nextInfo. Each frame, Draw takes queued entries for the trace currently on display and animates
 * them in three phases: fade in, a hold while the fill rises, and fade out. It then resets its
 * fields so the next trace can start. While a cinematic border exists nothing is drawn, and the
 * animation timing restarts once the border is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Bang.Components;
using Bang.Interactions;
using Murder.Interactions;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
[Messager(typeof(LevelExperienceUiMessage))]
public class HudExperienceSystem : IMurderRenderSystem, IStartupSystem, IMessagerSystem
{
    /// <summary>
    /// _from and _to are fill ratios of the bar, drawn as fractions of its inner width.
    /// </summary>
    private float _from;
    private float _to;
    /// <summary>
    /// Unscaled time at which the current cycle started. -1 means it is set on the next visible
    /// frame.
    /// </summary>
    private float _startTime;
    private readonly List<ExperienceCollected> _nextInfo = new(8);
    private readonly Vector2 _barSize = new(140, 11);
    /// <summary>
    /// Trace whose entries are on display. Guid.Empty means no cycle is running, so the next queued
    /// entry starts a new one.
    /// </summary>
    private Guid _current = Guid.Empty;

    private readonly float _fadeInDuration = 0.6f;
    private readonly float _stayDuration = 1.3f;
    private readonly float _fadeOutDuration = 0.4f;

    public void Draw(RenderContext render, Context context)
    {
        // Nothing is queued and nothing is animating, so there is nothing to draw.
        if (!_nextInfo.Any(i => true) && _to <= 0)
        {
            return;
        }

        if (context.World.TryGetUniqueCinematicBorder() is not null)
        {
            // no UI in the middle of a cutscene
            if (_borderPopped == -1)
            {
                // Only the first frame of a border is recorded. _borderPopped stays set until a
                // frame without a border resets it.
                _borderPopped = Game.NowUnscaled;
                if (_startTime - _borderPopped < 0.5f)
                {
                    // Resetting the start time makes the whole cycle replay from fade in after the
                    // cutscene, instead of resuming partway through.
                    _startTime = -1; // show a bit after the pop
                }
            }

            return;
        }
        else
        {
            _borderPopped = -1;
        }

        if (_startTime == -1)
        {
            _startTime = Game.NowUnscaled;
        }

        // This loop merges consecutive entries for the same trace into one cycle. It stops at a
        // different trace, or once the bar is already full.
        while (_nextInfo.Any(i => true) && _to < 1)
        {
            var next = _nextInfo[0];

            if (_current == Guid.Empty)
            {
                _current = next.Guid;
                _from = next.From;
                _startTime = Game.NowUnscaled;
            }
            else if (_current != next.Guid)
            {
                // wait for remaining UI to finish
                break;
            }

            // If the new ratio is below the current start, the gain wrapped into a new level. For
            // example, _from 0.8 and next.To 0.2 set _to to 1. That entry stays queued, so it
            // plays in the next cycle after the reset.
            if (next.To >= _from) // make sure we're over
            {
                _to = Math.Max(_to, next.To);
                // Extra gain during a running cycle pulls the start back to no more than the
                // fade-in length ago, which re-enters the hold phase without fading in again. For
                // example, with now 10 and start 9, the start becomes 9.4 and time becomes 0.6.
                if (Game.NowUnscaled - _startTime < _fadeInDuration + _stayDuration + _fadeOutDuration)
                {
                    // restart stay sequence
                    _startTime = Math.Max(_startTime, Game.NowUnscaled - _fadeInDuration);
                }
                else
                {
                    _startTime = Game.NowUnscaled;
                }

                _nextInfo.RemoveAt(0);
            }
            else
            {
                // increase to full (new level)
                _to = 1;
                break;
            }
        }

        float time = (Game.NowUnscaled - _startTime);

        // Start displaying
        string name = RoadGame.Resources.Unknown;
        // The level comes from the save, not from the message, so it reflects the state after the
        // gain.
        int level = SaveServices.GetOrCreateSave().GetLevelForTrace(_current);

        // Find attribute to display
        if (Game.Data.TryGetAsset<TraceAsset>(_current) is TraceAsset asset)
        {
            name = asset.LocalizedAttributeName;
        }

        // With the durations above, fade in covers 0 to 0.6s, the hold covers 0.6 to 1.9s, and
        // fade out covers 1.9 to 2.3s.
        if (time < _fadeInDuration) // Fade in
        {
            float delta = time / _fadeInDuration;
            DrawExperienceBar(render, name, level, 3, _from, _to, Ease.BackOut(delta));
        }
        else if (time < _fadeInDuration + _stayDuration)
        {
            // Time to raise
            float delta = (time - _fadeInDuration) / (_stayDuration);

            // _from is overwritten every frame, so the lerps compound. The fill therefore
            // approaches _to faster than CubeIn alone would suggest.
            _from = Calculator.Lerp(_from, _to, Ease.CubeIn(delta));

            DrawExperienceBar(render, name, level, 3, _from, _to, 1);
        }
        else if (time < _fadeInDuration + _stayDuration + _fadeOutDuration)
        {
            // Time to leave
            float delta = 1 - (time - (_fadeInDuration + _stayDuration)) / _fadeOutDuration;
            // Passing _from as both values makes the gained segment vanish during fade out. The
            // color index switches from 4 to 5 in the last tenth.
            DrawExperienceBar(render, name, level, delta < 0.1f ? 5 : 4, _from, _from, Ease.BackOut(delta));
        }
        else
        {
            // Clearing _current lets the next queued entry start a fresh cycle on the following
            // frame.
            _to = 0;
            _from = 0;
            _startTime = 0;
            _current = Guid.Empty;
        }
    }

    /// <summary>
    /// delta slides the bar up from the bottom edge. At 0 the bar's top sits at the camera height,
    /// and at 1 it sits one bar height above it. from_y also lowers the labels by up to 20 pixels
    /// as delta falls.
    /// </summary>
    private void DrawExperienceBar(RenderContext render, string attributeName, int level, int fromColor, float from, float to, float delta)
    {
        var uiSkin = LibraryServices.GetUiSkin();

        int height = RoadFonts.PixelFont.GetFontHeight();

        IntRectangle bounds = new IntRectangle(
            render.Camera.Width / 2 - _barSize.X / 2,
            Calculator.RoundToInt(render.Camera.Height - _barSize.Y * delta),
            _barSize.X,
            _barSize.Y);

        RenderServices.Draw9Slice(render.UiBatch, uiSkin.Hud.ProgressBar, bounds, new(0.1f));

        int from_y = Calculator.RoundToInt((1 - delta) * 20) + 2;

        // Fonts taller than 8 pixels get a taller name label and box.
        int nameHeight = height > 8 ? 15 : 10;

        var nameBounds = RenderServices.DrawText(render.UiBatch, 11, attributeName, new(bounds.X + 7, bounds.Y - nameHeight + from_y), new DrawInfo(0.18f)
        {
            Color = Palette.Colors[4],
            Shadow = Palette.Colors[1],
        });

        // The label box is sized from the measured width of the attribute name, so it fits any
        // localized string.
        RenderServices.Draw9Slice(render.UiBatch, uiSkin.Box.Label, new Murder.Core.Geometry.Rectangle(bounds.X + 3, bounds.Y - nameHeight - (height > 8 ? 2 : 3) + from_y, nameBounds.X + 7, height > 8 ? 20 : 15), new(0.2f));

        // The level badge is skipped for level 0 or below.
        if (level > 0)
        {
            var levelBounds = RenderServices.DrawText(render.UiBatch, 11, level.ToString(), new(bounds.TopRight.X + 5, bounds.TopRight.Y + from_y - 1), new DrawInfo(0.18f)
            {
                Color = Palette.Colors[3],
                Shadow = Palette.Colors[1],
                CultureInvariant = true,
                Origin = new(0.5f, 0)
            });
            RenderServices.Draw9Slice(render.UiBatch, uiSkin.Box.Label, new Murder.Core.Geometry.Rectangle(bounds.TopRight.X - 1, bounds.TopRight.Y - 2, levelBounds.X + 8, 13), new(0.2f));
        }

        var barBounds = new Murder.Core.Geometry.Rectangle(bounds.X + 6, bounds.Y + 4, bounds.Width - 12, 3);
        // Both rectangles start at the same point. The 'to' width blinks between two palette
        // colors, so the part beyond the 'from' width shows the newly gained experience.
        RenderServices.DrawRectangle(render.UiBatch, new(barBounds.X, barBounds.Y, barBounds.Width * to, barBounds.Height), Palette.Colors[Calculator.Blink(18, false) ? 6 : 7], 0.085f);
        RenderServices.DrawRectangle(render.UiBatch, new(barBounds.X, barBounds.Y, barBounds.Width * from, barBounds.Height), Palette.Colors[fromColor], 0.08f);
    }

    public void Start(Context context)
    {
        // Drops entries left over from a previous world start.
        _nextInfo.Clear();
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        LevelExperienceUiMessage m = (LevelExperienceUiMessage)message;

        var asset = Game.Data.TryGetAsset<TraceAsset>(m.Attribute);
        if (asset is null)
        {
            GameLogger.Warning($"Unable to fetch trace attribute for {m.Attribute}");
            return;
        }
        
        // The ratio before the gain is computed by reading the save with the earned XP subtracted.
        // The ratio after the gain uses the XP as saved.
        float addedFrom = SaveServices.GetExperienceRatio(m.Attribute, -m.XpEarned);
        float addedTo = SaveServices.GetExperienceRatio(m.Attribute, 0);

        _nextInfo.Add(new()
        {
            Guid = asset.Guid,
            From = addedFrom,
            To = addedTo
        });
    }

    struct ExperienceCollected
    {
        public Guid Guid;
        public float From;
        public float To;
    }

    /// <summary>
    /// -1 means no cinematic border has been seen since the last frame that was drawn.
    /// </summary>
    private double _borderPopped = -1;
}
