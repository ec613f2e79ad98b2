/*
 * Unique, unsaved zoom change from a start value to a target value between a start time and an end
 * time, with ping-pong and UI flags.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components
{   
    [Unique, DoNotPersistEntityOnSave]
    public readonly struct ZoomComponent : IComponent
    {
        public readonly float TargetZoom;
        public readonly float StartZoom;

        public readonly float StartTime;
        public readonly float EndTime;

        public readonly bool PingPong;
        public readonly bool Ui;

        /// <summary>
        /// Takes the start zoom first and the target second, the reverse of the field order.
        /// </summary>
        public ZoomComponent(float fromZoom, float targetZoom, float startTime, float endTime, bool pingPong,  bool ui)
        {
            TargetZoom = targetZoom;
            StartZoom = fromZoom;
            StartTime = startTime;
            EndTime = endTime;
            PingPong = pingPong;
            Ui = ui;
        }
    }
}
