using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Services;
using Murder.Utilities;
using Road.Components;

namespace Road.StateMachines.Enemies;

public partial class EnemyDreamer
{
    /// <summary>
    /// Throws the weapon in an arc at the player and wakes the helper trees; unarmed, the boss
    /// holds the no-weapon pose until it lands, then takes it back and shuffling again.
    /// </summary>
    private IEnumerator<Wait> ThrowWeapon()
    {
        yield return Wait.ForRoutine(PlayThrowAnimation());

        const float airDuration = 1.5f;
        if (World.TryGetUniqueEntityPlayer() is Entity player && _projectile.TryAsset is PrefabAsset prefab)
        {
            Vector2 from = Entity.GetPosition().ToVector2();
            Entity weapon = prefab.CreateAndFetch(World);
            weapon.SetPosition(from);
            weapon.SetArchedProjectile(from, player.GetPosition().ToVector2(), 38, airDuration);
        }

        for (int i = 0; i < _treesHelpers.Length; i++)
        {
            ActivateProjectileTree(i);
        }

        yield return Wait.ForSeconds(airDuration);

        Entity.RemoveAnimationOverload();

        yield return GoTo(Shuffle);
    }
}
