/*
 * Marker attributes for blackboard fields that RoadBlackboardTracker resets to the default of
 * their type: on the next day change, on a slot change, or once the save's day reaches the day of
 * the change plus Days.
 */
using Bang;
using Bang.Systems;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Core.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Murder.Utilities;
using Murder.Services;
using Murder.Assets.Graphics;
using Murder.Core.Graphics;
using Microsoft.Xna.Framework.Input;
using Murder.Core.Geometry;
using Murder.Core;
using Murder.Components;
using Murder.Assets;
using System.Numerics;
using System.Collections.Immutable;

namespace Road.Core;

[AttributeUsage(AttributeTargets.Field)]
public class ResetAfterDaysAttribute : Attribute
{
    /// <summary>
    /// Added to the save's day at the time of the change: a field changed on day 3 with Days 2
    /// resets from day 5 on.
    /// </summary>
    public readonly int Days;
    public ResetAfterDaysAttribute(int days)
    {
        Days = days;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ResetOnDayAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class ResetOnSlotAttribute : Attribute
{
}
