/*
 * Keeps conditional ambience sounds in step with time-slot changes. Start creates a tracker entity
 * when none exists, so an entity matching the filter is there for OnTimeSlotChangeMessage. For
 * each such message, it visits every entity that has both a sound shape and an ambience and no
 * collider. Each ambience event with an OnlyWhen condition is then started, positionally, when its
 * blackboard condition matches and it is not playing. It is stopped without fade when the
 * condition no longer matches and it is playing.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Systems.Sound;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Sounds
{
    [Messager(typeof(OnTimeSlotChangeMessage))]
    [Filter(typeof(TimeSlotChangeTrackerComponent))]
    public class RoadSoundShapeNotificationSystem : IStartupSystem, IMessagerSystem
    {
        public void Start(Context context)
        {
            if (!context.HasAnyEntity)
            {
                // Ensures that one tracker entity exists to receive the time-slot message.
                context.World.AddEntity(new TimeSlotChangeTrackerComponent());
            }
        }


        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is not OnTimeSlotChangeMessage onTimeSlotChange)
                return;

            var sounds = world.GetEntitiesWith(typeof(SoundShapeComponent), typeof(AmbienceComponent));
            foreach (var e in sounds)
            {
                // Entities with a collider are skipped, so only sound shapes without a collider
                // are switched here.
                if (e.HasCollider())
                    continue;
                if (e.TryGetAmbience() is AmbienceComponent c)
                {
                    foreach (var i in c.Events)
                    {
                        // Events without a condition are never started or stopped by this system.
                        if (i.OnlyWhen is not null)
                        {
                            // Checking the playing state first keeps a matching event from being
                            // started twice and avoids stopping one that is silent.
                            bool isPlaying = SoundServices.IsPlaying(i.Id, e.EntityId);

                            if (BlackboardHelpers.Match(world, i.OnlyWhen.Value))
                            {
                                if (!isPlaying)
                                {
                                    SoundServices.Play(i.Id, e, i.Layer, SoundProperties.Positional);
                                }
                            }
                            else
                            {
                                if (isPlaying)
                                {
                                    SoundServices.Stop(i.Id, fadeOut: false, entityId: e.EntityId);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
