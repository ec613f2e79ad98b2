// Stand-in for the engine's localization (LocalizedString, Murder.Assets.Localization, LocalizationServices),
// written from this game's calls.
using System.Collections.Immutable;
using Murder.Assets.Localization;

namespace Murder.Assets
{
    /// <summary>A string looked up by id in the loaded localization data, unless it carries its own text.</summary>
    public readonly struct LocalizedString : IEquatable<LocalizedString>
    {
        public Guid Id { get; init; }
        public string? OverrideText { get; init; }

        public LocalizedString() { }
        public LocalizedString(Guid id) => Id = id;
        public LocalizedString(string overrideText) => OverrideText = overrideText;

        public static implicit operator string(LocalizedString s) => Murder.Services.LocalizationServices.GetLocalizedString(s);

        public bool Equals(LocalizedString other) => Id == other.Id && OverrideText == other.OverrideText;
        public override bool Equals(object? obj) => obj is LocalizedString other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Id, OverrideText);
        public override string ToString() => this;

        /// <summary>The text this string stands for (as the conversion to string gives it).</summary>
        public string ToInvariantString() => this;
    }
}

namespace Murder.Assets.Localization
{
    public enum LanguageId
    {
        English = 0,
        EnIn = 1,
        es = 2,
        Japanese = 3,
        pt_BR = 4,
        Vaporwave = 5,
        Ja = 6,
        Jb = 7
    }

    /// <summary>The strings of one language, by id.</summary>
    public class LocalizationAsset : GameAsset
    {
        public LanguageId Id { get; init; }

        /// <summary>False for languages that may break a line between any two characters.</summary>
        public bool WrapOnlyOnSpace { get; init; } = true;

        public ImmutableDictionary<Guid, string> Resources { get; init; } = ImmutableDictionary<Guid, string>.Empty;

        public string? TryGetResource(Guid id) => Resources.TryGetValue(id, out string? text) ? text : null;
    }
}

namespace Murder.Services
{
    using Murder.Assets;

    public static class LocalizationServices
    {
        private static LocalizationAsset? Current => Game.Instance is null ? null : Game.Data.CurrentLocalization;

        public static string? TryGetLocalizedString(this LocalizedString? localized) =>
            localized is LocalizedString s ? TryGetLocalizedString(s) : null;

        public static string? TryGetLocalizedString(this LocalizedString localized) =>
            localized.OverrideText ?? Current?.TryGetResource(localized.Id);

        public static string GetLocalizedString(LocalizedString localized) => TryGetLocalizedString(localized) ?? string.Empty;

        public static string GetLocalizedString(LocalizedString? localized) => TryGetLocalizedString(localized) ?? string.Empty;

        public static bool IsTextWrapOnlyOnSpace() => Current?.WrapOnlyOnSpace ?? true;

    }
}

namespace Murder.Utilities
{
    using Murder.Assets;

    public static class LocalizedStringExtensions
    {
        /// <summary>The localized text with its {n} placeholders filled in.</summary>
        public static string FormatSafe(this LocalizedString localized, params object?[] args) =>
            StringHelper.FormatSafe(Murder.Services.LocalizationServices.GetLocalizedString(localized), args);
    }
}
