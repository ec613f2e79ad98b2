/*
 * Keeps the floor areas an entity is currently in, ordered so the one that should drive footsteps
 * sits first. Each FloorInformation names an area entity, a floor kind, a priority and when it was
 * added. AddFootstep appends an area only if its id is not yet listed, then re-sorts with
 * FloorComparer so the highest priority, and among equals the latest added, lands at index 0,
 * which Floor reads. RemoveFootstep drops an area by id and gives a null result once nothing is
 * left.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using Bang.Components;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Utilities.Attributes;
using Road.Core;

namespace Road.Components;

[RuntimeOnly]
public readonly struct FootstepOverrideComponent : IComponent
{
    public readonly ImmutableArray<FloorInformation> Info = ImmutableArray<FloorInformation>.Empty;

    /// <summary>
    /// Reads index 0, which the sort in AddFootstep keeps as the winning entry; an empty Info would
    /// throw here.
    /// </summary>
    public FloorInformation Floor => Info[0];

    public FootstepOverrideComponent(FloorInformation info)
    {
        Info = ImmutableArray.Create(info);
    }

    public FootstepOverrideComponent(ImmutableArray<FloorInformation> info)
    {
        if (info.Length == 0)
        {
            GameLogger.Error("Invalid footstep override component!");
        }

        Info = info;
    }

    /// <summary>
    /// Returns this unchanged when the area id is already listed, so re-entering an area keeps its
    /// original AddedAt; otherwise builds a new sorted component.
    /// </summary>
    public FootstepOverrideComponent AddFootstep(FloorInformation info)
    {
        // In case this area is already tracked we return the component unchanged
        for (int i = 0; i < Info.Length; ++i)
        {
            if (Info[i].AreaEntityId == info.AreaEntityId)
            {
                return this;
            }
        }

        var builder = ImmutableArray.CreateBuilder<FloorInformation>();
        builder.AddRange(Info);
        builder.Add(info);
        // For example, entries with priorities 1 and 5, plus a new priority 5 entry added later,
        // sort as new 5, old 5, then 1.
        builder.Sort(FloorComparer.Instance); // Always keep the priorities sorted
        
        return new FootstepOverrideComponent(builder.ToImmutable());
    }
    
    /// <summary>
    /// Returns false with a null result when the id is absent, and true with a null result when the
    /// last entry was removed, meaning the whole component should go.
    /// </summary>
    public bool RemoveFootstep(int areaEntityId, out FootstepOverrideComponent? result)
    {
        result = null;
        for (int i = 0; i < Info.Length; ++i)
        {
            if (Info[i].AreaEntityId == areaEntityId)
            {
                var remainingInfo = Info.RemoveAt(i);
                if (remainingInfo.Length != 0)
                {
                    result = new FootstepOverrideComponent(remainingInfo);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans every entry, not only the top one at index 0.
    /// </summary>
    public bool Has(FloorKind kind)
    {
        foreach (var info in Info)
        {
            if (info.FloorKind == kind)
            {
                return true;
            }
        }
        return false;
    }
}

internal class FloorComparer : IComparer<FloorInformation>
{
    private FloorComparer()
    {
        
    }

    /// <summary>
    /// Negating CompareTo turns ascending into descending, so higher Priority comes first and, on a
    /// tie, the larger AddedAt comes first.
    /// </summary>
    public int Compare(FloorInformation a, FloorInformation b)
    {
        if (a.Priority == b.Priority)
        {
            // In case both have the same priority, we sort by time of creation (latest first)
            return -a.AddedAt.CompareTo(b.AddedAt);
        }
        return -a.Priority.CompareTo(b.Priority); // Higher priority first
    }
    
    public static FloorComparer Instance = new();
}

/// <summary>
/// One area's entry: AreaEntityId is the key that AddFootstep and RemoveFootstep match on, and
/// AddedAt breaks ties between equal priorities.
/// </summary>
public readonly struct FloorInformation
{
    public readonly FloorKind FloorKind = FloorKind.Default;
    public readonly int AreaEntityId = -1;
    public readonly int Priority = 0;
    public readonly float AddedAt = 0;

    public FloorInformation(int areaEntityId, FloorKind floorKind, int priority, float addedAt)
    {
        AreaEntityId = areaEntityId;
        FloorKind = floorKind;
        Priority = priority;
        AddedAt = addedAt;
    }
}
