/*
 * Applies per-world sound events looked up by the world's Guid in the sound database. On start,
 * the load events are played or stopped and their reality layer, if any, is stored in the save. On
 * exit, the unload events are applied and the reality layer is always reset to None.
 */
using Bang;
using Bang.Contexts;
using Murder;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Assets;
using Road.Core.Sounds;
using Road.Messages;
using Road.Services;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// Invoke sound behaviours when a level is loaded.
    /// </summary>
    [Filter(ContextAccessorFilter.None)]
    public class OnLoadOnExitEventsSystem : IStartupSystem, IExitSystem
    {
        public void Start(Context context)
        {
            // When the world's load events carry no layer, or there are no load events, the
            // reality layer falls back to None at the end of Start.
            bool shouldUndoRealityLayer = true;

            if (LibraryServices.GetSoundDatabase().GetWorldLoadEvents(context.World.Guid()) is EventsForWorld sound)
            { 
                if (sound.Layer is { } realityLayer)
                {
                    ApplyRealityLayer(realityLayer);
                    shouldUndoRealityLayer = false;
                }
                ApplyEvents(sound);
            }

            if (shouldUndoRealityLayer)
            {
                UndoRealityLayer();
            }
        }

        public void Exit(Context context)
        {
            if (LibraryServices.GetSoundDatabase().GetWorldUnloadEvents(context.World.Guid()) is EventsForWorld sound)
            {
                ApplyEvents(sound);
            }
            UndoRealityLayer();
        }


        private void ApplyEvents(EventsForWorld events)
        {
            if (events.Start is not null)
            {
                foreach (var ev in events.Start.Value)
                {
                    // Start entries without an Event have nothing to play and are skipped.
                    if (ev.Event is null)
                    {
                        continue;
                    }
                    SoundServices.Play(ev.Event.Value, layer:ev.Layer, properties:ev.Properties);
                }
            }
            
            if (events.Stop is not null)
            {
                foreach (var ev in events.Stop.Value)
                {
                    // When a stop entry has both a Layer and an Event, only the layer is stopped.
                    if (ev.Layer is not null)
                    {
                        // Custom notation with SoundLayer instead of stop guid.
                        SoundServices.Stop(ev.Layer.Value, ev.FadeOut);
                    }
                    else if (ev.Event is not null)
                    {
                        SoundServices.Stop(ev.Event.Value, ev.FadeOut);
                    }
                }
            }
        }

        private void ApplyRealityLayer(RealityLayer layer)
        {
            SaveServices.SetSoundValue("RealityLayer", layer);
        }
        private void UndoRealityLayer()
        {
            // Does nothing when no save exists. The value is written only if it is not already
            // None.
            if (SaveServices.TryGetSave() is { } save &&
                save.SoundBlackboard.RealityLayer is not RealityLayer.None)
            {
                SaveServices.SetSoundValue("RealityLayer", RealityLayer.None);
            }
        }
    }
}
