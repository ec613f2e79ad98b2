/*
 * Configures a harvestable object: its drops with chances, optional requirements, interaction
 * info, growth duration in time slots, a collider radius, flags and the months it is available.
 * The EventMessages attribute names four messages tied to pressing, one of them for a start with
 * low stamina. Every field has a default, so new() yields an empty, always-available setup with no
 * requirements.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder.Attributes;
using Bang;
using Bang.Interactions;
using Murder.Components;
using Road.Components.Characters;
using Road.Core;

namespace Road.Components;

[EventMessages("pressed-start", "pressed-loop", "pressed-ready", "pressed-start-low-stamina")]
[CustomName("\uF06C Can Be Harvested")]
public readonly struct CanBeHarvestedComponent : IComponent
{
    [Tooltip("Dropped on harvest")]
    public readonly ImmutableArray<DropChance> Drop = ImmutableArray<DropChance>.Empty;

    [Default("Only...")]
    public readonly Requirements? Requirements;

    public readonly InteractionInfo Info = new();

    /// <summary>
    /// Duration (in time slots) for object to go to 'full' state.
    /// </summary>
    [Tooltip("Duration (in time slots) for object to go to 'full' state")]
    public readonly int GrowthDuration = 0;

    public readonly float ColliderRadius = 0f;

    public readonly HarvestFlags Flags = HarvestFlags.None;

    public readonly MonthsOfYear AvailableOn = MonthsOfYear.All;

    public CanBeHarvestedComponent()
    {
    }
}
