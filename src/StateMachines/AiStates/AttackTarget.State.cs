using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using System.Numerics;
using Murder.Helpers;
using Road.Services;

namespace Road.StateMachines.AiStates
{
    public readonly partial struct AttackTarget
    {
        /// <summary>
        /// Swings at the target, drops the damage area in front of the attacker, then recovers.
        /// </summary>
        public IEnumerator<Wait> State(World world, Entity entity, int targetId)
        {
            yield return Wait.ForRoutine(Attack(world, entity, targetId, _damageArea, _offset, _useFacing, onDamage: null));

            if (_destroySelfAfterAttacking)
            {
                entity.Destroy();
            }
        }

        /// <summary>
        /// The attack shared by the attack states: faces the target, plays the swing, creates
        /// <paramref name="damageArea"/> at <paramref name="offset"/> (mirrored when facing left and
        /// <paramref name="useFacing"/> is set), and plays the backswing. The swing and backswing
        /// last as the attack speed of the attacker says; <paramref name="onDamage"/> then gets
        /// each entity the damage area hit.
        /// </summary>
        internal static IEnumerator<Wait> Attack(World world, Entity entity, int targetId, Guid damageArea, Point offset, bool useFacing, Action<Entity>? onDamage)
        {
            entity.RemoveMoveTo();
            entity.RemovePathfind();

            if (world.TryGetEntity(targetId) is Entity target)
            {
                AgentServices.Face(entity, target);
            }

            AttackSpeedComponent speed = entity.TryGetAttackSpeed() ?? new AttackSpeedComponent();
            float scale = 100 / Math.Max(1, speed.AttackSpeed);
            float swing = speed.BaseSwingTime * scale;
            float backswing = speed.BaseAttackTime * scale - swing;

            entity.SetAnimationOverload(new AnimationOverloadComponent("attack_swing", swing));
            yield return Wait.ForSeconds(swing);

            entity.SetAnimationOverload(new AnimationOverloadComponent("attack_back", backswing));

            Vector2 position = new(offset.X, offset.Y);
            if (useFacing && entity.TryGetFacing() is FacingComponent facing && facing.Direction.ToVector().X < 0)
            {
                position.X = -position.X;
            }

            Entity? damage = AssetServices.TryCreate(world, damageArea);
            if (damage is not null)
            {
                damage.SetGlobalPosition(entity.GetGlobalPosition() + position);
                damage.SetOwner(entity.EntityId);
                if (entity.TryGetFaction() is FactionComponent faction)
                {
                    damage.SetFaction(faction);
                }
            }

            yield return Wait.ForSeconds(backswing);

            // Whoever the damage area hit (through a child, such as "Health", or directly).
            if (onDamage is not null && damage is not null && !damage.IsDestroyed && damage.TryGetDamageHit() is DamageHitComponent hits)
            {
                foreach (int id in hits.TargetHit)
                {
                    if (world.TryGetEntity(id) is Entity hit)
                    {
                        onDamage(hit.TryFetchParent() ?? hit);
                    }
                }
            }
        }
    }

    public readonly partial struct AttackTargetAndReveal
    {
        /// <summary>
        /// Shows an attacker that was hidden (alpha 0) and lets it be hurt, then attacks like
        /// <see cref="AttackTarget"/>, pushing whatever it hit away by the knockback.
        /// </summary>
        public IEnumerator<Wait> State(World world, Entity entity, int targetId)
        {
            if (entity.TryGetAlpha() is { } alpha && alpha.Alpha == 0)
            {
                entity.RemoveAlpha();
                entity.TryFetchChild("Health")?.Activate();
            }

            float knockback = _knockback;
            Vector2 from = entity.GetGlobalPosition();
            yield return Wait.ForRoutine(AttackTarget.Attack(world, entity, targetId, _damageArea, _offset, _useFacing,
                onDamage: knockback <= 0 ? null : (Entity hit) => { hit.SetVelocity((hit.GetGlobalPosition() - from).NormalizedWithSanity() * knockback); }));
        }
    }
}
