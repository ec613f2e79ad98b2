/*
 * Draws the player's health and stamina bars in the top-left corner and reacts to
 * StaminaChangedMessage. Draw compares the save's health with the previous frame to flash the lost
 * or regained part white for 0.7 s. OnMessage sets the shake, alert and combo-flash values, and
 * may play a nudge sound or make the player sweat. Draw decays shake and alert by unscaled delta
 * time every frame and uses them to colour and jiggle the stamina bar. Both bars slide 40 px up
 * out of view over 0.3 s while a cinematic border exists.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Assets.Sounds;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

using static Microsoft.Xna.Framework.MathHelper;

namespace Road.Systems.Ui;

[Filter(typeof(PlayerComponent))]
[Messager(typeof(StaminaChangedMessage))]
internal class HudTopBarsSystem : IMurderRenderSystem, IMessagerSystem
{
    /// <summary>
    /// Seconds a damage or heal flash stays on the health bar.
    /// </summary>
    public const float HpBarFlashDuration = 0.7f;

    /// <summary>
    /// Stamina from the previous non-combo message; 0 until the first one arrives.
    /// </summary>
    float _targetStamina = 0;

    List<AnimationInfo> _heartAnimationCache = new();
    /// <summary>
    /// −1 means no health has been seen yet. On the first frame a health of 0 or more takes neither
    /// branch below, so nothing flashes.
    /// </summary>
    float _previousHealth = -1;
    float _shakeAmount = 0;
    float _alertAmount = 0;
    /// <summary>
    /// MinValue makes "now − time" huge, so no flash shows before the first change.
    /// </summary>
    float _healthLastTimeDamaged = float.MinValue;
    float _healthLastTimeHealed = float.MinValue;

    float _poisonAppearTime = float.MinValue;
    float _poisonDisappearTime = float.MinValue;
    float _poisonLastTimeWentUp = float.MinValue;

    float _staminaComboFlash = float.MinValue;

    float _lastFreeze = 0;
    float _lastUnfreeze = 0;

    float _lastSweat = 0;
    float _previousTempStamina = 0;
    float _lastStaminaChangeTime = 0;
    float _healthBeforeLastDamage = 0;
    float _healthBeforeHealed = 0;
    bool _wasPoisonVisible = false;
    float _previousPoisonAmount = 0;
    float _lerpedPoisonBar = 0;

    bool _wasSleepVisible = false;
    float _sleepAppearTime = float.MinValue;
    float _sleepDisappearTime = float.MinValue;
    float _sleepLastTimeWentUp = float.MinValue;
    float _lerpedSleepBar = 0;
    float _previousSleepAmount = 0;

    public void Draw(RenderContext render, Bang.Contexts.Context context)
    {
        if (!context.HasAnyEntity || SaveServices.TryGetSave() is not RoadSaveData save)
        {
            return;
        }

        float now = Game.NowUnscaled;

        // The bars slide up out of view over 0.3 seconds during cinematics.
        float freezeDelta;
        if (context.World.TryGetUniqueEntityCinematicBorder() is not null)
        {
            freezeDelta = Ease.CubeInOut(Calculator.ClampTime(now - _lastUnfreeze, 0.3f));
            _lastFreeze = now;
        }
        else
        {
            freezeDelta = Ease.CubeInOut(1 - Calculator.ClampTime(now - _lastFreeze, 0.3f));
            _lastUnfreeze = now;
        }

        if (_previousHealth != save.Health)
        {
            if (save.Health < _previousHealth)
            {
                _healthBeforeLastDamage = _previousHealth;
                _healthLastTimeDamaged = now;
            }
            else if (_previousHealth >= 0)
            {
                _healthBeforeHealed = _previousHealth;
                _healthLastTimeHealed = now;
            }
            _previousHealth = save.Health;
        }

        // The shake and alert of a stamina change fade out over a second or less.
        _shakeAmount = Math.Max(0, _shakeAmount - Game.UnscaledDeltaTime);
        _alertAmount = Math.Max(0, _alertAmount - Game.UnscaledDeltaTime);

        const float width = 60;
        Vector2 position = new(8, 8 - 40 * freezeDelta);
        // Clamped to at least 1 so the width divisions never divide by zero.
        float maxHealth = Math.Max(1, save.MaxHealthWithModifier);

        // Health: the part just lost (or just healed) flashes white for a moment.
        render.UiBatch.DrawRectangle(new Rectangle(position.X - 1, position.Y - 1, width + 2, 7), Palette.Colors[1], 0.92f);
        // The fill is proportional to health: 30 of 60 health gives 30 px of the 60 px width.
        render.UiBatch.DrawRectangle(new Rectangle(position.X, position.Y, width * save.Health / maxHealth, 5), Palette.Colors[8], 0.9f);
        if (now - _healthLastTimeDamaged < HpBarFlashDuration)
        {
            // Damage flash: a drop from 45 to 30 of 60 draws a white strip starting at 30 px and
            // 15 px wide.
            render.UiBatch.DrawRectangle(new Rectangle(position.X + width * save.Health / maxHealth, position.Y,
                width * Math.Max(0, _healthBeforeLastDamage - save.Health) / maxHealth, 5), Color.White, 0.91f);
        }
        else if (now - _healthLastTimeHealed < HpBarFlashDuration)
        {
            // Heal flash: covers from the old value up to the new one.
            render.UiBatch.DrawRectangle(new Rectangle(position.X + width * _healthBeforeHealed / maxHealth, position.Y,
                width * Math.Max(0, save.Health - _healthBeforeHealed) / maxHealth, 5), Color.White, 0.89f);
        }

        // Stamina: shakes after a drop and turns red while alerting or after a combo.
        float shake = MathF.Sin(now * 80) * _shakeAmount * 3;
        Color staminaColor = _alertAmount > 0 || now - _staminaComboFlash < 0.2f ? Palette.Colors[8] : Palette.Colors[4];
        // The ratio is clamped to 0–1 so overfilled stamina never draws past the frame.
        float staminaRatio = Math.Clamp(save.Stamina / Math.Max(1, save.MaxStaminaWithModifiers), 0, 1);
        render.UiBatch.DrawRectangle(new Rectangle(position.X - 1 + shake, position.Y + 9, width + 2, 6), Palette.Colors[1], 0.92f);
        render.UiBatch.DrawRectangle(new Rectangle(position.X + shake, position.Y + 10, width * staminaRatio, 4), staminaColor, 0.9f);
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (message is not StaminaChangedMessage change)
            return;

        bool wentDown = false;

        // Only a fall in temporary stamina counts as a drop for the sweat check below.
        if (_previousTempStamina > change.TempStamina)
        {
            _lastStaminaChangeTime = Game.NowUnscaled;
            wentDown = true;
        }
        _previousTempStamina = change.TempStamina;

        // A combo only flashes the bar. Returning here leaves _targetStamina unchanged.
        if (change.AlertStyle == StaminaAlertStyle.Combo)
        {
            _staminaComboFlash = Game.NowUnscaled;
            return;
        }

        if (change.AlertStyle != StaminaAlertStyle.NoAlert)
        {
            // Shakes on the first message, on a drop below the last target, or always with
            // AlwaysAlert. The alert colour and nudge sound need stamina under 2 or AlwaysAlert.
            if (_targetStamina == 0 || _targetStamina > change.Stamina 
                || change.AlertStyle == StaminaAlertStyle.AlwaysAlert)
            {
                _shakeAmount = 0.6f;
                if (change.Stamina < 2 || change.AlertStyle == StaminaAlertStyle.AlwaysAlert)
                {
                    _alertAmount = 0.6f;
                    UiSoundDatabaseAsset data = LibraryServices.GetUiSoundDatabase();
                    SoundServices.Play(data.StaminaNudge);
                }
            }

            float sinceTime = Game.Now - _lastSweat;
            // Sweat fires at most once per second of scaled time, only on a drop that leaves
            // temporary stamina under 1.5.
            if (wentDown && sinceTime > 1 && change.TempStamina < 1.5f)
            {
                _lastSweat = Game.Now;
                if (world.TryGetUniqueEntityPlayer() is Entity player)
                {
                    PlayerServices.Sweat(player, world);
                }
            }
        }

        _targetStamina = change.Stamina;
    }
}
