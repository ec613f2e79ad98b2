/*
 * Saves the game behind an on-screen save display. It shows the display, waits for a StartMessage,
 * persists every cached world instance and then the current world, and pauses a frame plus a
 * quarter second. It then records the current world in the save and quick saves. The display stays
 * up until at least 1.5 unscaled seconds have passed before it is signalled and this entity
 * destroyed. When saving is not allowed, MockSave only waits for the start and a second before
 * destroying the entity.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Components.Effects;
using Road.Messages;
using Road.Services;
using Road.Systems;

namespace Road.StateMachines
{
    public class SaveStateMachine : StateMachine
    {
        public SaveStateMachine()
        {
            State(Save);
        }

        public IEnumerator<Wait> Save()
        {
            if (!Game.CanSave)
            {
                yield return GoTo(MockSave);
            }

            // Unscaled time, so a paused or slowed game does not stretch the minimum display time.
            float startedSavingAt = Game.NowUnscaled;

            // Create the save display right off the bat.
            var saveDisplayEntity = SaveServices.DisplaySave(World);

            // Wait to start...
            yield return Wait.ForMessage<StartMessage>();

            // Flush all worlds
            var worlds = World.GetEntitiesWith(typeof(CachedWorldInstanceComponent));
            foreach (var entity in worlds)
            {
                SaveServices.PersistWorld(entity.GetCachedWorldInstance().World);
            }

            // Save the current world
            SaveServices.PersistWorld(World);

            yield return Wait.NextFrame;
            yield return Wait.ForSeconds(0.25f); // Some framerate hiccups.

            // Track the current world
            SaveServices.GetOrCreateSave().TrackCurrentWorld(World.Guid());

            // Save the checksum of the main file after writing everything.
            SaveServices.QuickSave();

            // Example: if the work took 0.4 seconds, this loop waits about 1.1 more seconds.
            while (Game.NowUnscaled - startedSavingAt < 1.5f)
            {
                yield return Wait.NextFrame;
            }

            // Signals the display entity created at the start of this routine.
            saveDisplayEntity.SendInteractMessage();
            Entity.Destroy();
        }

        public IEnumerator<Wait> MockSave()
        {
            yield return Wait.ForMessage<StartMessage>();

            yield return Wait.ForSeconds(1f);
            Entity.Destroy();
        }
    }
}
