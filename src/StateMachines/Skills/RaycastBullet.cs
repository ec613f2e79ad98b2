/*
 * Fires an instant hitscan shot from a skill entity. On start it begins the pocket cooldown,
 * scales the owner's velocity, and looks for a target, first inside an aim-assist cone and,
 * failing that, with a straight raycast along the facing direction. The chosen point is stored in
 * _hitLocation, which both the custom trail drawer and the delayed impact step read. After
 * TRAVEL_TIME ms the impact prefab is spawned there, and a cone target takes damage and stun
 * unless its frontal shield faces the shot. A cone hit also spawns a RicochetBullet, and the
 * entity removes itself 1.8 s after impact.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;
using Road.Components.Damage;
using Road.Core;
using Road.Core.Skills;
using Road.Messages;
using Road.Services;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;

namespace Road.StateMachines.Skills
{
    public class RaycastBullet : SkillStateMachine
    {
        /// <summary>
        /// Milliseconds between the shot being resolved and the impact prefab, damage and stun
        /// being applied.
        /// </summary>
        internal const int TRAVEL_TIME = 100;

        /// <summary>
        /// The owner's velocity is multiplied by this integer when the shot starts.
        /// </summary>
        [Serialize]
        private readonly int _applyFriction;

        /// <summary>
        /// Range for the raycast right in the middle
        /// </summary>
        [Serialize]
        [Tooltip("Range for the raycast right in the middle")]
        private readonly float _preciseRange = 128;

        /// <summary>
        /// Range for the aim assist, in degrees
        /// </summary>
        [Serialize]
        [Tooltip("Range for the aim assist, in degrees")]
        private readonly float _angleRange = 18;

        /// <summary>
        /// Looked up in Start; if no PrefabAsset exists for this id, the shot logs an error and
        /// stops before targeting.
        /// </summary>
        [GameAssetId(typeof(PrefabAsset))]
        [Serialize]
        private readonly Guid _createOnImpact = Guid.Empty;

        /// <summary>
        /// Game.Now at shot start; DrawTrail measures the trail animation from it.
        /// </summary>
        private float _startAnimation = 0;

        private HashSet<int> _ignoreEntitiesCache = new();
        /// <summary>
        /// Rebuilt on every read from the owner's current children plus the owner and this bullet,
        /// so the cached field is overwritten rather than reused. The owner id must resolve through
        /// World.GetEntity.
        /// </summary>
        private HashSet<int> IgnoreEntities
        {
            get
            {
                OwnerComponent owner = Entity.GetOwner();
                _ignoreEntitiesCache = World.GetEntity(owner.Owner).Children.Concat(new[] { owner.Owner, Entity.EntityId }).ToHashSet();
                return _ignoreEntitiesCache;
            }
        }

        /// <summary>
        /// Null until a cone target or a raycast hit is found; while null, DrawTrail draws a
        /// full-range tracer instead of a line to a hit.
        /// </summary>
        private Vector2? _hitLocation;

        public RaycastBullet()
        {
            State(Start);
        }

        private IEnumerator<Wait> Start()
        {
            StartCooldown();

            // The draw callback and start time are set before targeting, and _hitLocation is
            // filled before the first yield, so the first drawn frame already knows whether the
            // shot hit.
            Entity.SetCustomDraw(DrawTrail);
            _startAnimation = Game.Now;

            Vector2 position = Entity.GetGlobalPosition();
            FacingComponent facing = Entity.GetFacing();
            SkillComponent info = Entity.GetSkill();
            Entity? owner = World.GetEntity(Entity.GetOwner().Owner);
            if(owner.TryGetVelocity() is VelocityComponent velocity)
                owner.SetVelocity(velocity.Velocity * _applyFriction);

            // The cooldown has already started at this point, so a missing prefab still consumes
            // the shot.
            PrefabAsset? onImpactPrefab = Game.Data.TryGetAsset<PrefabAsset>(_createOnImpact);
            if (onImpactPrefab is null)
            {
                GameLogger.Error("Could not find prefab for RaycastBullet");
                yield break;
            }

            Vector2 pointInDirection = position + facing.Direction.ToVector() * _preciseRange;

            // The cone search takes priority. The straight raycast only runs when no cone target
            // was found and only moves the impact point; damage later reads just the cone result
            // held in hit.
            TryGetTargetInCone(position, facing, _angleRange, out Entity? entity, out PhysicsServices.RaycastHit hit);
            if (entity is not null)
            {
                SetHitLocation(hit, facing);

                // With one extra bounce, the spawned RicochetBullet receives 0 remaining bounces,
                // so it hits once and spawns nothing further.
                const int extraBounces = 1;
                if (extraBounces > 0)
                    CreateRicochetEntity(hit.Point, entity.EntityId, facing, info, onImpactPrefab, extraBounces);
            }
            else if (PhysicsServices.Raycast(World, position, pointInDirection, 1, IgnoreEntities, out PhysicsServices.RaycastHit groundHit))
            {
                SetHitLocation(groundHit, facing);
            }

            yield return Wait.ForMs(TRAVEL_TIME);

            if (_hitLocation.HasValue)
            {
                Entity vfx = onImpactPrefab.CreateAndFetch(World);
                vfx.SetGlobalPosition(_hitLocation.Value);
                vfx.SetFacing(facing);

                // Only a cone target can be damaged. The shield check runs again here, now against
                // the target's facing after the travel delay.
                if (hit.Entity is not null)
                {
                    if (!HasShield(hit.Entity, facing.Direction, out _, out _))
                    {
                        hit.Entity.SendDamageReceivedMessage(Entity.GetOwner().Owner, hit.Entity.EntityId, position, new Core.DamageInfo(info.GetInt(SkillInfoId.Damage)));
                        hit.Entity.SendStunMessage(0.25f, 0.1f, false);
                    }
                    else
                    {
                        hit.Entity.SendAnimationEventMessage("hit-shield");
                    }
                }
            }

            yield return Wait.ForMs(1800);
            Entity.Destroy();
        }

        /// <summary>
        /// Calculates the raycast in a cone.
        /// </summary>
        /// <param name="startPosition">the starting position of the raycast</param>
        /// <param name="facing">Facing object</param>
        /// <param name="angleSpread">Angle, in degrees</param>
        /// <param name="closest">Result entity</param>
        private void TryGetTargetInCone(
            Vector2 startPosition, 
            FacingComponent facing, 
            float angleSpread,
            out Entity? closest,
            out PhysicsServices.RaycastHit closestHit)
        {
            // Squared distances are compared, so the starting value float.MaxValue lets the first
            // valid target always win.
            closest = null;
            float closestLength = float.MaxValue;
            closestHit = default;
            foreach (Entity target in PhysicsServices.ConeCheck(World, startPosition,
                                                                                    _preciseRange + 32f,
                                                                                    facing.Direction.ToAngle(),
                                                                                    Math.Max(1, angleSpread) * ((float)Math.PI / 180f),
                                                                                    4))
            {
                // Assert target is not me or from my faction.
                if (IgnoreEntities.Contains(target.EntityId))
                    continue;

                // Only consider targets closer than the current one.
                var position = target.GetGlobalPosition();
                // Squared length avoids a square root and keeps the same order; a target at (3,4)
                // from the start scores 25.
                float currentDistance = (position - startPosition).LengthSquared();
                if (currentDistance >= closestLength)
                    continue;

                // Assert there is not obvious obstacles.
                if (PhysicsServices.Raycast(World, startPosition,
                                                        position,
                                                        5,
                                                        IgnoreEntities,
                                                        out PhysicsServices.RaycastHit raycastResult) &&
                                                        raycastResult.Entity?.EntityId != target.EntityId)
                {
                    // A blocking raycast that hit something other than this target rules it out;
                    // when the raycast hits nothing, the target stays eligible.
                    continue;
                }

                closest = target;
                closestLength = currentDistance;
                // Uses the exact ray contact point when the ray struck the target, otherwise the
                // target's position.
                closestHit = new PhysicsServices.RaycastHit(target, raycastResult.Entity?.EntityId == target.EntityId ? raycastResult.Point : position);
            }
        }

        private bool HasShield(
            Entity entity, 
            Direction attackDirection,
            [NotNullWhen(true)] out FrontalShieldComponent? shield,
            [NotNullWhen(true)] out Direction? targetDirection)
        {
            shield = null;
            targetDirection = null;
            // Shield and facing are read from the parent when there is one, so a hit on a child
            // part is judged by its root.
            var root = entity.TryFetchParent() ?? entity;
            if (root.TryGetFacing() is not FacingComponent facing)
                return false;

            if (root.TryGetFrontalShield() is not FrontalShieldComponent s)
                return false;

            shield = s;
            targetDirection = facing.Direction;
            // Shielded only when the root's inverted facing equals the attack direction; any other
            // facing, or a missing facing or shield, lets the hit through.
            return facing.Direction.Invert() == attackDirection;
        }

        private void SetHitLocation(PhysicsServices.RaycastHit hit, FacingComponent facing) 
        {
            if (hit.Entity is null) 
            {
                // Ground hits while facing any of the three upward directions are placed 6 units
                // lower in y than the ray contact.
                if (facing.Direction == Direction.Up || facing.Direction == Direction.UpLeft || facing.Direction == Direction.UpRight)
                    _hitLocation = hit.Point - new Vector2(0, 6);
                else
                    _hitLocation = hit.Point;
                return;
            }

            _hitLocation = hit.Point;

            if (HasShield(hit.Entity, facing.Direction, out var shield, out var targetDirection) )
            {
                // Moves the impact onto the shield by rotating the shield's offset to the target's
                // facing angle.
                _hitLocation += shield!.Value.Offset.Rotate(targetDirection!.Value.ToAngle());
            }
        }

        private void DrawTrail(RenderContext render)
        {
            const float animationTime = 0.1f;

            var position = Entity.GetPosition().ToVector2();
            FacingComponent facing = Entity.GetFacing();

            if (_hitLocation is not null)
            {
                // Runs from 0.5 to 1 over 0.1 s, retracting the line's start toward the hit. At
                // 0.05 s elapsed, QuadOut(0.5) = 0.75 gives 0.875, so only the last 12.5% of the
                // segment remains. At 1 nothing is drawn.
                float lerpOut = 0.5f + Ease.QuadOut(Calculator.Clamp01((Game.Now - _startAnimation) / animationTime)) * 0.5f;

                if (lerpOut < 1)
                {
                    RenderServices.DrawLine(
                        render.GameplayBatch,
                        Vector2.Lerp(position, _hitLocation.Value, lerpOut),
                        _hitLocation.Value,
                        Palette.Colors[(int)GamePalette.White], 2f, RenderServices.YSort(position.Y + 4));
                }
            }
            else
            {
                const float totalTime = 0.2f;
                // Runs from 0.23 to 1 over 0.2 s. The tail follows lerpOut squared and the head
                // follows lerpOut, so the tail lags and both meet at endPosition. At the start,
                // with range 128, the line spans about 6.8 to 29.4 units from the origin.
                float lerpOut = 0.23f + Ease.QuadOut(Calculator.Clamp01((Game.Now - _startAnimation) / totalTime)) * 0.77f;
                Vector2 endPosition = position + facing.Direction.ToVector() * _preciseRange;
                RenderServices.DrawLine(
                    render.GameplayBatch,
                    Vector2.Lerp(position, endPosition, lerpOut * lerpOut),
                    Vector2.Lerp(endPosition, position, 1 - lerpOut),
                    Palette.Colors[(int)GamePalette.White], 2f, RenderServices.YSort(position.Y - 2));
            }
        }

        /// <summary>
        /// Each call advances the shared pocket combo. With Count 3 inside the window, successive
        /// shots return CooldownFast, CooldownFast and then Cooldown as the index goes 0→1→2→0.
        /// </summary>
        public override float GetCurrentCooldown(SkillComponent info)
        {
            var tracker = SaveServices.GetOrCreateSave().PocketCooldown;
            float cooldownAmount = info.GetFloat(SkillInfoId.Cooldown);
            float bulletCount = info.GetFloat(SkillInfoId.Count);

            // Once a full Cooldown has passed beyond AvailableAt, the combo restarts at index 0.
            if (tracker.AvailableAt + cooldownAmount - Game.Now <= 0)
                tracker.ComboIndex = 0;

            float comboIndex = tracker.ComboIndex;
            if (comboIndex < bulletCount - 1)
            {
                tracker.ComboIndex = comboIndex + 1;
                return info.GetFloat(SkillInfoId.CooldownFast);
            }
            else
            {
                tracker.ComboIndex = 0;
                return info.GetFloat(SkillInfoId.Cooldown);
            }
        }

        private void CreateRicochetEntity(Vector2 fromPosition, int entityHit, FacingComponent facing, SkillComponent info, PrefabAsset onHitPrefab, int ricochets)
        {
            // A new set is built, so the ignore list and the hit entity are excluded for the next
            // hop without changing any existing set.
            HashSet<int> excludedBecauseWerentHit = new(IgnoreEntities) { entityHit };

            RicochetBullet ricochetStateMachine = new RicochetBullet(ricochets - 1, excludedBecauseWerentHit, onHitPrefab);

            World.AddEntity(new IComponent[]
            {
                new PositionComponent(fromPosition),
                facing,
                info,
                Entity.GetOwner(),
                new StateMachineComponent<RicochetBullet>(ricochetStateMachine)
            });
        }
    }
}
