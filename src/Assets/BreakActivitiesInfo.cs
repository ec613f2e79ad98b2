/*
 * Editor data for break-activity locations. Each location carries an id, optional display texts
 * and an icon, flag properties, an optional reuse interval and the list of activity asset
 * references offered there. All three types are readonly structs with explicit parameterless
 * constructors, so their field initializers run when they are built with new.
 */
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Assets
{
    [EditorFieldProperties(EditorFieldFlags.IgnoreWhenNoHeader)]
    public readonly struct BreakActivityInfo
    {
        /// <summary>
        /// Guid.Empty is the value held until an activity asset is chosen.
        /// </summary>
        [GameAssetId<BreakActivityAsset>]
        public readonly Guid Guid = Guid.Empty;
        public BreakActivityInfo() { }

        public BreakActivityInfo(Guid guid) => Guid = guid;
    }

    public readonly struct BreakActivityUseAgainAfter
    {
        /// <summary>
        /// Days and slots are separate nullable counts, so either measure can be left unset on its
        /// own.
        /// </summary>
        public readonly int? AfterDays;
        public readonly int? AfterSlots;

        public BreakActivityUseAgainAfter() { }
    }

    [EditorFieldProperties(EditorFieldFlags.IgnoreWhenNoHeader | EditorFieldFlags.IgnoreNames)]
    public readonly struct BreakActivityLocationInfo
    {
        public readonly BreakActivityLocationId Id = BreakActivityLocationId.MealTable;

        public readonly LocalizedString? WorkbenchName;

        public readonly Portrait? SmallIcon;

        [Tooltip("Applied to workbenches that does x to y")]
        public readonly LocalizedString? LocalizedCategoryName = null;

        [Tooltip("Text for explaining how an item can be used at this location")]
        public readonly LocalizedString? LocalizedCanBeUsed = null;

        public readonly BreakActivityLocationProperties Properties = BreakActivityLocationProperties.None;
        
        [Default("Can be used every...")]
        public readonly BreakActivityUseAgainAfter? CanUseAfter = null;

        /// <summary>
        /// Starts as Empty rather than a default array, so Activities can be enumerated on a
        /// constructed value that never assigned it.
        /// </summary>
        private readonly ImmutableArray<BreakActivityInfo> _guids = ImmutableArray<BreakActivityInfo>.Empty;
        public ImmutableArray<BreakActivityInfo> Activities
        {
            get => _guids;
            init => _guids = value;
        }

        public BreakActivityLocationInfo() { }
    }
}
