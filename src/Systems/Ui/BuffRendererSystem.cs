using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Ui;

[Filter(ContextAccessorFilter.None)]
internal partial class BuffRendererSystem : IMurderRenderSystem
{
    /// <summary>
    /// When the icons last started sliding out (during cinematics) or back in.
    /// </summary>
    private float _lastFreeze;
    private float _lastUnfreeze;

    public void Draw(RenderContext render, Context context)
    {
        if (SaveServices.TryGetSave() is not RoadSaveData save)
        {
            return;
        }

        // The buff icons slide up out of view over 0.3 seconds during cinematics.
        float freezeDelta;
        if (context.World.TryGetUniqueEntityCinematicBorder() is not null)
        {
            freezeDelta = Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - _lastUnfreeze, 0.3f));
            _lastFreeze = Game.NowUnscaled;
        }
        else
        {
            freezeDelta = Ease.CubeInOut(1 - Calculator.ClampTime(Game.NowUnscaled - _lastFreeze, 0.3f));
            _lastUnfreeze = Game.NowUnscaled;
        }

        UiSkinAsset skin = LibraryServices.GetUiSkin();
        var buffs = save.VisibleModifiers;
        for (int i = 0; i < buffs.Length; i++)
        {
            System.Numerics.Vector2 position = new(12 + i * 18, 40 - 60 * freezeDelta);

            // A buff with less than three seconds left sits on the faded background.
            bool runningOut = buffs[i].EndTime is float end && end - Game.Now < 3;
            render.UiBatch.DrawSprite(runningOut ? skin.Hud.BuffBgFaded : skin.Hud.BuffBg, position, new DrawInfo(0.9f));
            render.UiBatch.DrawPortrait(buffs[i].Info.Icon, position, new DrawInfo(0.89f));
        }
    }
}
