using Murder.Attributes;
using Murder.Core;

namespace Road.Core.Ui
{
    /// <summary>
    /// Pairs a portrait with a draw priority.
    /// </summary>
    public readonly struct MapIconInfo(Portrait portrait, int priority)
    {
        public readonly Portrait Portrait = portrait;

        /// <summary>
        /// The higher this is, this will be displayed on top of the other icons.
        /// </summary>
        [Tooltip("The higher this is, this will be displayed on top of the other icons.")]
        public readonly int Priority = priority;
    }
}
