/*
 * Serializable, editor-visible settings for an arched projectile interaction: a range of 64, an
 * air duration of 1.5, a projectile prefab reference and a faction flag.
 */
using Bang;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.StateMachines;

public readonly partial struct ShootArchedProjectile : IInteraction
{
    [Serialize]
    [ShowInEditor]
    private readonly float _range = 64f;

    [Serialize]
    [ShowInEditor]
    private readonly float _airDuration = 1.5f;

    [Serialize]
    [ShowInEditor]
    private readonly AssetRef<PrefabAsset> _projectile;

    public readonly bool SetFaction = false;    

    /// <summary>
    /// Declared so that the field initializers apply, since a struct without one gets zeroed
    /// fields.
    /// </summary>
    public ShootArchedProjectile() { }
}
