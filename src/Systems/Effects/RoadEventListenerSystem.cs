/*
 * Extends the engine's event listener in two ways. Entities with the player inside may also play
 * sounds, and NPC footstep events play with the floor kind under the NPC as a sound parameter.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Systems.Effects;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.Systems.Effects;

[IgnoreFromEditor]
public class RoadEventListenerSystem : EventListenerSystem
{
    protected override bool CanPlayFromEntity(World world, Entity e)
    {
        return e.HasPlayerInside() || base.CanPlayFromEntity(world, e);
    }

    protected override bool OverridePlayEvent(World world, Entity? target, string id, SoundEventId sound, SoundLayer layer, SoundProperties properties)
    {
        if (target is null || !target.HasNpcId())
        {
            return false;
        }

        // Returns false for any target that is not an NPC and for any event other than "step".
        // Returns true once the footstep has been played here.
        if (!string.Equals(id, "step"))
        {
            return false;
        }

        FloorKind floorKind = MapServices.GetFloorKindAt(world, target);

        UiSoundDatabaseAsset soundDatabase = LibraryServices.GetUiSoundDatabase();

        SoundServices.PlayWithParameter(sound, target, layer, properties, soundDatabase.NpcFootsteps, floorKind);
        return true;
    }
}
