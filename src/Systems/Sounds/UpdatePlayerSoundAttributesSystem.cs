/*
 * On each update, moves the sound listener to the center of the camera bounds, so positional audio
 * follows the camera.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder.Core;
using Murder.Services;
using Murder.Utilities;
using Road.Components;

namespace Road.Systems.Sounds
{
    [Filter(typeof(PlayerComponent))]
    internal class UpdatePlayerSoundAttributesSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            // The cast throws unless the world is a MonoWorld.
            var w = (MonoWorld)context.World;
            SoundServices.UpdateListenerPosition(w.Camera.Bounds.Center);
        }
    }
}
