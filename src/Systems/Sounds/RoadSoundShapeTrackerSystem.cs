/*
 * Specializes the base sound-shape tracker by taking the listener position for each listener kind
 * from RoadSoundServices.FetchListenerPosition. It returns whatever that call gives, including
 * null.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Core.Physics;
using Murder.Assets.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using System.Runtime.CompilerServices;
using Murder.Systems.Sound;
using Murder.Components.Graphics;
using Road.Services;

namespace Road.Systems.Sounds
{
    public class RoadSoundShapeTrackerSystem : SoundShapeTrackerSystem
    {
        public override Vector2? GetListenerPosition(World world, ListenerKind listenerKind) => RoadSoundServices.FetchListenerPosition(world, listenerKind);
    }
}
