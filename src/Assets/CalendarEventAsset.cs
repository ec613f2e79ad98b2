/*
 * Game asset pairing a calendar event with the trigger that sets its time, plus an optional,
 * possibly null, list of interactive components for when the event is added.
 */
using Bang;
using Bang.Interactions;
using Murder.Assets;
using Murder.Attributes;
using Murder.Diagnostics;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    public class CalendarEventAsset : GameAsset
    {
        public override Vector4 EditorColor => new(0.23f, 0.9f, 0.4f, 1);

        public override char Icon => '\uF073';

        public override string EditorFolder => $"#{Icon}Calendar";

        public readonly CalendarEvent Event = new();

        public readonly CalendarTrigger Time = new();

        [Serialize]
        [Tooltip("Optional actions when this event is added")]
        public readonly ImmutableArray<IInteractiveComponent>? OnAdded;
    }
}
