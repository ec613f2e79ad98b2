/*
 * Runs an enemy that idles until a hostile entity is in sight and in range. It then chases toward
 * a spot offset from the target along the dominant axis and swings. Idle, Chase and Attack share
 * the target's id through _target. Attack plays the animation, and the animation's "swing" event
 * arrives in OnMessage, which places the damage area in front and launches BlastTrail on the
 * Damage child. BlastTrail is a projectile that leaves effects until it meets a flagged tile,
 * loses its collider or one second passes. Accepted stuns and fatal damage interrupt any state.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Core;
using Murder.Components;
using Bang;
using Bang.Components;
using Bang.Entities;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

[EventMessages(["stun"])]
public class Smasher : StateMachine
{
    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Entity id of the current target. Idle sets it, Chase and Attack read it, and it is -1 until
    /// a target is found.
    /// </summary>
    private int _target = -1;

    /// <summary>
    /// Sight range. The comparison is squared, so targets farther than 160 (160² = 25600) leave
    /// Idle waiting.
    /// </summary>
    private readonly float _minDistance = 160;
    /// <summary>
    /// Distance kept from the target along the approach axis. It is also the radius within which
    /// Chase switches to Attack.
    /// </summary>
    private readonly float _attackRange = 48;
    public float StunResistance = 1;
    [Serialize] private readonly ImmutableArray<Portrait> _blastAnimations = [];

    public Smasher()
    {
        State(Idle);
    }

    protected override void OnMessage(IMessage message)
    {
        // Only a stun that TryToStun accepts, using the message's chance and duration, interrupts
        // the current state.
        if (message is StunMessage stunMessage && Services.AiServices.TryToStun(Entity, stunMessage, stunMessage.Chance, stunMessage.Duration))
        {
            Transition(Stun);
        }
        else if (message is AnimationEventMessage { Event: "swing" } anim)
        {
            {
                // Places the damage area 16 units toward the facing direction, for example (16, 0)
                // when facing right.
                Entity? area = Entity.TryFetchChild("DamageArea");
                if (area is not null)
                {
                    FacingComponent facing = Entity.GetFacing();
                    Vector2 delta = DirectionHelper.ToVector(facing.Direction);

                    area.Activate();
                    area.SetPosition(delta * 16f);
                }
            }

            Entity? entity = Entity.TryFetchChild("Damage");
            if (entity is null)
            {
                return;
            }

            {
                FacingComponent facing = Entity.GetFacing();
                Vector2 delta = DirectionHelper.ToVector(facing.Direction);

                entity.Activate();
                // The blast launches only when the Smasher's global position is valid, and it
                // starts from that position.
                if (Entity.GetGlobalPositionIfValid() is Vector2 handPosition)
                {
                    CameraServices.ShakeCamera(World, 0.15f, 0.3f);
                    CoroutineServices.RunCoroutine(entity, BlastTrail(World, entity, handPosition, delta, Factions.Enemies, _blastAnimations));
                }
            }
        }
        else if (message is FatalDamageMessage)
        {
            Transition(Death);
        }
    }

    /// <summary>
    /// Sends dmg from 32 units ahead of start at 96 units per second for at most one second. It
    /// plays a random blast animation every 0.22 seconds, so about five ticks happen (0, 0.22,
    /// 0.44, 0.66, 0.88), and it deactivates dmg at the end.
    /// </summary>
    public static IEnumerator<Wait> BlastTrail(World world, Entity dmg, Vector2 start, Vector2 targetDelta, Factions faction, ImmutableArray<Portrait> blastAnimations)
    {
        dmg.SetFaction(faction);
        dmg.SetGlobalPosition(start + (targetDelta) * 32);

        float speed = 96;
        dmg.SetVelocity(targetDelta.X * speed, targetDelta.Y * speed);
        float stopAt = Game.Now + 1;

        MapComponent map = world.GetUniqueMap();
        while (Game.Now < stopAt)
        {
            if (dmg.TryGetCollider() is not null)
            {
                Vector2 position = dmg.GetGlobalPosition();
                // Samples the tile 4 units above the projectile. A tile whose collision type has
                // flag 16 ends the trail early.
                Point tile = (position - new Vector2(0f, 4f)).ToGrid();

                if (map.Map.GetGridMap(tile.X, tile.Y).CollisionType.HasFlag(16))
                {
                    break;
                }

                dmg.SendMessage(new AnimationEventMessage("attack-tile"));
                var portrait = blastAnimations.GetRandom(Game.Random);

                EffectsServices.PlayAnimationAt(world, portrait, position + new Vector2(0, -24));

                yield return Wait.ForSeconds(0.22f);
            }
            else
            {
                break;
            }
        }

        dmg.Deactivate();
    }

    IEnumerator<Wait> Stun()
    {
        // Resets the vertical position and clears movement and animation overrides, then returns
        // to Idle after a very short wait.
        this.Entity.SetVerticalPosition(2, -70, true);
        this.Entity.RemoveVelocity();
        this.Entity.RemoveMoveTo();
        this.Entity.RemoveAnimationOverload();

        yield return Wait.ForSeconds(0.01f);

        yield return GoTo(Idle);
    }

    IEnumerator<Wait> Death()
    {
        Entity.Destroy();
        yield return Wait.Stop;
    }

    IEnumerator<Wait> Spawn()
    {
        Entity.SetAnimationOverload("spawn", false, true);
        yield return Wait.ForMessage<AnimationCompleteMessage>();

        yield return GoTo(Idle);
    }

    IEnumerator<Wait> Idle()
    {
        Factions faction = Entity.GetFaction().Faction;

        while (true)
        {
            if (AiServices.TryFindNearest(Entity.GetGlobalPosition(), AiServices.FilterEnemies(World, faction)) is Entity target)
            {
                _target = target.EntityId;

                if (World.GetEntity(_target).TryGetPosition() is PositionComponent pos)
                {
                    Vector2 targetPosition = pos.GetGlobal();
                    Vector2 globalPos = Entity.GetGlobalPosition();

                    // Chase starts only when no tile blocks the line of sight and the target is
                    // within _minDistance. Otherwise Idle tries again on the next frame.
                    if (!PhysicsServices.RaycastTiles(World, globalPos, targetPosition,
                        64, out var _)
                        && (targetPosition - globalPos).LengthSquared() < MathF.Pow(_minDistance, 2))
                    {
                        Entity.SendMessage(new AnimationEventMessage("aggro"));
                        yield return GoTo(Chase);
                    }
                }
            }

            yield return Wait.NextFrame;
        }
    }

    IEnumerator<Wait> Chase()
    {
        Entity? target = World.TryGetEntity(_target);
        while (true)
        {
            if (target is not null && target.IsActive)
            {
                Point uPosition = Entity.GetGlobalPosition().ToPoint();
                Point tPosition = target.GetGlobalPosition().ToPoint();

                Vector2 delta = (tPosition - uPosition).ToVector2();

                // Picks the approach spot on the dominant axis. For example, a target 100 to the
                // right and 10 below gives a spot 48 short of it horizontally and 8 beyond it
                // vertically.
                if (float.Abs(delta.X) > float.Abs(delta.Y))
                {
                    tPosition = new Point(
                        tPosition.X - float.Sign(delta.X) * _attackRange,
                        tPosition.Y + float.Sign(delta.Y) * 8);
                }
                else
                {
                    tPosition = new Point(
                        tPosition.X + float.Sign(delta.X) * 8,
                        tPosition.Y - float.Sign(delta.Y) * _attackRange);
                }

                Entity.SetPathfind(tPosition.ToVector2(), PathfindAlgorithmKind.HAAstar);

                // Attacks when nearly aligned with the target on either axis (within 4 units) and
                // within attack range of the approach spot.
                if ((float.Abs(delta.X) < 4 || float.Abs(delta.Y) < 4) &&
                    (uPosition - tPosition).LengthSquared() < (_attackRange) * (_attackRange))
                {
                    yield return GoTo(Attack);
                }

                yield return Wait.NextFrame;
            }
            else
            {
                // A missing or inactive target sends Chase back to Idle to search again.
                yield return GoTo(Idle);
            }

            yield return Wait.NextFrame;
        }
    }

    IEnumerator<Wait> Attack()
    {
        Entity.RemoveMoveTo();
        Entity.RemovePathfind();
        Entity.RemoveAgentImpulse();

        Entity.SendMessage(new AnimationEventMessage("pre-swing"));

        Entity? target = World.TryGetEntity(_target);
        if (target is not null && target.IsActive)
        {
            Vector2 pos = Entity.GetGlobalPosition();
            // Faces the target, rounded to four directions, so the damage area and blast placed
            // from the facing in OnMessage point at it.
            Vector2 normalized = (target.GetGlobalPosition() - pos).Normalized();

            Entity.SetFacing(DirectionHelper.RoundTo4Directions(DirectionHelper.FromVector(normalized)));
            Entity.SetAnimationOverload("attack");

            yield return Wait.ForMessage<AnimationCompleteMessage>();
        }

        // Returns to Idle in every case. A missing or inactive target skips the swing animation.
        yield return GoTo(Idle);
    }
}
