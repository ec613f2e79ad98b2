/*
 * Draws a reflection of the player in each mirror entity within range, using the player's last
 * rendered sprite and animation. The player's position is flipped about the mirror's line, and the
 * facing in the animation name is swapped north for south, so the reflection shows the other side.
 * Nothing is drawn when there is no mirror, no player or no cached sprite asset.
 */
using System;
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Effects;
using Road.Core;

namespace Road.Systems.Effects;

[Filter(typeof(MirrorComponent))]
public class MirrorSystem : IMurderRenderSystem<RoadRenderContext>
{
    public void Draw(RoadRenderContext render, Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }
        var player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }
        if (player.TryGetRenderedSpriteCache() is RenderedSpriteCacheComponent renderedSprite
            && Game.Data.TryGetAsset<SpriteAsset>(renderedSprite.RenderedSprite) is SpriteAsset asset)
        {
            AnimationInfo anim = renderedSprite.AnimInfo;
            string name = anim.Name;
            // Suffix swap: n↔s, ne↔se, nw↔sw. A name ending in none of these is used unchanged.
            if (name.EndsWith('n'))
            {
                name = name[..^1] + "s";
            }
            else if (name.EndsWith('s'))
            {
                name = name[..^1] + "n";
            }
            else if (name.EndsWith("se"))
            {
                name = name[..^2] + "ne";
            }
            else if (name.EndsWith("ne"))
            {
                name = name[..^2] + "se";
            }
            else if (name.EndsWith("sw"))
            {
                name = name[..^2] + "nw";
            }
            else if (name.EndsWith("nw"))
            {
                name = name[..^2] + "sw";
            }
            anim = renderedSprite.AnimInfo with
            {
                Name = name
            };
            foreach (var e in context.Entities)
            {
                var comp = e.GetMirror();

                Vector2 pos = e.GetGlobalPosition() + new Vector2(0, comp.YOffset);
                Vector2 playerPos = player.GetGlobalPosition();
                if (Vector2.Distance(pos, playerPos) > comp.MaxDistance)
                {
                    continue;
                }
                // Reflects across the mirror line: with mirror Y 100 and player Y 110, the
                // reflection is drawn at Y 90.
                Vector2 flipped = new(playerPos.X, pos.Y * 2 - playerPos.Y);
                // Alpha falls as the player moves below the line. At 10 units below it is 1 −
                // 10/32 ≈ 0.69, at 32 or more it is 0, and a player above the line stays at 1.
                float alpha = 1 - Calculator.Clamp01((playerPos.Y - pos.Y) / 32f);
                float z = 0;
                // The mirror's own height lifts the reflection by its Z.
                if (e.TryGetVerticalPosition() is VerticalPositionComponent vertical)
                {
                    z = vertical.Z;
                }
                render.ReflectedBatch.DrawSprite(asset, flipped + new Vector2(0, -z), new DrawInfo(RenderServices.YSort(flipped.Y))
                {
                    ImageFlip = renderedSprite.ImageFlip,
                    Color = Color.White * alpha
                }, anim);
            }
        }
    }
}
