/*
 * Draws a boss health bar with a name label at the bottom centre of the screen for the first boss
 * entity in the camera. The bar slides up while the player is in combat. It slides back down when
 * combat ends, when the world is paused or a cinematic border exists, and it is hidden at once
 * while an entity line exists. Health changes are shown as a trailing segment that eases toward
 * the real value over one second, with a brief flash on the bar. All timing uses unscaled time.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Data;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(BossComponent), typeof(InCameraComponent))]
public class HudBossBarSystem : IMurderRenderSystem
{
    /// <summary>
    /// Starting at float.MinValue makes the first frame count as a finished change: _previousValue
    /// stays 0, and the trailing segment grows from 0 to the boss health over the first second.
    /// </summary>
    float _lastChangeTime = float.MinValue;
    float _lastInCombat = 0;
    float _lastOutOfCombat = 0;
    float _lastFreeze = 0;
    float _lastUnfreeze = 0;
    float _previousValue = 0;
    float _lastValue = 0;

    public void Draw(RenderContext render, Context context)
    {
        var imAsset = context.Entities;

        if (imAsset.Length == 0)
            return;

        // Only the first matching boss is shown.
        var bossEntity = context.Entities[0];

        if (!bossEntity.IsInCamera(context.World))
            return;

        // Health is read from a child entity named "Health", not from the boss entity itself;
        // without it nothing is drawn.
        var healthComponent = bossEntity.TryFetchChild("Health")?.TryGetHealth();

        if (healthComponent == null)
            return;

        var health = healthComponent.Value;

        var boss = bossEntity.GetBoss();

        var uiData = LibraryServices.GetUiSkin();
            
        // 1 means fully shown and 0 means hidden; the value feeds offset below.
        float factor = 1;
        var save = SaveServices.GetOrCreateSave();

        if (!save.SoundBlackboard.IsPlayerInCombat)
        {
            // After leaving combat the factor eases from 1 to 0 over 0.3 s.
            factor = 1 - Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - _lastInCombat, .3f));
            _lastOutOfCombat = Game.NowUnscaled;
        }
        else
        {
            _lastInCombat = Game.NowUnscaled;
        }

        if(context.World.TryGetUniqueEntityLine() is not null)
        {
            factor = 0;
            // Setting the freeze time one second ahead keeps the slide-in below at 0 until a
            // second after the line is gone.
            _lastFreeze = Game.NowUnscaled + 1f;
        }
        if (context.World.TryGetUniqueEntityCinematicBorder() is not null || context.World.IsPaused)
        {
            // With a border present or the world paused, the bar eases out over 0.3 s from the
            // last frame it was shown.
            factor = 1 - Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - _lastUnfreeze, .3f));
            _lastFreeze = Game.NowUnscaled;
        }
        else if (save.SoundBlackboard.IsPlayerInCombat)
        {
            // The slide-in starts from the later of the end of a freeze and the moment combat
            // began.
            float endFreezeTime = MathF.Max(_lastFreeze, _lastOutOfCombat);

            // Animate coming back after the freezing frame
            factor = 1 - Ease.CubeInOut(1 - Calculator.ClampTime(Game.NowUnscaled - endFreezeTime, 0.3f));
            _lastUnfreeze = Game.NowUnscaled;
        }
        float changeDuration = 1f;
        // Progress from 0 to 1 of the current health change across changeDuration.
        float lerpValue = Calculator.ClampTime(Game.NowUnscaled - _lastChangeTime, changeDuration, (EaseKind)9);

        float currentHealth = Calculator.Lerp(_previousValue, _lastValue, lerpValue);

        if (_lastValue != health.Health)
        {
            // Check if we are in the middle of change, if so, just overrider the previous value directly
            if (Game.NowUnscaled - _lastChangeTime > changeDuration)
                _previousValue = _lastValue;
            else
                _previousValue = currentHealth;

            _lastChangeTime = Game.NowUnscaled;
            _lastValue = health.Health;
        }

        const float size = 250;

        float barSize = size - 8;
        // Width of the real health. For example, with a max of 100 and health of 50, it is 50 /
        // 100 * 242 = 121 px.
        float fixBarSize = health.Health / (float)health.MaxHealth * barSize;
        // Width of the eased value that trails behind the real one.
        float fixEffect = currentHealth / health.MaxHealth * barSize;

        float depth1 = .86f;
        float depth2 = .895f;
        float depth3 = .9f;

        // A factor of 1 gives -30, placing the bar 30 px above the bottom edge; a factor of 0
        // gives 15, below the screen.
        int offset = 15 - (int)(45 * factor);

        var cameraSize = render.Camera.Size;

        Vector2 pos = new Vector2(cameraSize.X / 2f, cameraSize.Y + offset);
        Vector2 barSizeWithHeight = new Vector2(size, 9);
        Vector2 barPos = new Vector2(pos.X - barSizeWithHeight.X / 2, pos.Y);

        RenderServices.DrawText(render.UiBatch, 11, boss.Name, new Vector2(pos.X, pos.Y + 10), new Murder.Core.Graphics.DrawInfo(depth3)
        {
            Origin = new Vector2(0.5f, 0),
            Color = Core.Palette.Colors[4],
            Outline = Core.Palette.Colors[1],
        });

        RenderServices.Draw9Slice(render.UiBatch, uiData.PlayerHpBar, new Rectangle(barPos, barSizeWithHeight), new Murder.Core.Graphics.DrawInfo(depth3));
        
        // Brief flash toward the second colour right after each health change, lasting 0.3 s.
        var flashRatio = Ease.Envelope(Calculator.ClampTime(Game.NowUnscaled - _lastChangeTime, 0.3f), 0.1f, 0f, (EaseKind)8, (EaseKind)9);

        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(barPos + new Vector2(4, 3), new Vector2(fixBarSize, 3)), Color.Lerp(Core.Palette.Colors[12], Core.Palette.Colors[8], flashRatio), depth2-0.001f);
        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(barPos + new Vector2(4, 3), new Vector2(fixEffect, 3)), Core.Palette.Colors[6], depth2);

        
        RenderServices.DrawSprite(render.UiBatch, uiData.SkullHpSprite, barPos + new Vector2(0, 4), new Murder.Core.Graphics.DrawInfo(depth1));
    }
}
