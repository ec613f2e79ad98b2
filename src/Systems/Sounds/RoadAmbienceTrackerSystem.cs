/*
 * Narrows the base ambience tracker to the player. Only entities with a player component count as
 * interactors, and an ambience accepts interaction only while it carries the player-inside
 * component.
 */
using Bang.Entities;
using Murder.Assets;
using Murder.Components;
using Murder.Services;
using Murder.Systems.Sound;

using Bang;
using Bang.Contexts;
using Murder.Utilities;
using Murder.Core.Sounds;
using Murder.Assets.Graphics;
using Murder.Core;

using System.Collections.Immutable;
using Murder.Diagnostics;
using System.Numerics;
using Murder.Core.Input;
using Murder.Core.Physics;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Road.Services;

namespace Road.Systems.Sounds
{
    public class RoadAmbienceTrackerSystem : AmbienceTrackerSystem
    {
        protected override bool IsInteractorAllowed(Entity interactor) => interactor.HasPlayer();
        protected override bool IsInteractAllowedOnAmbience(Entity ambience) => ambience.HasPlayerInside();
    }
}
