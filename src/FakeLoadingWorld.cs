/*
 * Plays a skippable intro video while the game preloads, then shows a cycle of loading animations
 * once the video ends or is dropped, and fades that animation out when asked to finish. The first
 * Draw sets everything up, so Update ignores skip input until then. WrapItUp is polled by the
 * host: its first call starts a 0.25 second fade of the loading art, and it reports completion
 * only after the video is gone and that fade has passed. StopAndClearVideo is the one place the
 * player is released, and it also restarts the loading animation clock.
 */
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Data;
using Murder.Media;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;
using System.Numerics;

namespace Road;

public class FakeLoadingWorld : IPreloadGame
{
    MurderVideoPlayer? _videoPlayer;

    bool _initialized;
    /// <summary>
    /// Set by BeforeFirstDraw; skip input is ignored for the first second after it.
    /// </summary>
    float _startedAt;
    /// <summary>
    /// -1 means WrapItUp has not been called yet; otherwise it holds the unscaled time the exit
    /// fade began.
    /// </summary>
    float _exitAt = -1;

    readonly string[] _loadAnimations = new string[] { "loading-1", "loading-2", "loading-3", "loading-4" };
    int _currentLoadAnimation = 0;
    float _startedShowingLoading = 0;

    /// <summary>
    /// Also true once StopAndClearVideo has nulled the player, so dropping the video counts as
    /// finishing it.
    /// </summary>
    public bool IsDone => _videoPlayer == null || _videoPlayer.IsDone;

    public void Update()
    {
        bool canEscapeVideo = _initialized && Game.NowUnscaled > _startedAt + 1.0f;
        bool shouldEscapeVideo =
            Game.Input.Down(Keys.Escape)
            || Game.Input.Down(Keys.Space)
            || Game.Input.Down(Keys.Enter)
            || Game.Input.Down(Buttons.Start)
            || Game.Input.Down(Buttons.A)
            || Game.Input.Down(Buttons.B)
            || Game.Input.Down(Buttons.X)
            || Game.Input.Down(Buttons.Y);

        if (canEscapeVideo && shouldEscapeVideo)
        {
            if (_videoPlayer is not null)
            {
                // Keeps the earlier of any pending fade and now, so holding a button on later
                // frames cannot push the fade back; with no fade set yet, float.MaxValue makes now
                // win.
                _videoPlayer.FadeStart = MathF.Min(_videoPlayer.FadeStart ?? float.MaxValue, Game.NowUnscaled);
            }
        }
    }

    public void Draw(RenderContext render)
    {
        if (!_initialized)
        {
            BeforeFirstDraw((RoadRenderContext)render);
        }

        // If we're changing resolution, dispose of the video right now, we need this because we've changed
        // the resolution while loading.
        if (_videoPlayer is not null && _videoPlayer.Started)
        {
            // Once the video is dropped here, the loading animation is drawn from this frame on.
            if (render.Viewport.Size != _videoPlayer.FinalSize || _videoPlayer.IsDone)
            {
                StopAndClearVideo();
            }
        }

        render.Begin();

        if (_videoPlayer is not null)
        {
            _videoPlayer.OnDraw(render.Viewport.Size);
        }
        else
        {
            DrawLoading(render);
        }

        render.End();
    }

    private void BeforeFirstDraw(RoadRenderContext render)
    {
        if (Game.Data.CustomGameShaders[0] is not null)
        {
            render.AddPaletteLayer(10, new PaletteLayer("Default From Loading", new SinglePalette("palette_night"), PaletteTarget.Main, 0.5f));
        }

        _videoPlayer = new MurderVideoPlayer(render, "elvefen_logo_final_mix.ogv", new Point(1280,720));
        _videoPlayer.FadeColor = Palette.Colors[1];
        _videoPlayer.Play();
        _initialized = true;
        _startedAt = Game.NowUnscaled;
    }

    private void DrawLoading(RenderContext render)
    {
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

        float alpha = 1.0f;
        if (_exitAt != -1)
        {
            alpha = 1.0f - Calculator.ClampTime(_exitAt, Game.NowUnscaled, 0.25f);
        }

        string animation = _loadAnimations[_currentLoadAnimation];

        if (library.LoadingIcon.GetSpriteAssetForPortrait() is (SpriteAsset spriteAsset, string _) portrait
            && spriteAsset is not null && portrait.Item2 is not null)
        {
            var events = RenderServices.DrawSprite(render.UiBatch,
                spriteAsset,
                render.Camera.Bounds.Center,
                new DrawInfo(0.0f)
                {
                    Origin = new Vector2(0.5f, 0.5f),
                    Color = Color.White * alpha
                },
                new AnimationInfo(animation)
                {
                    Start = _startedShowingLoading
                });

            if (events.Complete)
            {
                // When the current animation completes, the next one starts with a fresh clock,
                // wrapping from the fourth (index 3) back to index 0.
                _currentLoadAnimation = (_currentLoadAnimation + 1) % _loadAnimations.Length;
                _startedShowingLoading = Game.NowUnscaled;
            }
        }
    }

    public bool WrapItUp()
    {
        if (_exitAt == -1)
        {
            _exitAt = Game.NowUnscaled;
        }

        if (IsDone)
        {
            Dispose();
        }

        // Example: a first call at 10.0 sets _exitAt to 10.0, and true comes back only after 10.25
        // and only once no video remains.
        if (IsDone && _exitAt != -1 && Game.NowUnscaled > _exitAt + 0.25f)
        {
            return true;
        }

        return false;
    }

    public void Dispose()
    {
        StopAndClearVideo();
    }

    private void StopAndClearVideo()
    {
        if (_videoPlayer is null)
        {
            return;
        }

        _videoPlayer?.StopAndDispose();
        _videoPlayer = null;

        _startedShowingLoading = Game.NowUnscaled;
    }
}
