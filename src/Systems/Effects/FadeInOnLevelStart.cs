/*
 * On world start, unless some entity carries DisableSceneTransitionEffectsComponent, calls
 * EffectsServices.FadeOut with palette color 1.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Core;

namespace Road.Systems.Effects
{
    [Filter(typeof(DisableSceneTransitionEffectsComponent))]
    class FadeInOnLevelStart : IStartupSystem
    {
        public void Start(Context context)
        {
            if (context.HasAnyEntity)
                return;

            EffectsServices.FadeOut(context.World, 1f, Palette.Colors[1], 0f, 3);
        }
    }
}
