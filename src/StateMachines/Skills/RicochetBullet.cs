/*
 * Handles one hop of a chained shot that jumps to the nearest unexcluded entity. After a 100 ms
 * delay it searches within MAX_RICOCHET of its position. On a find, it spawns the next hop while
 * bounces remain, records the hit point for its trail, calls CreateHit and sends a
 * DamageReceivedMessage. Each hop passes a copy of its exclusion set that includes the entity just
 * hit, so a chain never strikes the same entity twice. The entity is destroyed 1.8 s later whether
 * or not it hit.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;
using Road.Core;
using Road.Core.Skills;
using Road.Messages;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using Murder.Serialization;
using Murder.StateMachines;
using Murder.Diagnostics;
using Murder.Services;
using System.Diagnostics.CodeAnalysis;
using Road.StateMachines.Skills;

namespace Road.StateMachines.Skills
{
    /// <summary>
    /// This is an one way bullet, it will not do further damage once it hits the enemy.
    /// It will draw a line for a small amount of time but show the bullet right away.
    /// </summary>
    [RuntimeOnly]
    public partial class RicochetBullet : SkillStateMachine
    {
        /// <summary>
        /// Passed as the range argument to PhysicsServices.FindClosestEntityOnRange.
        /// </summary>
        internal const int MAX_RICOCHET = 64;
        private readonly int _extraBounces;
        private readonly HashSet<int> _excludeEntities;
        private readonly PrefabAsset? _onHitPrefab;

        private float _startAnimation = 0;
        private Vector2? _hitLocation;

        /// <summary>
        /// Defaults to one extra bounce, an empty exclusion set and no prefab.
        /// </summary>
        public RicochetBullet() : this(1, new HashSet<int>(), null)
        {
        }

        public RicochetBullet(int extraBounces, HashSet<int> excludeEntities, PrefabAsset? onHitPrefab)
        {
            State(Start);
            _extraBounces = extraBounces;
            _excludeEntities = excludeEntities;
            _onHitPrefab = onHitPrefab;
        }

        private IEnumerator<Wait> Start()
        {
            // The timer starts before the 100 ms wait, so part of the trail easing has already
            // elapsed when _hitLocation is first set.
            _startAnimation = Game.Now;
            Entity.SetCustomDraw(DrawTrail);
            yield return Wait.ForMs(100);

            Vector2 position = Entity.GetPosition().ToVector2();

            if (TryFindClosestTarget(position, _excludeEntities, out Entity? entity, out Vector2? location))
            {
                SkillComponent info = Entity.GetSkill();
                FacingComponent facing = Entity.GetFacing();

                // At 0 remaining bounces the chain ends at this hop.
                if (_extraBounces > 0)
                    CreateRicochetEntity(location.Value, entity.EntityId, facing, info);

                _hitLocation = location;

                CreateHit(facing);

                // The damage origin is where this hop started, not the entity it hit.
                entity.SendMessage(new DamageReceivedMessage(Entity.GetOwner().Owner, entity.EntityId, position, new Core.DamageInfo(info.GetInt(SkillInfoId.Damage))));
            }

            yield return Wait.ForMs(1800);
            Entity.Destroy();
        }

        private bool TryFindClosestTarget(Vector2 fromPosition, HashSet<int> excludeEntityId, [NotNullWhen(true)] out Entity? entity, [NotNullWhen(true)] out Vector2? location)
        {
            return PhysicsServices.FindClosestEntityOnRange(World, fromPosition, MAX_RICOCHET, 4, excludeEntityId, out entity, out location);
        }

        private void CreateRicochetEntity(Vector2 fromPosition, int entityHit, FacingComponent facing, SkillComponent info)
        {
            // A copy is made so that earlier hops' exclusion sets stay unchanged.
            HashSet<int> excludedBecauseWerentHit = new HashSet<int>(_excludeEntities) { entityHit };

            var ricochetStateMachine = new RicochetBullet(_extraBounces - 1, excludedBecauseWerentHit, _onHitPrefab);

            World.AddEntity(new IComponent[]
            {
                new PositionComponent(fromPosition),
                facing,
                info,
                Entity.GetOwner(),
                new StateMachineComponent<RicochetBullet>(ricochetStateMachine)
            });
        }

        /// <summary>
        /// Returns no cooldown; Start in this class never calls StartCooldown.
        /// </summary>
        public override float GetCurrentCooldown(SkillComponent info)
        {
            return 0;
        }

        private void DrawTrail(RenderContext render)
        {
            var position = Entity.GetPosition().ToVector2();
            FacingComponent facing = Entity.GetFacing();

            if (_hitLocation is not null)
            {
                // Eases over 0.4 s (2.5 per second). Because _hitLocation only exists after 0.1 s,
                // the first visible value is CubeInOut(0.25) = 0.0625, and the line shrinks toward
                // the hit until it vanishes at 1.
                float lerpOut = Ease.CubeInOut(Calculator.Clamp01((Game.Now - _startAnimation) * 2.5f));

                if (lerpOut < 1)
                {
                    RenderServices.DrawLine(
                        render.GameplayBatch,
                        _hitLocation.Value,
                        Vector2.Lerp(position, _hitLocation.Value, lerpOut),
                        Palette.Colors[(int)GamePalette.White], 1f, RenderServices.YSort(position.Y + 4));
                }
            }
        }
    }
}
