// Stand-in for the engine's asset helpers (AssetRef, ComplexDictionary, input graphics, keyboard templates), written
// from this game's calls.
using System.Collections.Immutable;
using Microsoft.Xna.Framework.Input;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Input;

namespace Murder.Utilities
{
    /// <summary>A reference to an asset of type <typeparamref name="T"/> by its Guid.</summary>
    public readonly struct AssetRef<T> : IEquatable<AssetRef<T>> where T : GameAsset
    {
        public readonly Guid Guid;
        public AssetRef(Guid guid) => Guid = guid;
        public static AssetRef<T> Empty => default;

        public bool HasValue => Guid != Guid.Empty;
        public T? TryAsset => Game.Data.TryGetAsset<T>(Guid);
        public T Asset => Game.Data.GetAsset<T>(Guid);

        public bool Equals(AssetRef<T> other) => Guid == other.Guid;
        public override bool Equals(object? obj) => obj is AssetRef<T> o && Equals(o);
        public override int GetHashCode() => Guid.GetHashCode();
    }
}

namespace Murder.Serialization
{
    /// <summary>A dictionary whose keys need not be strings.</summary>
    public class ComplexDictionary<TKey, TValue> : Dictionary<TKey, TValue> where TKey : notnull
    {
        public ComplexDictionary() { }
        public ComplexDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }

        public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            foreach (var (k, v) in items) this[k] = v;
        }
    }
}

namespace Murder.Core
{
    public enum Platforms { Windows, Linux, OSX }
}

namespace Murder.Assets
{
    /// <summary>An entity of a world asset.</summary>
    public readonly struct WorldAssetEntityInfo
    {
        /// <summary>The world asset the entity lives in.</summary>
        public readonly Guid World;
        /// <summary>The instance of the entity in that world asset.</summary>
        public readonly Guid Entity;
        public WorldAssetEntityInfo() { }
    }
}

namespace Murder.Assets.Input
{
    /// <summary>A keyboard layout for the movement keys; QWERTY and WASD name the same one.</summary>
    public enum KeyboardTemplate { WASD = 0, QWERTY = 0, AZERTY = 1, Colemac = 2, Dvorak = 3, QWERTY_IJKL = 4 }

    /// <summary>The icons and names shown for input bindings.</summary>
    public class InputGraphicsAsset : GameAsset
    {
        public readonly struct PlatformText
        {
            public readonly Platforms Platform;
            public readonly string Text;
            public PlatformText(Platforms platform, string text) { Platform = platform; Text = text; }
        }

        public readonly struct ButtonGraphics
        {
            public readonly InputButton InputButton;
            public readonly Portrait Icon;
            public readonly string? Text;
            public readonly ImmutableArray<PlatformText>? OverrideOnPlatforms;
        }

        public ImmutableArray<ButtonGraphics> Graphics { get; init; } = ImmutableArray<ButtonGraphics>.Empty;
        public Portrait KeyboardDefault { get; init; }
        public Portrait MouseDefault { get; init; }
        public Portrait GamepadDefault { get; init; }
        public Portrait GamepadAxisDefault { get; init; }
    }
}

namespace Murder.Core.Input
{
    /// <summary>Which set of input art a button is drawn with (the game names no value).</summary>
    public enum InputImageStyle { }

    /// <summary>A row of the bindings menu.</summary>
    public readonly struct InputMenuOption
    {
        public enum InputStyle
        {
            None, Press, Pressed, Release, SaveOption, BlockNone, ButtonPositive, PositiveAxis, NegativeAxis,
            AxisAnalogueNegative, AxisDigitalNegative
        }

        public readonly string Text;
        public readonly int? Id;
        public readonly InputStyle Style;
        public InputMenuOption(string text, int? id, InputStyle style) { Text = text; Id = id; Style = style; }
    }
}

namespace Murder.Assets.Sounds
{
    /// <summary>The sounds a speaker makes, by event name.</summary>
    public class SpeakerEventsAsset : GameAsset
    {
        public System.Collections.Immutable.ImmutableDictionary<string, Murder.Core.Sounds.SpriteEventInfo> Events { get; init; } =
            System.Collections.Immutable.ImmutableDictionary<string, Murder.Core.Sounds.SpriteEventInfo>.Empty;
    }
}
