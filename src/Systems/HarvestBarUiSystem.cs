/*
 * Draws a small progress bar, an optional icon and a "Hold" prompt above each entity with partial
 * work, fading them by the player's distance and by any world freeze. Draw first turns the freeze
 * into a factor, which it carries across frames in _lastFreeze and _lastAddedTime. For each entity
 * it then picks a visibility value from three distance bands, using the two per-entity
 * dictionaries to time the fades in and out. That value and the freeze factor then drive the bar's
 * slide, its alpha, the icon's position and the prompt arrows. Nothing is drawn while there is no
 * unique player entity.
 */
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Core;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(PartialWorkComponent))]
public class HarvestBarUiSystem : IMurderRenderSystem
{
    /// <summary>
    /// Unscaled time of the latest frame that saw a freeze; the fade back in after a freeze counts
    /// from it.
    /// </summary>
    private float _lastFreeze;
    /// <summary>
    /// Freeze start time used on the last frozen frame, so that a new freeze starting within 0.6 s
    /// of it continues the same fade.
    /// </summary>
    private float _lastAddedTime;

    /// <summary>
    /// Game.Now at which each entity id began fading in after coming within range; it is kept while
    /// the player stays in range and dropped once the player goes past the radius.
    /// </summary>
    private readonly Dictionary<int, float> _playerEnterThresholdAt = new();
    /// <summary>
    /// Game.Now at which each entity id began fading out after the player moved past the display
    /// radius; it is dropped when the player comes back within range.
    /// </summary>
    private readonly Dictionary<int, float> _playerExitThresholdAt = new();

