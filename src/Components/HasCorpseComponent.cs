using Bang.Components;

namespace Road.Components;

/// <summary>
/// The corpse prefab spawned when this entity dies, and how.
/// </summary>
public readonly struct HasCorpseComponent : IComponent
{
    public Guid Corpse { get; init; } = Guid.Empty;

    public HasCorpseFlags Flags { get; init; } = HasCorpseFlags.None;

    /// <summary>
    /// Floor layers the corpse is not spawned on; zero or less for none.
    /// </summary>
    public int DontSpawnOnLayers { get; init; } = 0;

    /// <summary>
    /// Particles emitted where the corpse is dropped, or empty.
    /// </summary>
    public Guid EmmitParticles { get; init; } = Guid.Empty;

    /// <summary>
    /// How much of the velocity of the entity the corpse keeps.
    /// </summary>
    public float TransferVelocity { get; init; } = 0;

    public HasCorpseComponent() { }

    public HasCorpseComponent(Guid corpse)
    {
        Corpse = corpse;
    }
}
