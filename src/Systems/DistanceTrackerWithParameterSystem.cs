/*
 * Sets global sound parameters from distance. Each tracking entity is measured against either the
 * camera or the UI listener, and the distance is mapped onto 0..1 across MinRange..MaxRange. That
 * value is inverted so nearer means higher, eased, optionally mirrored, rounded and written out.
 * Nothing runs unless both listener positions resolve.
 */
using Murder.Services;
using Bang.Entities;
using Bang;
using Bang.Contexts;
using Murder.Utilities;
using Murder;
using Road.Services;
using Murder.Components;
using Road.Components;
using System;
using System.Numerics;
using Bang.Systems;
using Murder.Core.Sounds;

namespace Road.Systems
{
    [Filter(typeof(TrackDistanceWithParameterComponent))]

    /// <summary>
    /// Given a category and a position, resolve the volume of the sound based on the
    /// particular rule assigned.
    /// </summary>
    public class DistanceTrackerWithParameterSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }

            if (RoadSoundServices.FetchListenerPosition(context.World, ListenerKind.Camera) is not Vector2 cameraPosition)
            {
                return;
            }

            if (RoadSoundServices.FetchListenerPosition(context.World, ListenerKind.UI) is not Vector2 listenerPosition)
            {
                return;
            }

            foreach (var e in context.Entities)
            {
                var params_ = e.GetTrackDistanceWithParameter();
                var position = e.GetGlobalPosition();
                float range = Vector2.Distance(params_.Listener == ListenerKind.Camera ? cameraPosition : listenerPosition, position);

                // What percentage of the full range of the fades is the distance.
                float percentage = (range - params_.MinRange) / (params_.MaxRange - params_.MinRange);
                
                // Distance is placed in MinRange..MaxRange. With 10..50, a distance of 30 gives
                // 0.5. A distance of 5 gives -0.125, which is clamped to 0, so the ease receives
                // 1. A distance of 60 gives the ease 0.
                float sample = Ease.Evaluate(1 - Math.Clamp(percentage, 0f, 1f), params_.EaseKind);
                if (params_.Flags.HasFlag(TrackDistanceFlags.Mirror))
                {
                    // Mirror flips the curve, so far entities yield values near 1 instead of near
                    // 0.
                    sample = 1 - sample;
                }
                // The value is rounded to two decimals before it is written.
                sample = float.Round(sample, 2);
                // The parameter is global, so entities sharing a Parameter overwrite each other,
                // and the last one iterated wins.
                SoundServices.SetGlobalParameter(params_.Parameter, sample);
            }
        }
    }
}
