/*
 * Chase state: each frame it pushes the agent toward the player's current position and, no more
 * than once every shootEvery seconds, spawns the projectile prefab as an arched shot at where the
 * player stands. The loop has no exit of its own, so the state only ends when the state machine is
 * switched elsewhere.
 */
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Services;
using Murder.Utilities;
using Road.Components;

namespace Road.StateMachines.Enemies;

public partial class KepoKepoStateMachine
{
    /// <summary>
    /// Runs after the player and lobs a projectile at them every couple of seconds; from now on
    /// hits lead to TakeDamage.
    /// </summary>
    private IEnumerator<Wait> Chase()
    {
        _startedChasing = true;
        EntityServices.PlaySpriteAnimation(Entity, "run");

        const float shootEvery = 2f;
        // The timer starts now, so the first shot comes two seconds into the chase, not at once.
        float lastShot = Game.Now;
        while (true)
        {
            // With no player the enemy stands still, but the timer keeps running, so a returning
            // player can be shot at on the first frame.
            if (World.TryGetUniqueEntityPlayer() is Entity player)
            {
                Vector2 myPosition = Entity.GetPosition().ToVector2();
                Vector2 playerPosition = player.GetPosition().ToVector2();
                Vector2 delta = playerPosition - myPosition;
                // Within one unit no impulse is set, so a zero vector is never normalized.
                if (delta.LengthSquared() > 1)
                {
                    Entity.SetAgentImpulse(Vector2.Normalize(delta));
                }

                // If the prefab does not resolve, lastShot stays old and the check simply repeats
                // every frame.
                if (Game.Now - lastShot >= shootEvery && _projectile.TryAsset is PrefabAsset prefab)
                {
                    lastShot = Game.Now;
                    Entity projectile = prefab.CreateAndFetch(World);
                    projectile.SetPosition(myPosition);
                    projectile.SetArchedProjectile(myPosition, playerPosition, 32, 1f);
                }
            }

            yield return Wait.NextFrame;
        }
    }
}
