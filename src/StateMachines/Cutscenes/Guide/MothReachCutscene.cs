/*
 * Stages the moth scare. The player is frozen, framed by cinematic borders and placed at the
 * "fiona" anchor playing a vomit recovery animation. After a noise burst and a brief glitch fade,
 * the camera moves to the "camera" anchor, the moth's eye and hands animate, and the player falls
 * back while sliding slightly. Finally the glitch rises to full strength, the dark palette layer
 * is removed and a fast transition back is requested. Draw passes _glitch to the renderer on every
 * render, so Go controls the effect only through that field.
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

public class MothReachCutscene : StateMachine
{
    [Serialize]
    public SoundEventId Ambience;

    private float _glitch = 1.0f;

    public MothReachCutscene()
    {
        State(Go);
    }
    
    public IEnumerator<Wait> Go()
    {
        using FreezeForCutscene _ = new(World, FreezeForCutsceneFlags.StopPlayer);
        using CinematicBorder __ = new(World);

        // The freeze and the border come from using declarations, so they are disposed on every
        // exit from Go, including the yield break when the moth is not found.
        Entity selfEntity = Entity;
        selfEntity.SetCustomDraw(Draw);

        Entity player = World.GetUniqueEntityPlayer();
        Vector2 first = CinematicServices.GetAnchorPosition(selfEntity, "fiona");
        // first is kept because the closing slide moves the player relative to this same anchor.
        player.SetPosition(first);

        Guid animGuid = LibraryServices.TryGetAnimation(PlayerAnimation.VomitWhileDefrag);
        EntityServices.PlayAnimationOverload(player, "vomit_recover", AnimationOverloadProperties.OriginEnd, customSprite: animGuid);
        player.SetFacing(Direction.Up);
        
        // A zoom and a 0.2 second noise burst open the scene while the vomit recovery animation
        // plays.
        RoadEffectServices.StartZoomFromCurrent(World, 1.15f, 0.75f);
        RoadEffectServices.SetNoise(true);
        
        yield return Wait.ForSeconds(.2f);
        
        RoadEffectServices.SetNoise(false);
        
        yield return Wait.ForSeconds(0.55f);

        _glitch = .1f;

        // The zoom is started again here so that it runs alongside the glitch fade below.
        RoadEffectServices.StartZoomFromCurrent(World, 1, 3);

        float startTime = Game.Now;
        // The eased argument is 0.1 - progress, so it starts at 0.1 and reaches 0 after 0.1
        // seconds of game time.
        while (_glitch > 0)
        {
            float progress = Calculator.Clamp01(Game.Now - startTime);
            _glitch = Ease.CubeInOut(.1f - progress);

            yield return Wait.NextFrame;
        }

        yield return Wait.ForSeconds(2);

        // The moth is fetched as a target of this entity. If it is missing, an error is logged and
        // the cutscene stops.
        Entity? moth = EntityServices.FetchTarget(selfEntity, World, "moth");
        
        if (moth is null)
        {
            GameLogger.Error("Unable to fetch moth");
            yield break;
        }
        
        yield return Wait.ForSeconds(1);
        
        // The unique entity that disables scene transition effects is destroyed, if one exists,
        // well before FastTransitionBack runs at the end.
        World.TryGetUniqueEntityDisableSceneTransitionEffects()?.Destroy();
        
        Entity camera = World.GetUniqueEntityCameraFollow();
        player.SetFacing(Direction.Up);

        Guid lookBack = LibraryServices.TryGetAnimation(PlayerAnimation.LookBack);
        // The startled look back is played as an overload on the player with a custom sprite,
        // ending at its origin end.
        EntityServices.PlayAnimationOverload(player,
            ["startled", "look_back"],
            AnimationOverloadProperties.Character | AnimationOverloadProperties.OriginEnd, customSprite: lookBack);

        Vector2 cameraPosition = CinematicServices.GetAnchorPosition(selfEntity, "camera");
        camera.SetCameraFollow(cameraPosition.ToPoint());
        
        RoadRenderContext context = (RoadRenderContext)Game.Instance.ActiveScene.RenderContext;

        context.AddPaletteLayer(500, new PaletteLayer("Scare Cutscene Palette", new SinglePalette("palette_dark"), PaletteTarget.Main, 0.3f));
        
        yield return Wait.ForSeconds(2.5f);

        // Each moth part is optional: a missing child is skipped without an error, unlike the moth
        // itself.
        Entity? child = moth.TryFetchChild("eye");
        if (child is not null)
        {
            EntityServices.PlaySpriteAnimation(child, new[] { "open-eye", "opened" });
        }
        
        yield return Wait.ForSeconds(1f);
        
        child = moth.TryFetchChild("left");
        if (child is not null)
        {
            EntityServices.PlaySpriteAnimation(child, new[] { "hands_reach" });
        }
        
        yield return Wait.ForSeconds(0.5f);
        
        child = moth.TryFetchChild("right");
        if (child is not null)
        {
            EntityServices.PlaySpriteAnimation(child, new[] { "hands_reach" });
        }
        
        Guid fall = LibraryServices.TryGetAnimation(PlayerAnimation.Fall);
        // The fall starts together with the right hand's reach, 1.5 seconds after the eye opens.
        EntityServices.PlayAnimationOverload(player,
            ["fall_back", "fallen"],
            AnimationOverloadProperties.CharacterOnly | AnimationOverloadProperties.OriginEnd, customSprite: fall);

        // Slides the player from the "fiona" anchor to a point offset by (0, 5), eased with
        // ExpoIn, while the fall animation plays.
        player.SetMoveToPerfect(first + new Vector2(0,5), 2, EaseKind.ExpoIn);
        
        yield return Wait.ForSeconds(1f);
        
        // The camera returns to follow mode one second after the fall, and then the glitch ramps
        // up to 1.
        camera.SetCameraFollow(true, CameraStyle.Absolute);
        startTime = Game.Now;
        while (_glitch < 1f)
        {
            float progress = Calculator.Clamp01(Game.Now - startTime);
            _glitch = Ease.CubeInOut(progress);
            
            yield return Wait.NextFrame;
        }
        
        // The palette layer is removed only once the glitch has reached 1. Key 500 matches the add
        // above.
        context.RemovePaletteLayer(500);
   
        // _glitch is zeroed so Draw passes 0 on the renders after the transition starts.
        _glitch = 0;
        CinematicServices.FastTransitionBack(World, out var _);
    }
    
    private void Draw(RenderContext render)
    {
        RoadEffectServices.SetGlitch(render, _glitch);
    }
}
