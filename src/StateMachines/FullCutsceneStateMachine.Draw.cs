/*
 * Draws the full-screen cutscene images into the UI batch each frame, combining the camera tween
 * offset, a parallax factor per image and an eased zoom shared by all of them.
 */
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;

namespace Road.StateMachines;

public abstract partial class FullCutsceneStateMachine
{
    /// <summary>
    /// Draws the images being shown, in the order they are listed, centered on the screen. The
    /// camera tween moves them (farther images by their parallax distance) and the zoom scales them.
    /// </summary>
    private void Draw(RenderContext render)
    {
        float now = Game.NowUnscaled;
        Vector2 camera = _cameraTween?.EvaluateCameraPositionAt(now) ?? Vector2.Zero;

        // With no zoom span (end not after start) progress is 1 and the zoom sits at _zoomTo; e.g.
        // start 2, end 4, now 3 gives 0.5, and CubeInOut(0.5) is 0.5, so the zoom is halfway.
        float zoomProgress = _zoomEnd > _zoomStart ? Math.Clamp((now - _zoomStart) / (_zoomEnd - _zoomStart), 0, 1) : 1;
        float zoom = Calculator.Lerp(_zoomFrom, _zoomTo, Ease.CubeInOut(zoomProgress));

        Vector2 center = new(render.Camera.Width / 2f, render.Camera.Height / 2f);
        foreach (FullCutsceneImageShown shown in _currentlyShowing.OrderBy(s => s.Index))
        {
            // Indices outside _images are skipped instead of throwing.
            if (shown.Index < 0 || shown.Index >= _images.Length)
            {
                continue;
            }

            FullCutsceneImageInformation info = _images[shown.Index];
            // A per-image animation list wins when ShowingAnimationAt is in range; otherwise the
            // image's own animation id is used.
            string animation = info.Animations is { } animations && shown.ShowingAnimationAt < animations.Length ?
                animations[shown.ShowingAnimationAt].Id : info.Image.AnimationId;

            // The camera offset is divided by 1 + Distance: with camera (10, 0), a Distance 0
            // image moves 10 left and a Distance 1 image only 5.
            Vector2 position = center + (info.CenterOffset ?? Vector2.Zero) - camera / (1 + info.Distance);
            render.UiBatch.DrawSprite(
                info.Image.Sprite,
                position,
                new DrawInfo { Sort = 0.9f - shown.Index * 0.001f, Scale = new Vector2(zoom), Origin = new Vector2(0.5f) },
                new AnimationInfo { Name = animation, Start = shown.StartTime, UseScaledTime = false });
        }
    }
}
