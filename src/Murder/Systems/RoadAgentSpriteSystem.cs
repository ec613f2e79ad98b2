/*
 * Adds cosmetic overlays and floor-dependent walking effects to agent sprites, and separately
 * renders fading transition textures. RoadAgentSpriteSystem draws each cosmetic sprite at one sort
 * value next to the agent and, when an on-camera agent walks, reads the floor under it to choose
 * water ripples, dust particles or footprints, toggling the matching child particle entities and
 * syncing the player's floor sound value. TransitionTextureSystem draws each transition texture
 * into a canvas sized to the main render target, easing fade, scale and rotation after a short
 * hold, destroying the entity when done, and disposing auto-dispose textures on exit or removal.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Effects;
using Road.Components.Pinball;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using RenderServices = Murder.Services.RenderServices;

namespace Murder.Systems;


public class RoadAgentSpriteSystem : AgentSpriteSystem
{
    protected override void AfterDraw(Batch2D batch, Entity e, Vector2 position, float ySortOffsetRaw, DrawInfo drawInfo, AnimationInfo animationInfo)
    {


        if (e.TryGetCosmeticSprite() is CosmeticSpriteComponent cosmeticSprite)
        {

            // All cosmetics share one sort value from the agent's offset plus one, so they layer
            // together relative to the agent body.
            float sort = RenderServices.YSort(ySortOffsetRaw + 1);
            foreach ((Cosmetic cosmetic, Components.CosmeticInfo info) in cosmeticSprite.Cosmetics)
            {
                RenderServices.DrawSprite(batch, info.SpriteGuid, position, drawInfo with { Sort = sort }, animationInfo);
            }
        }
    }
    /// <summary>
    /// Written as flags, but exactly one value is assigned at a time and the switch below matches
    /// each singly.
    /// </summary>
    private enum EffectsOnWalking
    {
        None = 0,
        ParticlesOnly = 1 << 0,
        FootstepsOnly = 1 << 1,
        WaterRiples = 1 << 2,
    }


    protected override void SetParticleWalk(World world, Entity e, bool isWalking)
    {
        // Off-camera agents keep whatever particle state they had.
        if (!e.HasInCamera())
        {
            return;
        }

        EffectsOnWalking particleEffectsOnWalking = EffectsOnWalking.None;

        // A stopped agent keeps None, which disables both the walk and water particles while
        // footprints stay as they were.
        if (isWalking)
        {
            CheckForFootsteps(world, e, out particleEffectsOnWalking);
        }

        Entity? particle = e.TryFetchChild("Particle");

        // With the custom walk particles skill and a Custom_particle child, the regular Particle
        // is switched off and the custom child takes its place below; without that child the
        // regular one stays in use.
        if (e.TryGetSkillEquipped() is SkillEquippedComponent skillComponent && skillComponent.Flags.HasFlag(SkillEquippedFlags.UseCustomWalkParticles))
        {
            // Do not disable the Particle if it's not present.
            var customParticle = e.TryFetchChild("Custom_particle");
            if (customParticle is not null)
            {
                if (particle is not null)
                {
                    particle.SetDisableParticleSystem();
                }

                particle = customParticle;
            }
        }

        Entity? onWaterParticle = e.TryFetchChild("OnWater");
        switch (particleEffectsOnWalking)
        {
            // Ripples only enable the water effect and leave the walk particle as it was.
            case EffectsOnWalking.WaterRiples:
                onWaterParticle?.RemoveDisableParticleSystem();

                break;
            case EffectsOnWalking.FootstepsOnly:

                onWaterParticle?.SetDisableParticleSystem();
                particle?.SetDisableParticleSystem();

                break;
            case EffectsOnWalking.ParticlesOnly:

                onWaterParticle?.SetDisableParticleSystem();
                particle?.RemoveDisableParticleSystem();

                break;
            default:

                onWaterParticle?.SetDisableParticleSystem();
                particle?.SetDisableParticleSystem();

                break;
        }
    }

    /// <summary>
    /// Classifies the floor under the agent, updates the player's floor sound and the footprint
    /// component, and reports the walking effect through the out value.
    /// </summary>
    private Entity? CheckForFootsteps(World world, Entity e, out EffectsOnWalking particleEffectsOnWalking)
    {
        RoadLibraryAsset libraryAsset = LibraryServices.GetRoadLibrary();
        FloorKind floorKind = world.GetFloorKindAt(e);

        // Snow shares the sand sound; the value is written only for the player and only when it
        // differs from the saved one.
        FloorKind floorKindForSound = floorKind == FloorKind.Snow ? FloorKind.Sand : floorKind;

        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (e.HasPlayer() && save.SoundBlackboard.Floor != floorKindForSound)
        {
            SaveServices.SetSoundValue("Floor", floorKindForSound);
        }


        Entity? footsteps = e.TryFetchChild("Footsteps");
        switch (floorKind)
        {
            // Water floors get ripples, the listed hard and indoor floors get nothing, and every
            // other kind, including Virtual, gets dust particles.
            case FloorKind.Water or FloorKind.DeepWater or FloorKind.ShallowWater:
                particleEffectsOnWalking = EffectsOnWalking.WaterRiples;

                break;
            case FloorKind.Wood or FloorKind.IndoorFloor or FloorKind.Sand or FloorKind.IndoorBathroom or FloorKind.IndoorKitchen or FloorKind.IndoorCarpet or FloorKind.IndoorWood or FloorKind.Snow or FloorKind.Blood or FloorKind.Ladder:
                particleEffectsOnWalking = EffectsOnWalking.None;

                break;
            default:
                particleEffectsOnWalking = EffectsOnWalking.ParticlesOnly;

                break;
        }

        // A wet agent leaves water footprints on any floor but Virtual; this only changes the
        // footprint lookup, since the effect is already chosen.
        if (e.HasWetModifier() && floorKind != FloorKind.Virtual)
        {
            floorKind = FloorKind.Water;
        }

        // Agents with MoveToPerfect never leave footprints; otherwise the style comes from the
        // library's per-floor table.
        FootprintStyle? style = e.HasMoveToPerfect() ? null : (libraryAsset.Footsteps.TryGetValue(floorKind, out FootprintStyle floorStyle) ? floorStyle : null);
        // Footprints replace the particle choice except on water, where ripples win and the
        // footprint component is removed.
        if (style is not null && particleEffectsOnWalking != EffectsOnWalking.WaterRiples)
        {
            particleEffectsOnWalking = EffectsOnWalking.FootstepsOnly;
            e.SetFootprints(floorKind);

            return footsteps;
        }

        // Wasn't drawing shoes, then!
        e.RemoveFootprints();
        return null;
    }
}


[Filter(typeof(TransitionTextureComponent), typeof(PositionComponent))]
[Watch(typeof(TransitionTextureComponent))]
public class TransitionTextureSystem : IMurderRenderSystem, IExitSystem, IReactiveSystem
{
    /// <summary>
    /// Offscreen mask all transitions draw into, kept across frames and rebuilt only when the main
    /// target size changes.
    /// </summary>
    private Mask2D? _canvas;

    public void Draw(RenderContext render, Context context)
    {
        if (render.MainTarget is not { } target)
        {
            return;
        }

        Point size = target.Bounds.Size();
        if (_canvas == null || _canvas.Size != size)
        {
            _canvas?.Dispose();
            _canvas = new(size);
        }

        Game.GraphicsDevice.SetRenderTarget(_canvas.RenderTarget);
        _canvas.Begin(false);

        Microsoft.Xna.Framework.Graphics.Effect? shader = Game.Data.CustomGameShaders[2];

        foreach (Entity e in context.Entities)
        {
            var textureComponent = e.GetTransitionTexture();

            // Wait a bit in idle before fading out
            float t = Calculator.ClampTime(Game.NowUnscaled - .1f - textureComponent.Start, 4);

            // t runs 0 to 1 starting 0.1 seconds after Start; CubeOut drives shader amplitude,
            // rotation and fade, while QuadIn grows the scale from 1 to 1.5.
            float timeEased = Ease.CubeOut(t);

            if (shader != null)
            {
                ShaderHelper.SetParameter(shader, "time", Game.NowUnscaled);
            }

            if (shader != null)
            {
                ShaderHelper.SetParameter(shader, "amplitude", timeEased);
            }

            if (shader != null)
            {
                ShaderHelper.SetParameter(shader, "textureSize", _canvas.Size.ToVector2().ToXnaVector2());
            }

            // The matrix translates to the texture centre, scales, rotates up to 0.12 radians and
            // translates back, pivoting on the centre.
            var center = new Microsoft.Xna.Framework.Vector3(textureComponent.Texture.Width / 2, textureComponent.Texture.Height / 2, 0f);
            float scale = 1f + 0.5f * Ease.QuadIn(t);
            var scaleMatrix = new Microsoft.Xna.Framework.Vector3(scale, scale, 1f);

            var m1 = Microsoft.Xna.Framework.Matrix.CreateTranslation(-center);
            var m2 = Microsoft.Xna.Framework.Matrix.CreateScale(scaleMatrix);
            var m3 = Microsoft.Xna.Framework.Matrix.CreateRotationZ(0.12f * timeEased);
            var m4 = Microsoft.Xna.Framework.Matrix.CreateTranslation(center);
            var matrix = m1 * m2 * m3 * m4;
            GameLogger.Error("Sorry! Texture transition shader requires that DrawTextureQuad accepts Matrix, but we deprecated that for now!");

            RenderServices.DrawTextureQuad(textureComponent.Texture, textureComponent.Texture.Bounds, ((Microsoft.Xna.Framework.Graphics.Texture2D)_canvas.RenderTarget).Bounds, Murder.Core.Graphics.Color.White * Calculator.Clamp01(1 - timeEased)
                , Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend,
                shader);

            // When t reaches exactly 1 the component's texture is released and the entity
            // destroyed.
            if (t == 1)
            {
                textureComponent.Dispose();
                e.Destroy();
            }
        }

        // End draws the finished canvas onto the game UI batch, offset by the camera position.
        _canvas.End(render.GameUiBatch, render.Camera.Position);
    }

    public void Exit(Context context)
    {
        // On exit, textures flagged AutoDispose are disposed; unflagged textures are left to their
        // owner.
        foreach (var e in context.Entities)
        {
            if (e.TryGetTexture() is not { } textureComponent)
            {
                return;
            }

            if (textureComponent.AutoDispose)
            {
                textureComponent.Texture!.Dispose();
            }
        }
    }

    /// <summary>
    /// Added and modified transitions need no setup, since Draw reads the component every frame.
    /// </summary>
    public void OnAdded(World world, ImmutableArray<Entity> entities) { }
    public void OnModified(World world, ImmutableArray<Entity> entities) { }
    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            if (e.TryGetTexture() is not { } textureComponent)
            {
                return;
            }

            if (textureComponent.AutoDispose)
            {
                textureComponent.Texture!.Dispose();
            }
        }
    }
}
