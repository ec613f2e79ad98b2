using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Skills;
using System.Numerics;
using Murder.Helpers;
using Road.Components;

namespace Road.StateMachines;

public readonly partial struct ShootArchedProjectile
{
    /// <summary>
    /// Throws the projectile from the interacted entity in an arc that lands on the interactor, or,
    /// when the entity interacts with itself, straight ahead; never farther than the range.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        Entity shooter = interacted ?? interactor;
        Vector2 start = shooter.GetGlobalPosition();

        Vector2 target = interactor != shooter ?
            interactor.GetGlobalPosition() :
            start + (shooter.TryGetFacing()?.Direction.ToVector() ?? Vector2.UnitX) * _range;

        Vector2 delta = target - start;
        if (delta.Length() > _range)
        {
            target = start + Vector2.Normalize(delta) * _range;
        }

        if (AssetServices.TryCreate(world, _projectile.Guid) is not Entity projectile)
        {
            GameLogger.Error("Arched projectile without a valid prefab.");
            return;
        }

        // The arc peaks at half the distance it travels.
        projectile.SetGlobalPosition(start);
        projectile.SetArchedProjectile(new ArchedProjectileComponent(start, target, Vector2.Distance(start, target) / 2, _airDuration));

        if (SetFaction && shooter.TryGetFaction() is FactionComponent faction)
        {
            projectile.SetFaction(faction);
        }
    }
}
