/*
 * Runs the end-of-day sequence while the player is frozen and the UI is hidden. It fades partway,
 * spawns an EndOfDaySummary state machine and waits until that machine is gone. It then creates a
 * save-game entity, fades to solid, advances the save's day with the stored flags, and records the
 * current world. Next it starts the save entity, waits until it finishes or is destroyed, and
 * closes the fade unless a do-not-fade unique entity exists.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines
{
    [DoNotPersistEntityOnSave]
    public class ShowEndOfDay : StateMachine
    {
        private readonly AdvanceTimeFlags _flags;

        public ShowEndOfDay()
        {
            State(EndOfDay);
        }

        public ShowEndOfDay(AdvanceTimeFlags flags) : this()
        {
            _flags = flags;
        }

        protected IEnumerator<Wait> EndOfDay()
        {
            // The using declarations undo the freeze and the UI hiding when the coroutine ends or
            // is stopped.
            using var freezer = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            using var hideUi = new HideUiForCutscene(World);
            
            // Show end of day
            Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1] * 0.5f, FadeType.GoingIn, 0.5f, 0.61f);
            var empty = World.AddEntity(new StateMachineComponent<EndOfDaySummary>());
            // The summary counts as done once its entity no longer has a state machine.
            while (empty.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }

            // Fade screen
            var uiNextDay = SaveServices.CreateSaveGame(World);
            Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.GoingIn, 0.5f);
            yield return Wait.ForSeconds(0.5f);

            // Move to next day
            var save = SaveServices.GetOrCreateSave();
            save.AdvanceDay(World, 0, _flags);
            save.TrackCurrentWorld(WorldServices.Guid(World));

            yield return Wait.ForSeconds(0.1f);            
            
            // The entity may have been destroyed during the waits, so it is started only if still
            // alive.
            if (!uiNextDay.IsDestroyed)
            {
                uiNextDay.SendStartMessage();
            }

            while (!uiNextDay.IsDestroyed && uiNextDay.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }

            if (World.TryGetUniqueEntityDoNotFade() == null)
            {
                Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.Close, 0.5f);
            }

            yield return Wait.Stop;
        }
    }
}
