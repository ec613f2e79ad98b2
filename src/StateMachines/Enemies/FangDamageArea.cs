/*
 * Spawns a timed trap that appears and waits up to Duration seconds for the player. If the player
 * enters first it attacks by activating its damage child; otherwise it plays a disappear
 * animation. Both paths destroy the entity.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities.Attributes;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines.Enemies
{
    public class FangDamageArea : StateMachine
    {
        public readonly float Duration = 7;
        public FangDamageArea()
        {
            State(WaitForPlayer);
        }

        private IEnumerator<Wait> WaitForPlayer()
        {
            Entity.PlaySpriteAnimation("appear");
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>();

            Entity.PlaySpriteAnimation("defend_s");
            float spawnTime = Game.Now;
            // Loops until the player is inside or Game.Now passes spawnTime plus Duration; the
            // check after the loop tells which case ended it.
            while (Game.Now <= Duration + spawnTime && !Entity.HasPlayerInside()) 
            {
                yield return Wait.NextFrame;
            }

            if (Game.Now > Duration + spawnTime)
            {
                Entity.PlaySpriteAnimation("disappear");
                yield return Wait.NextFrame;
                yield return Wait.ForMessage<AnimationCompleteMessage>();
                Entity.Destroy();
                yield break;
            }

            yield return GoTo(Attack);
        }
        private IEnumerator<Wait> Attack()
        {
            Entity.PlaySpriteAnimation("attack");

            yield return Wait.ForSeconds(0.5f);

            // The damage child is active only for the last half second before the entity is
            // destroyed; without it the attack deals nothing.
            var damage = Entity.TryFetchChild("damage");
            if (damage is not null)
            {
                damage.Activate();
            }

            yield return Wait.ForSeconds(0.5f);

            Entity.Destroy();
        }
    }
}
