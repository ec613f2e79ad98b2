/*
 * Holds one immutable software entry: a reference to its asset plus an optional display schedule
 * and optional flags.
 */
using Murder.Attributes;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using System;

namespace Road.StateMachines
{
    public readonly struct ComputerSoftwareInfo
    {
        public readonly AssetRef<SoftwareAsset> Asset;

        [DefaultAttribute("Settings on how it shows up...")]
        public readonly AdvancedSchedule? Schedule;

        public readonly ComputerSoftwareFlags? Flags;

        /// <summary>
        /// The parameterless constructor leaves every field at its default, so Schedule and Flags
        /// start out null.
        /// </summary>
        public ComputerSoftwareInfo()
        {
            Asset = default;
            Schedule = default;
            Flags = default;
        }
    }
}
