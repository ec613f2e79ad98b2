// Stand-in for the engine (Murder), written from this game's calls: the world asset a world was
// loaded from, and removing an entity's particle system.
using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Core;

namespace Murder.Services
{
    public static class WorldSourceExtensions
    {
        extension(World world)
        {
            /// <summary>The Guid of the world asset this world was loaded from; empty when it was not loaded from one.</summary>
            public Guid Source => (world as MonoWorld)?.WorldAssetGuid ?? Guid.Empty;
        }

        public static bool RemoveParticleSystemComponent(this Entity e) => e.RemoveComponent(MurderComponentTypes.ParticleSystem);
    }
}
