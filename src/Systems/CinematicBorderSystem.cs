/*
 * Drives the cinematic letterbox border height from 0 to 1 and passes it, with a colour, to the
 * renderer. The watched CinematicBorderComponent's ShowBorder flag calls Show or Hide. These set
 * one of two timestamp fields and play or stop UI sounds. Update then eases _currentHeight toward
 * 1 while _fadeInTime is set, or toward 0 otherwise, using unscaled time so this still works when
 * paused. A HideMessage changes the easing time used for the next fade toward 0.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Effects;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using Bang.Components;

namespace Road.Systems
{
    [Filter<CinematicBorderComponent>]
    [Watch<CinematicBorderComponent>]
    [DoNotPause]
    [Messager<HideMessage>]
    internal class CinematicBorderSystem : IStartupSystem, IUpdateSystem, IMurderRenderSystem<RoadRenderContext>, IReactiveSystem, IExitSystem, IMessagerSystem
    {
        /// <summary>
        /// Border amount, from 0 (hidden) to 1 (fully shown), handed to the render context on every
        /// Draw.
        /// </summary>
        private float _currentHeight;

        /// <summary>
        /// -1 means unset. Show sets _fadeInTime and Hide resets it to -1 while setting
        /// _fadeOutTime, so these fields act as mode switches and are only compared against -1.
        /// </summary>
        private float _fadeInTime = -1f;
        private float _fadeOutTime = -1f;

        /// <summary>
        /// Easing time taken from a HideMessage. Zero or less means the default 0.1 is used, and
        /// Show resets it to -1.
        /// </summary>
        private float _overrideHideDuration = -1;

        // We must skip the very first start frame, since we'll render over the VERY first frame
        // Instead, we should set the height to 1 and fast forward the timer to skip the fade:
        public void Start(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }
            
            // The border starts fully open only when a glitch fade or disabled transition effects
            // are present; otherwise it eases in normally.
            if (context.World.TryGetUniqueFadeScreenAsGlitch() is null && context.World.TryGetUniqueDisableSceneTransitionEffects() is null)
            {
                return;
            }
            
            _currentHeight = 1;
            _fadeInTime = Game.NowUnscaled - 1;
        }

        public void Update(Context context)
        {
            // Before any Show or Hide has run, the height stays where Start left it.
            if (_fadeInTime == -1 && _fadeOutTime == -1)
            {
                return;
            }

            if (_fadeInTime != -1)
            {
                _currentHeight = Calculator.LerpSmooth(_currentHeight, 1, Game.UnscaledDeltaTime, 0.05f);
            }
            else
            {
                // For example, a HideMessage duration of 0.5 eases toward 0 with 0.5 in place of
                // the default 0.1.
                float lerpTime = _overrideHideDuration <= 0 ? 0.1f : _overrideHideDuration;
                _currentHeight = Calculator.LerpSmooth(_currentHeight, 0, Game.UnscaledDeltaTime, lerpTime);
            }
        }

        public void Draw(RoadRenderContext render, Context context)
        {
            render.CinematicBorderAmount = _currentHeight;

            // A custom cutscene border colour from the world palette takes priority; otherwise,
            // the second cached main palette colour is used with full alpha.
            if (context.World.TryGetUniqueWorldCustomPalette() is WorldCustomPaletteComponent
                { CustomCutsceneBorderColor: Color color })
            {
                render.CinematicBorderColor = color;
            }
            else
            {
                var paletteAccentVector = ShaderServices.GetLastMainPaletteColorCache()[1];
                render.CinematicBorderColor = new Color(paletteAccentVector.X, paletteAccentVector.Y, paletteAccentVector.Z, 1);
            }
        }

        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            OnModified(world, entities);
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            if (entities.Length == 0)
            {
                return;
            }
            
            // Find if our entity wants us to start, Only use the very first entity (Should only have one anyway):
            CinematicBorderComponent cinematicBorder = entities[0].GetCinematicBorder();

            // In recording mode, a request to show the border is written back with ShowBorder
            // false instead of being shown.
            if (RoadGame.RecordingMode && cinematicBorder.ShowBorder)
            {
                entities[0].SetCinematicBorder(cinematicBorder.Count, cinematicBorder.StartTime, false);
            }
            else if (cinematicBorder.ShowBorder && _fadeInTime == -1)
            {
                Show(world);
            }
            else if (!cinematicBorder.ShowBorder && _fadeInTime != -1)
            {
                Hide(world);
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            // The border stays if transitions are disabled or another border entity still exists;
            // Hide runs only when neither is true.
            if (world.TryGetUniqueDisableSceneTransitionEffects() is not null ||
                world.TryGetUniqueEntityCinematicBorder() is not null)
            {
                return;
            }
            
            Hide(world);
        }

        private void Show(World world)
        {
            UiSoundDatabaseAsset uiSoundDatabase = LibraryServices.GetUiSoundDatabase();
            SoundServices.Play(uiSoundDatabase.CinematicsSnapshot, SoundLayer.UI);
            
            
            // Starting a show clears any hide duration left over from an earlier HideMessage.
            _fadeInTime = Game.NowUnscaled;
            _overrideHideDuration = -1;

            // Skip
            if (world.TryGetUniqueDisableSceneTransitionEffects() is not null)
            {
                _currentHeight = 1; //Instantly open.
                return;
            }

            RoadSaveData saveData = SaveServices.GetOrCreateSave();

            // Do not play sounds if the border was not visible, if it's just a mid-cutscene sequence
            // Or VERY briefly into the border
            if (_currentHeight == 1  ||
                saveData.GameplayBlackboard.IsFadeInActive     || 
                world.TryGetUniqueEntityFullCutsceneShown() is not null)
            {
                return;
            }
            
            SoundServices.Play(uiSoundDatabase.BorderStart);
        }

        private void Hide(World world)
        {
            UiSoundDatabaseAsset uiSoundDatabase = LibraryServices.GetUiSoundDatabase();
            SoundServices.Stop(uiSoundDatabase.CinematicsSnapshot);

            _fadeInTime = -1;
            _fadeOutTime = Game.NowUnscaled;

            // For triggered scenes
            if (world.TryGetUniqueEntityImmediatelyApplyEffects() is not null)
            {
                // Triggered scenes collapse the border at once instead of easing it out.
                _currentHeight = 0;
                _fadeOutTime -= 1;
            }

            RoadSaveData saveData = SaveServices.GetOrCreateSave();

            // Sames as above, if it's in cutscene mode or fading in, do not play the end sound:
            if (_currentHeight == 0  ||
                saveData.GameplayBlackboard.IsFadeInActive     || 
                world.TryGetUniqueEntityFullCutsceneShown() is not null)
            {
                return;
            }
            
            SoundServices.Play(uiSoundDatabase.BorderEnd);
        }

        public void Exit(Context context)
        {
            // Always make sure to stop this
            SoundServices.Stop(LibraryServices.GetUiSoundDatabase().CinematicsSnapshot, false);
        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is HideMessage hideMessage)
            {
                // Only the duration is stored; the hide itself still waits for the component's
                // ShowBorder to turn false or for its removal.
                _overrideHideDuration = hideMessage.Duration;
            }
        }
    }
}
