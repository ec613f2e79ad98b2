/*
 * Unique, runtime-only record of a cinematic border: a count, the time it started, and whether the
 * border shows. Four constructors cover each mix of count and show. Any field a constructor leaves
 * out keeps its initializer, so Count stays 1 and ShowBorder stays true unless given.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components
{   
    [Unique, RuntimeOnly]
    public readonly struct CinematicBorderComponent : IComponent
    {
        public readonly int Count = 1;
        public readonly float StartTime;
        public readonly bool ShowBorder = true;

        public CinematicBorderComponent(float startTime)
        {
            StartTime = startTime;
        }

        public CinematicBorderComponent(float startTime, bool show)
        {
            StartTime = startTime;
            ShowBorder = show;
        }

        public CinematicBorderComponent(int count, float startTime)
        {
            Count = count;
            StartTime = startTime;
        }

        public CinematicBorderComponent(int count, float startTime, bool show)
        {
            Count = count;
            StartTime = startTime;
            ShowBorder = show;
        }
    }
}
