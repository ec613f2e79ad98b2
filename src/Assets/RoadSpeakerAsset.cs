/*
 * Speaker asset extended with display names for before and after the speaker is known, an optional
 * fact for unknown-language speech, optional text box and font overrides, a per-letter timing
 * value, and per-portrait maps from animation event names to sound events.
 */
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Core.Smart;
using Murder.Core.Sounds;
using System.Collections.Immutable;

namespace Road.Assets
{
    public class RoadSpeakerAsset : SpeakerAsset
    {
        [Tooltip("Actual name that will display in screen before knowing the speaker name")]
        public readonly LocalizedString? DisplayNameBeforeKnowing;

        [Tooltip("Actual name that will display in screen")]
        public readonly LocalizedString? DisplayName;

        [Tooltip("Whether it speaks in an unknown language")]
        public readonly Fact? UnknownLanguage;

        [Tooltip("Text box sprite shown for this speaker instead of the skin's default")]
        public readonly Guid? CustomTextBox;

        [Tooltip("Font the lines of this speaker are written with, instead of the default")]
        public readonly int? CustomFont;

        [Tooltip("Amount of time to show each letter")]
        public readonly SmartFloat TimePerLetter = new();

        /// <summary>
        /// Sound events by animation event name, for each portrait animation that has its own.
        /// </summary>
        public readonly ImmutableDictionary<string, ImmutableDictionary<string, SoundEventId>> PortraitEvents =
            ImmutableDictionary<string, ImmutableDictionary<string, SoundEventId>>.Empty;

        /// <summary>
        /// Looks up the map by portrait name and returns null when that portrait has no entry. A
        /// portrait registered with an empty inner map returns that empty map, not null.
        /// </summary>
        public ImmutableDictionary<string, SoundEventId>? TryFetchEventsForPortrait(string portrait) =>
            PortraitEvents.TryGetValue(portrait, out var events) ? events : null;
    }
}
