/*
 * Plays a closing cutscene once a StartMessage arrives. It freezes the player, adds cinematic
 * borders and snow, stops the music, advances the save to midnight and adds two neverway palette
 * layers. With the screen covered by Draw, it moves the camera and player to the fiona-fang anchor
 * and places the NPC, kept inactive, at the fang anchor. It then plays the hug animation from
 * HugSprite and sends the fiona-grab event. After that it fades to a solid color, stops all sound
 * and switches to the library's end-of-demo world. The freeze and border are disposed when
 * CutAndStart ends.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Core.Graphics;
using Road.Messages;
using Road.Services;
using Road.Systems.Effects;
using Murder.Utilities.Attributes;
using System.Numerics;
using Bang;
using Murder.Core.Sounds;

namespace Road.StateMachines;

[EventMessages("fiona-grab")]
public class DigitalTrainingFangSoulbondCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Sprite asset that supplies the hug-back_start and hug-back_idle animations played on the
    /// player.
    /// </summary>
    [GameAssetId<SpriteAsset>]
    public readonly Guid HugSprite = Guid.Empty;

    public DigitalTrainingFangSoulbondCutscene() // Change this function name when you change the class name.
    {
        State(WaitUntilTrigger);
    }

    private IEnumerator<Wait> WaitUntilTrigger()
    {
        yield return Wait.ForMessage<StartMessage>();     
        yield return GoTo(CutAndStart);
    }

    private IEnumerator<Wait> CutAndStart()
    {
        using FreezeForCutscene _ = new(World, FreezeForCutsceneFlags.StopPlayer);

        // Initialize the entire scene with Midnight
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        LibraryServices.GetSoundDatabase();

        // Light
        Entity? camera = World.GetUniqueEntityCameraFollow();
        // Like the freeze above, this border lasts until the routine finishes.
        using var _b = new CinematicBorder(World);
        World.ActivateSystem<SnowSystem>();
        SoundServices.Stop(SoundLayer.Music);

        var context = RoadRenderServices.GetRoadRenderContextForCutscene();
        context.Neverway = 0f;
        save.AdvanceToMidnight(World);
        context.AddPaletteLayer(400, new("Neverway", new SinglePalette("palette_neverway"), Road.Core.Graphics.PaletteTarget.Main, 0.4f));
        context.AddPaletteLayer(401, new("Creepy Mask", new SinglePalette("palette_neverway"), Road.Core.Graphics.PaletteTarget.Mask, 0.2f));

        // Draw fills the UI with a solid color, which hides the repositioning below until
        // RemoveCustomDraw runs.
        Entity.SetCustomDraw(Draw);

        yield return Wait.NextFrame;

        #region We need to make sure our context is updating so that the ground shader updates.
        context.Zoom = 1f;
        context.UiZoom = 1f;
        #endregion

        Vector2 middlePoint = FetchRequiredAnchor("fiona-fang");

        // Position
        camera.SetPosition(middlePoint);
        camera.SetCameraFollow(true);

        Entity player = World.GetUniqueEntityPlayer();
        player.SetPosition(middlePoint);

        // DoNotActivate together with Deactivate keeps the NPC out of play, so here it is only
        // positioned and turned left.
        Entity fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.DoNotActivate);
        fang.Deactivate();

        fang.SetPosition(FetchRequiredAnchor("fang"));
        fang.SetFacing(Murder.Helpers.Direction.Left);

        yield return Wait.ForSeconds(0.5f);

        // Structure the scene
        Entity.RemoveCustomDraw();
        player.SetDisableDropShadow();
        // The routine resumes only when the player entity sends AnimationCompleteMessage.
        EntityServices.PlayAnimationOverload(player, ["hug-back_start", "hug-back_idle"], AnimationOverloadProperties.Clean, 0, HugSprite);
        yield return Wait.ForMessage<AnimationCompleteMessage>(player);

        // This matches the EventMessages declaration on the class.
        Entity.SendAnimationEventMessage("fiona-grab");

        Entity.SetFadeScreenWithSolidColor(Road.Core.Palette.Colors[1], FadeType.Idle, 0f); // Force the screen to fade
        yield return Wait.ForSeconds(0.5f);

        SoundServices.StopAll(true); // In case the player constantly spams this button

        yield return Wait.ForSeconds(5.0f);
        // This runs after about 5.5 seconds of solid color. The final frame yield comes before the
        // routine ends and disposes the freeze and border.
        LevelServices.SwitchScene(library.EndOfDemoWorld);
        yield return Wait.NextFrame;
    }

    protected void Draw(RenderContext render)
    {
        // It covers the whole camera area on UiBatch with Palette.Colors[1], the same color the
        // closing fade uses.
        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Road.Core.Palette.Colors[1], 1f);
    }
}
