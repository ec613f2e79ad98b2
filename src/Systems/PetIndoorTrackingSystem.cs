/*
 * Records where each pet has been, checking at most once a second of game time. For each pet it
 * marks in the save whether it was outside today, whether it was last seen outside, and whether it
 * was outside while it rained. The first outdoor check during rain each day also plays the pet's
 * heart animation after a short delay.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(PetIdComponent))]
    public class PetIndoorTrackingSystem : IFixedUpdateSystem
    {
        float _lastTimeChecked = 0;
        public void FixedUpdate(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }
            // Checks run only when more than one second has passed since the last one.
            // _lastTimeChecked starts at 0, so the first check comes after Game.Now goes past 1.
            if (Game.Now <= _lastTimeChecked + 1f)
            {
                return;
            }
            _lastTimeChecked = Game.Now;

            var save = SaveServices.GetOrCreateSave();
            foreach (var entity in context.Entities)
            {
                var petId = entity.GetPetId().Id;
                // Indoor status comes from the map tile under the pet.
                var isIndoor = MapServices.IsTileInterior(context.World, entity);

                var information = save.GetPetAt(petId);
                if (!isIndoor)
                {
                    if (!information.WasOutsideToday)
                    {
                        information.WasOutsideToday = true;
                    }
                    information.WasLastOutside = true;

                    if (save.Raining > 0)
                    {
                        // The flag limits the heart to once while it stays set.
                        if (!information.WasOutsideTodayWhileRaining)
                        {
                            information.WasOutsideTodayWhileRaining = true;

                            // The timer keeps a reference to the entity; if there is no "Heart"
                            // child when it fires, nothing happens.
                            context.World.FireAfter(0.75f, () =>
                            {
                                var heartAnimation = entity.TryFetchChild("Heart");
                                heartAnimation?.Activate();
                                heartAnimation?.PlaySpriteAnimation(["-1"]);
                                // The heart is destroyed once its animation finishes, so it shows
                                // only once.
                                heartAnimation?.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Destroy);
                            });
                        }
                    }
                }
                else
                {
                    information.WasLastOutside = false;
                }
            }
        }
    }
}
