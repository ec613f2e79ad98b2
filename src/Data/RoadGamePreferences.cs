/*
 * Game-specific player settings kept with the base preferences: submit options, keyboard template,
 * shader quality, voice volume, text speed, crash reporting and a machine id. Each setter stores
 * its value and then calls OnPreferencesChanged.
 */
using Bang;
using Microsoft.Xna.Framework;
using Murder;
using Game = Murder.Game;
using Murder.Assets;
using Murder.Assets.Input;
using Murder.Attributes;
using Murder.Core;
using Murder.Save;
using System.Text.Json.Serialization;

namespace Road.Data;

public class RoadGamePreferences : GamePreferences
{
    [SerializeAttribute] public bool SwapSubmit = false;
    [SerializeAttribute] public bool UseMouseSubmit = false;
    [SerializeAttribute] public KeyboardTemplate KeyboardTemplate;
    [SerializeAttribute] public ShaderQuality ShaderQuality { get; private set; }

    [SerializeAttribute] public int MachineId { get; private set; } = -1;

    [SerializeAttribute] public bool SendCrashData { get; private set; } = true;

    [SerializeAttribute] public float VoiceVolume { get; private set; } = 1;
    [SerializeAttribute] public float TextSpeed { get; private set; } = 1;

    /// <summary>
    /// Runtime-only flags that are left out of the saved JSON.
    /// </summary>
    [JsonIgnore]
    public bool HideHud = false;

    [JsonIgnore]
    public bool PressedStart = false;

    public RoadGamePreferences() { }

    public override void OnPreferencesChangedImpl()
    {
        var game = RoadGame.Profile;

        // Each channel is scaled by the master volume: music at 0.5 with AllVolume at 0.8 plays at
        // 0.4.
        Game.Sound.SetVolume(game.MusicVca, MusicVolume * AllVolume);
        Game.Sound.SetVolume(game.SoundVca, SoundVolume * AllVolume);
        Game.Sound.SetVolume(game.VoiceVca, VoiceVolume * AllVolume);
    }

    internal int GetMachineId()
    {
        // A negative id means none has been drawn yet, so a random one is taken and the settings
        // are saved at once.
        if (MachineId < 0)
        {
            MachineId = (int)Random.Shared.NextInt64();
            SaveSettings();
        }
        return MachineId;
    }

    public float SetVoiceVolume(float value)
    {
        VoiceVolume = value;
        OnPreferencesChanged();
        return value;
    }

    public float SetTextSpeedMultiplier(float value)
    {
        // Speeds below 0.5 are raised to 0.5; for example, 0.2 is stored and returned as 0.5.
        value = Math.Max(0.5f, value);
        TextSpeed = value;
        OnPreferencesChanged();
        return value;
    }

    public void SetShaderQuality(ShaderQuality quality)
    {
        ShaderQuality = quality;
        // Updates the palette technique in RenderContextSharedData before notifying listeners:
        // H264 selects Search and Cheaper selects LUT_RedChannel.
        RoadGame.RenderContextSharedData.UpdateShaderQuality();
        OnPreferencesChanged();
    }
    public void SetSendCrashData(bool value)
    {
        SendCrashData = value;
        OnPreferencesChanged();
    }


    internal void SetSwapSubmit(bool value)
    {
        SwapSubmit = value;
        OnPreferencesChanged();
    }

    internal void SetUseMouseSubmit(bool value)
    {
        UseMouseSubmit = value;
        OnPreferencesChanged();
    }

    internal void SetKeyboardTemplate(KeyboardTemplate value)
    {
        KeyboardTemplate = value;
        OnPreferencesChanged();
    }
}
