/*
 * Plays a short sequence in which the guide points. After a burst of noise, the camera is pinned
 * to the "camera" anchor, a dark palette layer is added and the glitch fades out. The guide then
 * plays its "point" animation, after which the glitch rises again and everything is restored. Draw
 * is registered as the entity's custom draw and passes _glitch to the renderer on each render, so
 * Go drives the effect only by writing that field. Ambience is paused when Go starts and resumed
 * near its end.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;
using System.Numerics;
using Murder.Components;
using Murder.Helpers;

namespace Road.StateMachines.Cutscenes.Guide;

public class GuidePointToSwordCutscene : StateMachine
{
    [Serialize]
    public SoundEventId Ambience;

    /// <summary>
    /// This is the glitch strength that Draw reads on every render. It stays at full strength 1
    /// until Go lowers it.
    /// </summary>
    private float _glitch = 1.0f;

    public GuidePointToSwordCutscene()
    {
        State(Go);
    }
    
    public IEnumerator<Wait> Go()
    {
        Entity selfEntity = Entity;
        // The custom draw is registered before any waiting, so the glitch value applies from the
        // cutscene's first frame.
        selfEntity.SetCustomDraw(Draw);
        
        SoundServices.Pause(SoundLayer.Ambience);
        RoadEffectServices.SetNoise(true);
        
        yield return Wait.ForSeconds(.2f);
        
        RoadEffectServices.SetNoise(false);
        
        yield return Wait.ForSeconds(1f);

        Entity? guide = selfEntity.FetchTarget(World, "guide");

        // Without the guide target, Go ends here, before any camera or palette change has been
        // made.
        if (guide is null)
        {
            GameLogger.Error("Unable to fetch guide");
            yield break;
        }
        
        Entity camera = World.GetUniqueEntityCameraFollow();
        Entity player = World.GetUniqueEntityPlayer();
        player.SetFacing(Direction.UpLeft);
        
        Vector2 cameraPosition = CinematicServices.GetAnchorPosition(selfEntity, "camera");
        camera.SetCameraFollow(cameraPosition.ToPoint());
        
        _glitch = 0.1f;
        
        // The cast throws if the active scene's render context is not a RoadRenderContext.
        RoadRenderContext context = (RoadRenderContext)Game.Instance.ActiveScene.RenderContext;

        context.AddPaletteLayer(500, new PaletteLayer("Guide Cutscene Palette", new SinglePalette("palette_dark"), PaletteTarget.Main, 0.3f));
        
        
        yield return Wait.ForSeconds(1f);
        
        float startTime = Game.Now;
        // progress is elapsed seconds clamped to 0..1, so the eased argument 0.2 - progress falls
        // from 0.2 and reaches 0 after 0.2 seconds. For example, at 0.1 s the argument is 0.1.
        while (_glitch > 0)
        {
            float progress = Calculator.Clamp01(Game.Now - startTime);
            _glitch = Ease.CubeInOut(0.2f - progress);

            yield return Wait.NextFrame;
        }
        
        yield return Wait.ForSeconds(2.5f);
        
        EntityServices.PlaySpriteAnimation(guide, new[] {"point"});
        
        yield return Wait.ForSeconds(2);
        
        // The camera is handed back to follow mode before the glitch starts rising.
        camera.SetCameraFollow(true, CameraStyle.Absolute);

        startTime = Game.Now;
        // Here the argument is progress itself, which reaches its clamp of 1 one second after
        // startTime.
        while (_glitch < 1f)
        {
            float progress = Calculator.Clamp01(Game.Now - startTime);
            _glitch = Ease.CubeInOut(progress);
            
            yield return Wait.NextFrame;
        }
        
        SoundServices.Resume(SoundLayer.Ambience);
        
        selfEntity.SendOnCollisionMessage(player.EntityId);
        // This uses the same key 500 as AddPaletteLayer, so it removes exactly the layer added
        // above.
        context.RemovePaletteLayer(500);
    }
    
    private void Draw(RenderContext render)
    {
        RoadEffectServices.SetGlitch(render, _glitch);
    }
}
