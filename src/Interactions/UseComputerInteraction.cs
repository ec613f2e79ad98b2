/*
 * An interaction that runs a coroutine to move the player into another world. It freezes the
 * player, shows cinematic borders, stops music and UI sounds, and saves the current position. It
 * can also carry the palette over before fading and switching scenes.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Diagnostics;
using System;
using System.Collections.Generic;
using Road.Components.Effects;
using Road.Services;
using Murder.Assets;

namespace Road.Interactions
{
    public readonly struct UseComputerInteraction : IInteraction
    {
        /// <summary>
        /// Scene guid to travel to on interact.
        /// </summary>
        [GameAssetId<WorldAsset>]
        public readonly Guid ComputerScene = Guid.Empty;

        public readonly UseComputerFlags Flags = UseComputerFlags.None;

        public UseComputerInteraction() { }
        
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Running it as a coroutine lets the waits below span frames after Interact returns.
            CoroutineServices.RunCoroutine(world, UseComputer(world, interactor, ComputerScene, Flags));
        }

        public static IEnumerator<Wait> UseComputer(World world, Entity target, Guid targetWorld, UseComputerFlags flags)
        {
            using var _ = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);
            using var cinematicBorder = new CinematicBorder(world);
            
            SoundServices.Stop(SoundLayer.Music, true);
            SoundServices.Stop(SoundLayer.UI, true);
            
            // The position in the world being left is stored in the save.
            SaveServices.GetOrCreateSave().TrackWorldPosition(world.Guid(), target.GetGlobalPosition().ToPoint());

            // With KeepPalette set, the world's custom palette is queued for the next world;
            // without that component nothing is queued.
            if (flags.HasFlag(UseComputerFlags.KeepPalette))
            {
                if (world.TryGetUniqueWorldCustomPalette() is WorldCustomPaletteComponent c)
                {
                    SaveServices.GetOrCreateSave().QueueCustomPaletteForNextWorld = c;
                }
            }
            
            // The fade takes 0.9 s and the scene switch is scheduled for 1 s.
            RoadEffectServices.FadeInForSceneTransition(world, 0.9f, targetWorld);
            LevelServices.SwitchSceneAfterSeconds(world, targetWorld, 1);


            // Waiting 0.95 s places PersistWorld after the fade ends but before the 1 s switch.
            yield return Wait.ForSeconds(0.95f);
            SaveServices.PersistWorld(world);
            
            // This extra 0.1 s runs to 1.05 s, so the freeze and border stay active past the
            // switch before disposal.
            yield return Wait.ForSeconds(0.1f);
        }
    }
}
