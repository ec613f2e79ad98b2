/*
 * Opens an animated vertical menu inside a boxed panel, centred horizontally on the camera bounds'
 * right edge. Interact stops the interactor and starts the OpenUi coroutine on the interacted
 * entity, so the coroutine belongs to that entity. OpenUi freezes the UI, the player and friendly
 * characters for as long as it runs. Each frame it registers a UI render callback that turns
 * unscaled time into an eased step and uses that step to slide, grow and fade the menu, box and
 * arrow.
 */
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Services.Info;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Bang;

namespace Road.Interactions;

public readonly struct TaskMenuInteraction : IInteraction
{
    [Serialize]
    private readonly LocalizedString _localizedContinue = new ();

    [Serialize]
    private readonly LocalizedString _localizedStop = new();

    public TaskMenuInteraction() { }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        interactor.RemoveVelocity();

        // With no interacted entity there is no entity to run the coroutine on, so only the
        // velocity removal happens.
        if (interacted is not null)
        {
            Murder.Services.CoroutineServices.RunCoroutine(interacted, OpenUi(world, interactor, interacted));
        }
    }

    private IEnumerator<Wait> OpenUi(Bang.World world, Entity interactor, Entity interacted)
    {
        // Unscaled time is used so the animation does not depend on the game's time scale.
        float startTime = Game.NowUnscaled;
        float fadeTime = 0;

        float x = 0;
        float y = 0;
        int height = 0;
        int fontHeight = GameFonts.MediumFont.LineHeight;

        DrawMenuStyle menuStyle = new()
        {
            Color = Game.Profile.Theme.Bg,
            SelectedColor = Game.Profile.Theme.White,
            Shadow = new DrawShadowInfo(1, Color.Black * 0.3f, OutlineFlags.Bottom, 6),
            ExtraVerticalSpace = 1,
            DontSelectWhenLosingFocus = true,
            DontSetStateWhenLosingFocus = true
        };

        MenuInfo menuInfo = new();

        var skin = Game.Data.GetAsset<UiSkinAsset>(Game.Profile.UiSkin);

        // Falls back to the origin when the world has no camera entity.
        Point position = world.TryGetUniqueEntityWith<CameraComponent>() is Entity camera
            ? camera.GetCameraInfo().Bounds.TopRight
            : new Point(0, 0);

        using FreezeForCutscene freeze = new(world,
            FreezeForCutsceneFlags.StopUi |
            FreezeForCutsceneFlags.FriendlyCharactersAndGadgets |
            FreezeForCutsceneFlags.StopPlayer);

        while (true)
        {
            RenderServices.RenderUI(0.95f, 0.9f, (render) =>
            {

                // step comes from the seconds since opening, measured against a 0.2 second
                // duration; once fadeTime is positive, it counts down from the fade start instead.
                float step = Calculator.ClampTime(Game.NowUnscaled - startTime, 0.2f);

                if (fadeTime > 0)
                {
                    step = 1.0f - Calculator.ClampTime(Game.NowUnscaled - fadeTime, 0.2f);
                }

                // Remaps the eased step from the range 0..1 to 0.5..1, so the panel starts at half
                // height: step 0 gives 0.5 and step 1 gives 1.
                float percentageY = Calculator.Remap(Ease.CubeInOut(step), 0f, 1f, 0.5f, 1f);
                var t = new Vector2(x, y - (1 - percentageY) * height - Ease.BackOut(step) * 8);

                // Font heights above 8 shift the menu up by 7 pixels and smaller ones by 9. The (1
                // - step) * 8 term drops the menu in, so step 0.5 adds 4 pixels and step 1 adds
                // none.
                DrawMenuInfo menuDrawInfo = RenderServices.DrawVerticalMenu(render.GameUiBatch, t.Point() + new Point(28, (1 - step) * 8 + (fontHeight > 8 ? -7 : -9)), menuStyle with
                {
                    Color = menuStyle.Color * step,
                    SelectedColor = menuStyle.SelectedColor * step,
                    Shadow = menuStyle.Shadow * step,
                    ExtraVerticalSpace = (int)(menuStyle.ExtraVerticalSpace * step),
                    Origin = new Vector2(0, 0.5f)
                }, menuInfo, 0.1f);

                // The box is 35 pixels plus the widest menu entry wide, and its height grows with
                // percentageY.
                var rect = new Murder.Core.Geometry.Rectangle(t, new Vector2(35 + menuDrawInfo.MaximumSelectionWidth, height * percentageY));
                RenderServices.Draw9Slice(render.GameUiBatch, skin.Box.Simple, rect, new DrawInfo(0.8f));
                RenderServices.DrawSprite(render.GameUiBatch, skin.BoxSimpleArrow, rect.BottomCenter + new Vector2(0, -5), new DrawInfo(0.7f));

                // x is set after this frame has been drawn, so the centring takes effect from the
                // next frame on.
                x = position.X - (rect.Width / 2f);
            });

            // The loop has no exit of its own, so the freeze is released only when the coroutine
            // is disposed.
            yield return Wait.NextFrame;
        }
    }
}