    public void Draw(RenderContext render, Bang.Contexts.Context context)
    {
        float factor;
        // During a freeze the factor falls from 1 to 0 over 0.6 s of unscaled time, counted from
        // the freeze start.
        if (context.World.TryGetUniqueFreezeWorld() is { } freeze)
        {
            var time = freeze.StartTime;
            // A freeze starting less than 0.6 s after the stored one reuses the older start, so
            // back-to-back freezes do not restart the fade: with _lastAddedTime 10.0 and a new
            // start at 10.4, time stays 10.0.
            if (_lastAddedTime + 0.6f > time)
                time = _lastAddedTime;
            factor = 1.0f - Calculator.ClampTime((Game.NowUnscaled - time), 0.6f);

            _lastFreeze = Game.NowUnscaled;
            _lastAddedTime = time;
        }
        else
        {
            // Outside a freeze the factor climbs from 0 back to 1 over 0.75 s after the last
            // frozen frame.
            factor = Calculator.ClampTime(Game.NowUnscaled - _lastFreeze, 0.75f);
        }
        
        UiSkinAsset skin = LibraryServices.GetUiSkin();
        
        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
            return;

        Vector2 playerPos = player.GetGlobalPosition();
        foreach (var entity in context.Entities)
        {
            Vector2 entityPos = entity.GetGlobalPosition();

            // Calculate threshold delay between actions, 'threshold' is how long it should
            // wait before going in or out
            float threshold = 0.25f;

            // The threshold checks are slightly off so that we prevent the hover from
            // going in and out when it's right between the threshold
            float thresholdMargin = 20;

            // Plain distance, compared directly with sqrDistanceToDisplay below.
            float distance = (entityPos - playerPos).Length();
            float distanceEntry = 1.0f;

            float isClose = 1.0f;
            // Display radius: three grid cells by default, or the cell size times the entity's
            // DistanceToDisplayHarvestBar Multiplier.
            float sqrDistanceToDisplay = Grid.CellSize * 3;
            // The partial work Amount is the fill fraction; values below 0 or above 1 become a
            // bounce further down, and 0.01 or less counts as no progress.
            float shouldAppear = entity.GetPartialWork().Amount;
            
            DistanceToDisplayHarvestBarComponent? b = entity.TryGetDistanceToDisplayHarvestBar();
            if (b is { } dist)
                sqrDistanceToDisplay = Grid.CellSize * dist.Multiplier;

            // forcing stays false only when the player is past the radius, and that lets the icon
            // drift and bob instead of sitting beside the bar.
            bool forcing = false;
            // ForceUiOnFreeze entities skip every distance check and stay fully visible, without
            // the freeze factor.
            if (entity.HasForceUiOnFreeze())
            {
                distanceEntry = 1.0f;
                forcing = true;
            }
            else
            {
                if (distance > sqrDistanceToDisplay)
                {
                    if (!_playerExitThresholdAt.TryGetValue(entity.EntityId, out float _thresholdExitTime))
                    {
                        // With no enter time on record, the exit time is backdated by threshold so
                        // the bar starts fully hidden: at Game.Now 5.0 the stored time is 4.75,
                        // and distanceEntry is 1 - 0.25/0.25 = 0.
                        _thresholdExitTime = Game.Now;
                        if (!_playerEnterThresholdAt.ContainsKey(entity.EntityId))
                            _thresholdExitTime -= threshold;

                        _playerEnterThresholdAt.Remove(entity.EntityId);
                        _playerExitThresholdAt[entity.EntityId] = _thresholdExitTime;
                    }

                    // Fades out from 1 to 0: 0.1 s after leaving, distanceEntry is 1 - 0.1/0.25 =
                    // 0.6.
                    distanceEntry = 1.0f - MathF.Min(Game.Now - _thresholdExitTime, threshold) / threshold;
                    distanceEntry *= factor;
                }
                else if (distance > sqrDistanceToDisplay - thresholdMargin)
                {
                    // Inside the 20-unit margin below the radius, the bar fades in only when the
                    // player arrives from outside; an enter time left over from being deeper
                    // inside is kept, so hovering on the edge does not restart the fade.
                    forcing = true;
                    if (!_playerEnterThresholdAt.TryGetValue(entity.EntityId, out float thresholdEnterTime))
                    {
                        thresholdEnterTime = Game.Now;
                        _playerExitThresholdAt.Remove(entity.EntityId);
                        _playerEnterThresholdAt[entity.EntityId] = thresholdEnterTime;
                    }
                    // Fades in from 0 to 1: 0.1 s after entering, distanceEntry is 0.1/0.25 = 0.4.
                    distanceEntry = MathF.Min(Game.Now - thresholdEnterTime, threshold) / threshold;
                    distanceEntry *= factor;
                }
                else
                {
                    // Well inside the radius, distanceEntry stays 1; the enter time is still
                    // recorded so that moving out to the margin later does not fade in again.
                    forcing = true;
                    if (!_playerEnterThresholdAt.ContainsKey(entity.EntityId))
                        _playerEnterThresholdAt[entity.EntityId] = Game.Now;

                    _playerExitThresholdAt.Remove(entity.EntityId);
                    // With no progress, the freeze factor goes through isClose instead, which only
                    // affects the icon slide, the prompt text and its arrows.
                    isClose = shouldAppear == 0 ? factor : 1.0f;
                }
            }

            // The default bar is 24 by 2, centred horizontally and lifted 24 units above the
            // entity.
            Point widthAndHeight = new Point(24, 2);
            Vector2 offset = -new Vector2(widthAndHeight.X / 2.0f, 24);
            
            UiOffsetComponent? u = entity.TryGetUiOffset();
            if (u is {} ofs)
            {
                // A UiOffset replaces the width only when its Length is set and non-zero, and its
                // Position replaces the default 24-unit lift while still centring the bar.
                widthAndHeight = new(ofs.Length is { } length && length != 0 ? length : widthAndHeight.X, widthAndHeight.Y);
                offset = ofs.Position - new Vector2(widthAndHeight.X / 2.0f, 0);
            }
            
            Portrait? i = null;
            HasIconKind kind = HasIconKind.None;

            HasIconComponent? hasIcon = entity.TryGetHasIcon();
            if (hasIcon is {} has)
            {
                i = has.Icon;
                kind = has.Kind;
            }
            


            Point pos = (entityPos + offset).Point();
            
            // Try smooth transition for the bar (go up and come back down to original position)
            Point icon = pos + new Point(0, (int)((1.0f - distanceEntry * isClose) * 8f));
            
            int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
            // One-unit vertical bob at 5 radians per unscaled second, added only with no progress
            // or when not forcing; fonts taller than 8 move the bar up 2 more.
            float offs = MathF.Sin(Game.NowUnscaled * 5) * 1f;
            
            if (shouldAppear <= 0.01f || !forcing)
                icon += new Point(0, offs + (fontHeight > 8 ? -2 : 0));
            
            // The bounds test uses the slid and bobbing position, and a miss skips the whole
            // entity, icon and prompt included.
            if (!render.Camera.SafeBounds.Contains(icon)
                || entity.HasIgnoreBarRendering())
            {
                continue;
            }
            
            // With progress and an icon, the bar moves 5 units right to make room for the icon.
            if (shouldAppear > 0.01f && i is not null)
                icon += new Point(5, 0);

            Rectangle t = new Rectangle(icon, widthAndHeight);
            float bounceAmount = 0;
            
            // Out-of-range Amounts squeeze the bar instead of overfilling it: 1.5 fills it with
            // bounceAmount 0.5, and -0.3 empties it with bounceAmount 0.3. The width is scaled by
            // Ease.BackOut(1 - bounceAmount) and recentred on the unsquished bar's centre.
            if (shouldAppear > 1 || shouldAppear < 0)
            {
                if (shouldAppear > 1)
                {
                    bounceAmount = (shouldAppear - 1).Clamp01();
                    shouldAppear = 1;
                }
                else
                {
                    // Reduces to -shouldAppear, clamped to 0..1.
                    bounceAmount = (1 - shouldAppear - 1).Clamp01();
                    shouldAppear = 0;
                }

                float bounceWidth = Ease.BackOut(1 - bounceAmount) * widthAndHeight.X;
                t = new Rectangle(icon - new Point(bounceWidth / 2 - widthAndHeight.X / 2f, 0), new Point(bounceWidth, 2));
            }

            if (i is not null)
            {
                // We don't want to lock icons inside - and be fancy with them - it's better to just let
                // them stay on top of the chat bubbles and all that
                Vector2 ic = t.TopCenter + new Point(-t.Width, 0);

                // With progress, the icon sits 10 units above the unslid bar position; ItemOutput
                // icons shift 2 left and back down 10, and icBack moves their resting spot 12
                // right when not forcing.
                if (shouldAppear > 0.01f)
                {
                    ic.Y = pos.Y - 10;
                    float icBack = 0;
                    if (kind == HasIconKind.ItemOutput)
                    {
                        ic.X -= 2;
                        ic.Y += 10;
                        if (!forcing)
                            icBack = 12;
                    }
                    else if (forcing)
                        ic.X -= 12;

                    // Both lerps land on ic.X when distanceEntry is 1 and on icon.X - 3 + icBack
                    // when it is 0, so the icon slides beside the bar as the bar fades; only the
                    // non-forcing case also bobs.
                    if (!forcing)
                    {
                        ic.X = Calculator.Lerp(ic.X, icon.X - 3 + icBack, Ease.CubeInOut(1 - distanceEntry));
                        ic.Y += offs;
                    }
                    else
                    {
                        ic.X = Calculator.Lerp(icon.X - 3 + icBack, ic.X, Ease.CubeInOut(distanceEntry));
                    }
                }
                else
                {
                    // With no progress, the icon is placed relative to the prompt text: ItemOutput
                    // icons end 10 up from the bar's top centre, and the others 10 left and 26 up.
                    ic = t.TopCenter + new Point(12, 0);

                    if (kind == HasIconKind.ItemOutput)
                    {
                        if (shouldAppear <= 0.01)
                        {
                            ic.X -= 12;
                            ic.Y -= 10;
                        }
                    }
                    else
                    {
                        ic.X -= 22;
                        ic.Y -= 26;
                    }
                }

                // Depth comes from icon.Y + 75, apart from the bar layers at +80 to +83, and the
                // origin is the portrait's top-left corner.
                RenderServices.DrawPortrait(render.GameplayBatch, i.Value, ic, new DrawInfo(RenderServices.YSort(icon.Y + 75))
                {
                    Origin = Vector2.Zero,
                    Outline = Palette.Colors[3]
                });
            }

            Point size = Point.Zero;
            // With no progress and an icon, the Tutorial.Hold text replaces the bar, centred on
            // it; the 2-unit shift of icon only changes the text's sort value, and the returned
            // size places the arrows.
            if (shouldAppear <= 0.01 && i is not null)
            {
                icon += new Point(0, 2);
                size = RenderServices.DrawText(render.GameplayBatch, 11, RoadGame.Resources.Tutorial.Hold, t.TopCenter + new Point(0, 2), new DrawInfo()
                {
                    Color = Palette.Colors[4] * distanceEntry * isClose,
                    Outline = Palette.Colors[1] * distanceEntry * isClose,
                    Sort = RenderServices.YSort(icon.Y + 82),
                    Origin = new Vector2(0.5f, 0.5f)
                });
            }
            else
            {
                // Otherwise the fill is the bar width times Amount, e.g. 24 × 0.5 = 12 units,
                // drawn with a 9-slice frame expanded by 3; none of these use isClose.
                RenderServices.DrawRectangle(render.GameplayBatch, new Rectangle(t.X, t.Y, t.Width * shouldAppear, t.Height), Palette.Colors[7] * distanceEntry, RenderServices.YSort(t.Y + 82));
                RenderServices.Draw9Slice(render.GameplayBatch, skin.HarvestProgressBar, t.Expand(3), new DrawInfo()
                {
                    Color = Color.White * distanceEntry,
                    Sort = RenderServices.YSort(t.Y + 80.0f)
                });

                // The same frame goes in black into the palette mask batch, which needs render to
                // be a RoadRenderContext, or the cast throws.
                RenderServices.Draw9Slice(((RoadRenderContext)render).PaletteMaskBatch, skin.HarvestProgressBar, t.Expand(3), new DrawInfo()
                {
                    Color = Color.Black * distanceEntry,
                    Sort = RenderServices.YSort(t.Y + 80.0f)
                });
            }

            // The prompt's arrows sway 1 unit at 10 radians per second in opposite directions;
            // with text 20 wide, they sit at -7 and +10 from the bar's left and right centres
            // before the sway.
            if (shouldAppear <= 0.01f && i is not null)
            {
                float xPadding = MathF.Sin(Game.NowUnscaled * 10) * 1;
                int left = (-size.X / 2f).RoundToInt() + 3;
                int right = (size.X / 2f).RoundToInt();

                RenderServices.DrawSprite(render.GameplayBatch, skin.TinyArow,
                    t.CenterLeft + new Point(xPadding + left, 0), new DrawInfo()
                {
                    Color = Color.White * distanceEntry * isClose,
                    Sort = RenderServices.YSort(t.Y + 83)
                });
                
                RenderServices.DrawSprite(render.GameplayBatch, skin.TinyArow,
                    t.CenterRight + new Point(-xPadding + right, 0), new DrawInfo()
                    {
                        Color = Color.White * distanceEntry * isClose,
                        Sort = RenderServices.YSort(t.Y + 83),
                        ImageFlip = ImageFlip.Horizontal
                    });
            }
        }
    }
}
