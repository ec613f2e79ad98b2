/*
 * Drives a spider-like enemy through idle wandering, chasing, fleeing, merging and stunned states,
 * each a coroutine that hands control on with GoTo. Idle picks random nearby destinations and
 * polls for targets, and a found target starts Chase. Chase may first divert into merging with an
 * equal-sized, visible spider, which turns both into one bigger prefab. Reaching attack range ends
 * a chase in Flee, which backs off briefly before returning to Idle. Fatal damage splits the
 * spider into two smaller prefab copies, and a stun message interrupts any state. The _target
 * field carries the chosen entity id from one state to the next.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Messages;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder;
using Road.Services;
using Bang.Systems;
using Road.Components;
using Road.Messages;
using System.Numerics;
using Murder.Core.Geometry;
using Murder.Core.Dialogs;
using System.Collections.Immutable;
using Murder.Core.Ai;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Services;

namespace Road.StateMachines;
/// <summary>
/// Of these events, aggro, deaggro and merge are the ones this class sends as animation event
/// messages.
/// </summary>
[EventMessages("aggro", "deaggro", "merge", "stun", "recover")]
public class MonsterSpider : EnemyStateMachine
{
    /// <summary>
    /// Set true once Idle has run its start-up check, on both the broken path and the normal path.
    /// </summary>
    public bool _initialized = false;
    /// <summary>
    /// True only while in Idle; Chase and Stun clear it, while Flee and MergeWithFriend leave it as
    /// it was.
    /// </summary>
    public bool _isIdle = false;
    private const string MERGE_EVENT = "merge";

    [Serialize, ShowInEditor]
    private readonly AssetRef<PrefabAsset>? _smallerPrefab;

    [Serialize, ShowInEditor]
    private readonly AssetRef<PrefabAsset>? _biggerPrefab;

    /// <summary>
    /// Guards the aggro and deaggro events so each is sent once per chase; Idle resets it without
    /// sending deaggro.
    /// </summary>
    private bool _chasing;

    protected override bool PersistStateOnSave => false;

    [Serialize, ShowInEditor, GameAssetId<PrefabAsset>]
    private readonly Guid _debrisPrefab = Guid.Empty;

    [Serialize, ShowInEditor]
    private readonly float _attackRange = 8;

    public MonsterSpider()
    {
        State(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        _chasing = false;
        _isIdle = true;
        var faction = Entity.GetFaction().Faction;
        var origin = Entity.GetGlobalPosition();

        var spider = Entity.GetRobotSpider();
        // A broken spider checks once for a target; finding one clears the flag on a copied
        // component and skips the wander loop by fleeing at once.
        if (spider.Broken)
        {
            var target = SearchForTargetNearby(faction);
            if (target is int target_value)
            {
                _target = target_value;
                _initialized = true;
                Entity.SetRobotSpider(spider with { Broken = false});
                yield return GoTo(Flee);
            }
        }

        // Standard Robot Behaviors
        _initialized = true;

        while (true)
        {
            // Clearing the old destination keeps the spider standing still during the random
            // pause.
            Entity.RemoveMoveTo();

            yield return Wait.ForSeconds(Game.Random.NextFloat(.5f, 3.4f));
            {
                var target = SearchForTargetNearby(faction);

                if (target is int target_value)
                {
                    _target = target_value;
                    yield return GoTo(Chase);
                }
            }

            yield return Wait.NextFrame;

            // Walk to a random location
            Vector2 center = Calculator.RandomPointInCircleEdge();
            // Distances are taken from origin, the position where Idle began, so the wandering
            // stays centred there rather than drifting.
            var distance = Game.Random.NextFloat(20, 40);
            Vector2 point;
            // The ray ignores this spider; if it hits something, the destination is pulled back by
            // eight times the direction so the spider stops short of the obstacle.
            if (World.Raycast(origin, origin + center * distance, 17, new[] { Entity.EntityId }, out var hit))
            {
                point = hit.Point - center * 8;
            }
            else
            {
                point = origin + center * distance;
            }

            // Set intended location!
            Entity.SetMoveTo(point);

            yield return Wait.ForSeconds(Game.Random.NextFloat(.35f, 1));
            {
                var target = SearchForTargetNearby(faction);
                if (target is int target_value)
                {
                    _target = target_value;
                    yield return GoTo(Chase);
                }
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Chase()
    {
        Vector2 origin = Entity.GetGlobalPosition();
        var spider = Entity.GetRobotSpider();

        // Merging is considered only when a bigger prefab is set and this spider's own
        // CanMergeTime has already passed.
        if (_biggerPrefab.HasValue && spider.CanMergeTime < Game.Now)
        {
            // Find a nearby friend
            foreach (var entity in World.GetEntitiesWith(typeof(RobotSpiderComponent)))
            {
                if (entity.EntityId == Entity.EntityId)
                {
                    // don't merge with myself!
                    continue;
                }

                var otherRobot = entity.GetRobotSpider();
                // Only equal sizes merge; a friend whose CanMergeTime is positive and not yet
                // passed is skipped, so a zero value still allows it.
                if (otherRobot.Size != spider.Size || 
                    (otherRobot.CanMergeTime > 0 && otherRobot.CanMergeTime >= Game.Now))
                {
                    continue;
                }

                var friendPosition = entity.GetGlobalPosition();
                // A raycast hit means something lies between the two spiders, so that friend is
                // skipped.
                if (World.Raycast(origin, friendPosition, 17, new[] { Entity.EntityId }, out Murder.Services.PhysicsServices.RaycastHit hit))
                {
                    // Must be one where we can see it
                    continue;
                }

                // The first equal-sized, mergeable and unobstructed spider becomes the target.
                _target = entity.EntityId;
                yield return GoTo(MergeWithFriend);
            }
        }

        // Sends aggro and flashes the sprite for 0.1 seconds only when the spider was not already
        // chasing.
        if (!_chasing)
        {
            Entity.SendAnimationEventMessage("aggro");
            _chasing = true;

            Entity.SetFlashSprite(Game.Now + 0.1f);
        }

        // The "Damage" child is switched on for the chase; Flee and Stun switch it off again.
        var damage = Entity.TryFetchChild("Damage");
        damage?.Activate();

        _isIdle = false;

        var originPoint = Entity.GetGlobalPosition().ToPoint();
        // Other agents within 64 units are alerted about this target.
        AiServices.Alert(World, (Vector2)originPoint, 64, _target);

        float retargetTime = 0;
        
        // patience is the reset value, while maxPatience is the counter that actually runs down.
        int patience = 50;

        int maxPatience = patience;

        while (true)
        {
            yield return Wait.NextFrame;

            Point pos;

            var target = AiServices.GetValidTarget(World, _target);
            if (target is not null)
            {
                pos = target.GetGlobalPosition().ToPoint();
                originPoint = Entity.GetGlobalPosition().ToPoint();
                var distance = ((Vector2)originPoint - (Vector2)pos).LengthSquared();
                // Pathfinding is refreshed about every 0.1 seconds; between refreshes the timer
                // only drains by frame time.
                if (retargetTime <= 0)
                {
                    // A refresh costs one point only when the target is farther than half
                    // SightDistance and out of sight. With 50 points, the spider gives up after
                    // about 5 seconds of such refreshes, sends deaggro and goes back to Idle. A
                    // close or visible target restores the full count.
                    if (distance > Math.Pow(SightDistance * .5f, 2) && !PhysicsServices.HasLineOfSight(World, (Vector2)originPoint, (Vector2)pos))
                    {
                        if (--maxPatience <= 0)
                        {
                            if (_chasing)
                            {
                                Entity.SendAnimationEventMessage("deaggro");
                                _chasing = false;
                            }

                            Entity.RemovePathfind();
                            Entity.RemoveMoveTo();

                            yield return GoTo(Idle);
                        }
                    }
                    else
                    {
                        maxPatience = patience;
                    }

                    Entity.SetPathfind((Vector2)pos, PathfindAlgorithmKind.HAAstar);
                    retargetTime = 0.1f;
                }
                else
                {
                    retargetTime -= Game.DeltaTime;
                }

                // With the default range this fires when the target is within 8 units: wait 0.2 s,
                // stop moving, wait 0.5 s, then flee.
                if (distance < _attackRange * _attackRange)
                {
                    yield return Wait.ForSeconds(0.2f);

                    Entity.RemoveMoveTo();

                    yield return Wait.ForSeconds(0.5f);
                    yield return GoTo(Flee);
                }
                else if (distance > Math.Pow(SightDistance * 2f, 2))
                {
                    yield return GoTo(Idle);
                }
            }
            else
            {
                // When the target is no longer valid, the path is dropped and Idle resumes.
                Entity.RemovePathfind();
                yield return GoTo(Idle);
            }
        }
    }

    private IEnumerator<Wait> Flee()
    {
        var target = World.TryGetEntity(_target);
        // Flee lasts a random 0.4 to 1.2 seconds.
        var maxWait = Game.Now + Game.Random.NextFloat(.4f, 1.2f);
        var range = Game.Random.NextFloat(3, 4);

        Entity.TryFetchChild("Damage")?.Deactivate();
        while (Game.Now < maxWait)
        {
            // Without an active target, the spider just waits out the timer and leaves its impulse
            // unchanged.
            if (target is not null && target.IsActive)
            {
                var origin = Entity.GetGlobalPosition();
                var targetVector = target.GetGlobalPosition() - origin;
                // The spider is pushed straight away from the target while it is closer than
                // _attackRange times range, for example 8 × 3.5 = 28 units; beyond that the
                // impulse is zeroed.
                if (targetVector.Length() < _attackRange * range)
                {
                    Entity.SetAgentImpulse(-targetVector.Normalized());
                }
                else
                {
                    Entity.SetAgentImpulse(Vector2.Zero);
                }
            }

            yield return Wait.NextFrame;
        }

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> MergeWithFriend()
    {
        // If no bigger prefab can be loaded, the spider returns to Idle.
        var bigger = _biggerPrefab?.TryAsset;
        if (bigger is null)
        {
            yield return GoTo(Idle);
            yield break;
        }

        while (true)
        {
            var target = World.TryGetEntity(_target);
            if (target is null || !target.IsActive)
            {
                yield return GoTo(Idle);
                yield break;
            }

            var targetPosition = target.GetGlobalPosition();
            var origin = Entity.GetGlobalPosition();
            Entity.SetMoveTo(targetPosition);

            // Within 8 units, the bigger spider is created at the midpoint; positions (0,0) and
            // (6,0) give (3,0).
            if ((origin - targetPosition).Length() < 8)
            {
                var pos = Vector2.Lerp(origin, targetPosition, 0.5f);

                var newRobot = bigger.CreateAndFetch(World);
                newRobot.SetGlobalPosition(pos);

                // Both corpses use the debris prefab with SkipSendDieEvent set, so the merge
                // leaves debris.
                target.SetHasCorpse(target.GetHasCorpse() with { Corpse = _debrisPrefab, TransferVelocity = 1f, Flags = HasCorpseFlags.SkipSendDieEvent });
                Entity.SetHasCorpse(Entity.GetHasCorpse() with { Corpse = _debrisPrefab, TransferVelocity = 1f, Flags = HasCorpseFlags.SkipSendDieEvent });

                newRobot.SendAnimationEventMessage(MERGE_EVENT);
                // Both old spiders are destroyed after the merge event has been sent to the new
                // one.
                target.Destroy();
                Entity.Destroy();
            }

            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        switch (message)
        {
            case FatalDamageMessage:
                // Splits only if the smaller prefab loads. The two copies sit at offsets (8,8) and
                // (-8,-8), each keeping its prefab's size, with a time six seconds ahead and true.
                if (_smallerPrefab?.TryAsset is { } asset)
                {
                    var newRobot1 = asset.CreateAndFetch(World);
                    var newRobot2 = asset.CreateAndFetch(World);
                    var pos = Entity.GetGlobalPosition();
                    newRobot1.SetGlobalPosition(pos + new Vector2(8));
                    newRobot1.SetRobotSpider(new RobotSpiderComponent(newRobot1.GetRobotSpider().Size, Game.Now + 6, true));

                    newRobot2.SetGlobalPosition(pos + new Vector2(-8));
                    newRobot2.SetRobotSpider(new RobotSpiderComponent(newRobot2.GetRobotSpider().Size, Game.Now + 6, true));

                    Entity.Destroy();
                }
                break;
            case StunMessage:
                // A stun interrupts whichever state is running.
                Transition(Stun);
                break;
        }
    }

    private IEnumerator<Wait> Stun()
    {
        _isIdle = false;
        Entity.TryFetchChild("Damage")?.Deactivate();

        var target = AiServices.GetValidTarget(World, _target);
        // The knockback is 240 units straight away from the target, or zero when there is no valid
        // target.
        var knockback = target is not null ? -(target.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240 : Vector2.Zero;

        // Idle resumes only after the shared stun routine has finished.
        yield return Wait.ForRoutine(CombatServices.StunState(Entity, knockback));
        yield return GoTo(Idle);
    }
}
