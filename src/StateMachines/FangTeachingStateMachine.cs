/*
 * Runs a scripted melee-and-boomerang fight for the parent entity of this state machine's entity.
 * Coroutine states chain through GoTo: Start leads into a loop of Boomerang, Dashes, Blink, Chase,
 * Attack, RangedAttack, Idle, GetDistance and Defend. Defend can lead to Colapse, and a fatal hit
 * switches to Death from any state. OnMessage turns animation events into side effects and sets
 * flags that the running coroutine reads, so the routines and the message handler share state only
 * through the private fields. Vulnerability is toggled on the "BlockAttacks" and "Health"
 * children, and Health is opened only while a throw is in progress or during a collapse. The
 * anchor arrays must be filled by InitializeAnchorPoints before any state indexes them.
 */
namespace Road.StateMachines;

using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using Bang.Components;
using static Bang.StateMachines.Wait;
using static Bang.NeverwayWorldExtensions;
using static Services.RoadEntityServices;
using Vector2 = System.Numerics.Vector2;
using static Road.Services.RoadEffectServices;
using Random = Murder.Utilities.RandomExtensions;

/// <summary>
/// Fight controller that sends the "parry" animation event each time a "defend" event is blocked.
/// </summary>
[EventMessages(EventMessageAttributeFlags.ApplyEvents, "parry")]
public class FangTeachingStateMachine : CutsceneStateMachine
{
    protected override bool PersistStateOnSave => false;
    
    /// <summary>
    /// Set by FatalDamageMessage, and ShootPojectile checks it after each wait so nothing runs
    /// after death.
    /// </summary>
    private bool _dead = false;

    /// <summary>
    /// Set by every AnimationCompleteMessage, whatever animation ended. Attack clears it just
    /// before playing "attack" and polls it to learn when that animation finishes.
    /// </summary>
    private bool _attackComplete = false;

    /// <summary>
    /// While true, a "swing" or "throw" event also spawns the _projectile prefab. ShootPojectile
    /// sets it, and BecomeInvulnerable and RangedAttack clear it.
    /// </summary>
    private bool _attackProjectile = false;

    /// <summary>
    /// One-shot flag: the first projectile spawned while it is set has its id stored in
    /// _boomerangEntity, then the flag is cleared so later projectiles do not replace that id.
    /// </summary>
    private bool _boomerang = false;

    /// <summary>
    /// Counts "defend" events during a guard. Defend swaps to "defend_2" at 2 and collapses at 3,
    /// and Defend's exit and Colapse reset it to 0.
    /// </summary>
    private int _blockedAttacks = 0;

    /// <summary>
    /// Keeps repeated "defend" events from transitioning into Defend again while the guard is
    /// already running.
    /// </summary>
    private bool _isDefending = false;

    /// <summary>
    /// 64 units, used in multiples: Chase attacks under 1x (64), Defend and Attack use 1.2x (76.8),
    /// and Idle and Chase use 3x (192).
    /// </summary>
    private readonly float _attackRange = 8 * 8;

    private Vector2 _centerPoint = Vector2.Zero;

    /// <summary>
    /// Entity id of the returned-to-sender projectile, or -1 before any throw. It is looked up with
    /// World.TryGetEntity each time because the projectile can be gone.
    /// </summary>
    private int _boomerangEntity = -1;

    /// <summary>
    /// Prefab created on a swing/throw event while _attackProjectile is set.
    /// </summary>
    [GameAssetId(typeof(PrefabAsset))]
    [Serialize]
    private readonly Guid _projectile = Guid.Empty;
    
    /// <summary>
    /// Prefab left at the old position before each blink and each dash hop.
    /// </summary>
    [GameAssetId(typeof(PrefabAsset))]
    [Serialize]
    private readonly Guid _afterImage = Guid.Empty;
    
    /// <summary>
    /// Makes Idle send the "spawn" animation event only the first time it sees the player.
    /// </summary>
    private bool _seenPlayer = false;

    /// <summary>
    /// Six blink destinations, and Blink uses the one closest to the player.
    /// </summary>
    private ImmutableArray<Vector2> _blinkPoints = ImmutableArray<Vector2>.Empty;

    /// <summary>
    /// Throwing spots, and Boomerang walks to the one closest to the player.
    /// </summary>
    private ImmutableArray<Vector2> _boomerangPoints = ImmutableArray<Vector2>.Empty;

    /// <summary>
    /// One of two four-point dash routes, and Dashes picks between this and _dashPointsAlt by coin
    /// flip.
    /// </summary>
    private ImmutableArray<Vector2> _dashPoints = ImmutableArray<Vector2>.Empty;
    
    private ImmutableArray<Vector2> _dashPointsAlt = ImmutableArray<Vector2>.Empty;

    /// <summary>
    /// If the player stands within 48 units of any of these, IsPlayerChickeningOut returns true and
    /// the fight switches to Chase.
    /// </summary>
    private ImmutableArray<Vector2> _chickenPoints = ImmutableArray<Vector2>.Empty;

    public FangTeachingStateMachine()
    {
        // Start is the first state to run.
        State(Start);
    }

    private IEnumerator<Wait> Start()
    {
        // The controlled actor is the parent entity. Without one, Start ends and no later state is
        // entered.
        var actor = Entity.TryFetchParent();
        if (actor is null)
        {
            yield break;
        }
        
        // Deactivate health items.
        actor.TryFetchChild("ReactOnHit")?.Deactivate();
        
        // The fight opens shielded: BlockAttacks on, Health off.
        BecomeInvulnerable(actor);

        // Must run before Boomerang, which indexes _boomerangPoints immediately.
        InitializeAnchorPoints();

        yield return GoTo(Boomerang);
    }

    private void InitializeAnchorPoints()
    {
        // Each anchor is a position read by name from under the "battle-points" target. The
        // four-point arrays map one-to-one to suffixes 1 to 4, and the blink array to 1 to 6.
        Entity root = this.FetchRequiredTarget("battle-points", nameof(InitializeAnchorPoints));

        _boomerangPoints = ImmutableArray.Create(
            FetchRequiredAnchor(root, "Boomerang_1", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Boomerang_2", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Boomerang_3", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Boomerang_4", nameof(InitializeAnchorPoints)));
        
        _dashPoints = ImmutableArray.Create(
            FetchRequiredAnchor(root, "Dash_1a", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Dash_2a", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Dash_3a", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Dash_4a", nameof(InitializeAnchorPoints)));
                
        _dashPointsAlt = ImmutableArray.Create(
            FetchRequiredAnchor(root, "Dash_1b", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Dash_2b", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Dash_3b", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Dash_4b", nameof(InitializeAnchorPoints)));

        _chickenPoints = ImmutableArray.Create(
            FetchRequiredAnchor(root, "Chicken_1", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Chicken_2", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Chicken_3", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Chicken_4", nameof(InitializeAnchorPoints)));        
        
        _blinkPoints = ImmutableArray.Create(
            FetchRequiredAnchor(root, "Blink_1", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Blink_2", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Blink_3", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Blink_4", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Blink_5", nameof(InitializeAnchorPoints)),
            FetchRequiredAnchor(root, "Blink_6", nameof(InitializeAnchorPoints))
            );
    }

    protected override void OnMessage(IMessage message)
    {
        // Falls back to this entity when there is no parent, the same pattern every state uses.
        Entity actor = Entity.TryFetchParent() ?? Entity;

        switch (message)
        {
            case AnimationCompleteMessage:
                // Not filtered by animation name, so any completed animation sets the flag.
                _attackComplete = true;
                break;
            case AnimationEventMessage animationEvent:
                switch (animationEvent.Event)
                {
                    // Every defend event counts a block, plays a squish and sends "parry". Only
                    // the first one enters Defend, and later ones just raise the count that Defend
                    // reads each frame.
                    case "defend":
                        _blockedAttacks += 1;
                        actor.SetSquish(EaseKind.ElasticInOut, Game.Now, 0.75f, 0.2f);
                        actor.SendAnimationEventMessage("parry");
                        
                        if (!_isDefending)
                        {
                            _isDefending = true;
                            Transition(Defend);
                        }

                        break;
                    
                    // Places the damage children along the unit direction to the player: Damage1
                    // 16 units out, Damage2 32 units out. Example: with the player directly to the
                    // right, offset is (1,0), Damage1 lands at actor+(16,0) and Damage2 at
                    // actor+(32,0). Both take the actor's faction.
                    case "swing" or "throw":
                        Entity? cutScene = actor.TryFetchChild("Damage1");
                        if (cutScene is null)
                        {
                            GameLogger.Error("Couldn't find Damage child for Fang"); 
                            break;
                        }
                        
                        Entity? primaryHit = actor.TryFetchChild("Damage2");
                        if (primaryHit is null)
                        {
                            GameLogger.Error("Couldn't find Damage child for Fang"); 
                            break;
                        }

                        Entity? player = World.TryGetUniqueEntityPlayer();
                        if (player is null)
                        {
                            GameLogger.Error("Couldn't find Damage child for Fang"); 
                            break;
                        }

                        Vector2 offset = player.GetPosition().ToVector2()- actor.GetPosition().ToVector2();
                        
                        offset = offset.Normalized();
                        LookAtPlayer(actor);

                        Vector2 spawnPosition = actor.GetGlobalPosition() + (offset * 16);
                        
                        cutScene.Activate();
                        cutScene.SetGlobalPosition(spawnPosition);
                        cutScene.SetFaction(actor.GetFaction());
                            
                        primaryHit.Activate();
                        primaryHit.SetGlobalPosition(spawnPosition + (offset * 16));
                        primaryHit.SetFaction(actor.GetFaction());

                        // The projectile starts at Damage1's position and flies at 300 units
                        // toward the player. It is only created while a ShootPojectile sequence
                        // has armed _attackProjectile.
                        if (_attackProjectile && Game.Data.TryGetAsset<PrefabAsset>(_projectile) is PrefabAsset projectileAsset)
                        {
                            Entity projectileEntity = projectileAsset.CreateAndFetch(World);
                            projectileEntity.SetGlobalPosition(spawnPosition);
                            projectileEntity.SetVelocity(offset.NormalizedWithSanity() * 300);
                            
                            if (_boomerang)
                            {
                                _boomerangEntity = projectileEntity.EntityId;
                                _boomerang = false;
                            }
                        }

                        break;
                }
                break;
            // Death replaces whatever state is running.
            case FatalDamageMessage:
                _dead = true;
                SwitchState(Death);
                break; 
        }
    }

    /// <summary>
    /// Walks to the throw spot nearest the player, throws and catches the boomerang, then goes to
    /// Chase if the player is at a chicken point, otherwise to Dashes.
    /// </summary>
    private IEnumerator<Wait> Boomerang()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            yield break;
        }
        
        Vector2 playerPosition = player.GetGlobalPosition();
        Vector2 actorPosition = actor.GetGlobalPosition();
        
        // A gap over 250 units sends the fight to Blink first.
        if (TooFarFromPlayer(actorPosition, playerPosition))
        {
            yield return GoTo(Blink);
        }
        
        int closestPoint = GetClosestToPlayerOrMe(actor, player, _boomerangPoints);
        Vector2 target = _boomerangPoints[closestPoint];
        actor.SetPathfind(target);

        while (true)
        {
            actorPosition = actor.GetGlobalPosition();
            // Arrival means within 10 units. The loop has no time limit and ends only on arrival.
            if ((target - actorPosition).Length() < 10)
            {
                break;
            }

            yield return NextFrame;
        }
        
        // Faces the player before and after the 0.25 s pause so the throw uses where the player
        // moved to.
        LookAtPlayer(actor);
        yield return ForSeconds(0.25f);
        LookAtPlayer(actor);
        
        // ForRoutine runs the whole throw-and-catch sequence before the 0.2 s pause.
        yield return ForRoutine(ShootPojectile(actor));
        yield return ForSeconds(0.2f);
        
        if (IsPlayerChickeningOut())
        {
            yield return GoTo(Chase);
        }
        
        yield return GoTo(Dashes);
    }

    /// <summary>
    /// Teleports to the blink point nearest the player with a dash-out and dash-in animation, then
    /// always goes to Chase.
    /// </summary>
    private IEnumerator<Wait> Blink()
    {
        var actor = Entity.TryFetchParent() ?? Entity;
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            yield break;
        }
        
        int closestBlink = GetClosestToPlayerOrMe(actor, player, _blinkPoints);
        Vector2 blinkPoint = _blinkPoints[closestBlink];

        // A smaller Y counts as up here and selects the "_up" animation variants.
        bool goingUp = blinkPoint.Y < actor.GetGlobalPosition().Y;
        
        LookAtPlayer(actor);
        // Facing is decided once, after turning to the player, and reused for both animations.
        bool flip = actor.GetFacing().Direction.GetFlippedHorizontal() == ImageFlip.Horizontal;
     
        actor.PlayAnimationOverload("dash" + (goingUp ? "_up" : ""), 
            flip ? AnimationOverloadProperties.FlipH : AnimationOverloadProperties.None);
        
        yield return NextFrame;
        // The teleport waits until the dash-out animation finishes.
        yield return ForMessage<AnimationCompleteMessage>(actor);

        // The after-image is created at the pre-teleport position.
        if (Game.Data.TryGetAsset<PrefabAsset>(_afterImage) is PrefabAsset afterImageAsset)
        {
            Entity afterImage = afterImageAsset.CreateAndFetch(World);
            afterImage.SetGlobalPosition(actor.GetGlobalPosition());   
        }
        
        actor.SetGlobalPosition(blinkPoint);
        
        actor.PlayAnimationOverload("dash_end" + (goingUp ? "_up" : ""),
            flip ? AnimationOverloadProperties.FlipH : AnimationOverloadProperties.None);

        yield return NextFrame;
        yield return ForMessage<AnimationCompleteMessage>(actor);
        LookAtPlayer(actor);

        yield return ForSeconds(0.2f);
        yield return GoTo(Chase);
        
    }

    /// <summary>
    /// Throws and recalls the boomerang, leaving the actor vulnerable for the whole sequence. The
    /// looped "prepare_fast, throw, throw_wait" animation drives the throw event in OnMessage. The
    /// thrown projectile is slowed by friction for 0.9 s, sent back at 170 units toward the actor,
    /// and destroyed once within 16 units. After a "catch" animation the shield returns.
    /// </summary>
    private IEnumerator<Wait> ShootPojectile(Entity actor)
    {
        actor.StopMoveTo();
        
        actor.PlayAnimationOverload([
                "prepare_fast", 
                "throw",
                "throw_wait",
            ],
            AnimationOverloadProperties.Loop);

        // Vulnerability starts before the throw frames play, so the throw window is open to
        // damage.
        BecomeVulnerable(actor);
        // Both flags are set so the next throw event in OnMessage spawns the projectile and
        // records its id.
        _boomerang = true;
        _attackProjectile = true;

        yield return NextFrame;
        // Each completion wait has a 1.8 s cap, so a missed message cannot hold the sequence
        // forever.
        yield return ForMessage<AnimationCompleteMessage>(actor, 1.8f);

        yield return NextFrame;
        yield return ForMessage<AnimationCompleteMessage>(actor, 1.8f);
        
        yield return ForSeconds(0.25f);
        
        if (_dead) { yield break; }

        if (World.TryGetEntity(_boomerangEntity) is Entity thrownBoomerang)
        {
            // A friction of 0.89 bleeds off the 300-unit launch speed so the boomerang slows
            // before it is recalled.
            thrownBoomerang.SetFriction(0.89f);
            yield return ForSeconds(0.9f);
        }

        if (_dead) { yield break; }
        if (World.TryGetEntity(_boomerangEntity) is Entity boomeringg)
        {
            actor.Face(boomeringg);

            Vector2 actorPosition = actor.GetGlobalPosition();
            Vector2 boomerangPosition = boomeringg.GetGlobalPosition();
            // The offset points from the boomerang back to the actor, so the new velocity returns
            // it toward the actor.
            Vector2 offset = actorPosition - boomerangPosition;

            boomeringg.SetVelocity(offset.NormalizedWithSanity() * 170);
            boomeringg.RemoveFriction();
        }

        while (true)
        {
            Vector2 actorPosition = actor.GetGlobalPosition();
            // If the boomerang is already gone, the wait ends at once and the catch still plays.
            if (World.TryGetEntity(_boomerangEntity) is not Entity boomerang)
            {
                break;
            }
            
            Vector2 boomerangPosition = boomerang.GetGlobalPosition();
            // A catch is anything within 16 units. The entity is destroyed here so it cannot be
            // caught twice.
            if ((actorPosition - boomerangPosition).Length() < 16)
            {
                boomerang.Destroy();
                break;
            }
            
            yield return NextFrame;
        }
            
        if (_dead) { yield break; }
        actor.PlayAnimationOverload("catch", AnimationOverloadProperties.None);
        yield return NextFrame;
        yield return ForMessage<AnimationCompleteMessage>(actor);
        
        if (_dead) { yield break; }
        BecomeInvulnerable(actor);
    }

    /// <summary>
    /// Opens the actor to damage: shield off, Health on. It returns at the first missing child with
    /// an error, so a missing BlockAttacks also leaves Health untouched.
    /// </summary>
    private void BecomeVulnerable(Entity actor)
    {
        // Turn off blocking attacks.
        Entity? blockAttack = actor.TryFetchChild("BlockAttacks");
        if (blockAttack is null)
        {
            GameLogger.Error("Couldn't find BlockAttacksv child for Fang"); 
            return;
        }

        blockAttack.Deactivate();

        Entity? health = actor.TryFetchChild("Health");
        if (health is null)
        {
            GameLogger.Error("Couldn't find Health child for Fang"); 
            return;
        }

        health.Activate();
    }

    /// <summary>
    /// Clears both projectile flags first, so throw events after this spawn nothing. Then it turns
    /// the shield on, or off when noShield is set (used by Colapse to hide the actor), and turns
    /// Health off. It returns early on a missing child like BecomeVulnerable.
    /// </summary>
    private void BecomeInvulnerable(Entity actor, bool noShield = false)
    {
        _attackProjectile = false;
        _boomerang = false;
        
        Entity? blockAttack = actor.TryFetchChild("BlockAttacks");
        if (blockAttack is null)
        {
            GameLogger.Error("Couldn't find BlockAttacks child for Fang"); 
            return;
        }

        if (noShield)
        {
            blockAttack.Deactivate();
        }
        else
        {
            blockAttack.Activate();
        }

        Entity? health = actor.TryFetchChild("Health");
        if (health is null)
        {
            GameLogger.Error("Couldn't find Health child for Fang"); 
            return;
        }

        health.Deactivate();
    }


    /// <summary>
    /// Returns Direction.None with no player, and no caller in this class uses the returned value.
    /// </summary>
    private Direction LookAtPlayer(Entity actor)
    {
        var player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return Direction.None;
        }

        return actor.Face(player);
    }

    /// <summary>
    /// Returns the index of the point nearest the player, or nearest the actor when there is no
    /// player. Ties keep the lower index, and an empty array gives 0. Callers only pass arrays
    /// filled in InitializeAnchorPoints.
    /// </summary>
    private int GetClosestToPlayerOrMe(Entity actor, Entity? player, ImmutableArray<Vector2> points)
    {
        if (player is not null)
        {
            Vector2 playerPosition = player.GetGlobalPosition();
            float closest = float.MaxValue;
            int targetIndex = 0;
            for (int i = 0; i < points.Length; i++)
            {
                float dist = (playerPosition - points[i]).Length();
                if (dist < closest)
                {
                    closest = dist;
                    targetIndex = i;    
                }
            }

            return targetIndex;
        }
        else
        {
            Vector2 actorPosition = actor.GetGlobalPosition();
            float closest = float.MaxValue;
            int targetIndex = 0;
            for (int i = 0; i < points.Length; i++)
            {
                float dist = (actorPosition - points[i]).Length();
                if (dist < closest)
                {
                    closest = dist;
                    targetIndex = i;    
                }
            }

            return targetIndex;
        }
    }

    /// <summary>
    /// Moves to the nearer end of a randomly chosen dash route, then hops point to point along it
    /// with afterimages, unshielded during the hops. Afterwards it blinks if the player is over 250
    /// units away, otherwise throws and returns to Boomerang.
    /// </summary>
    private IEnumerator<Wait> Dashes()
    {
        ImmutableArray<Vector2> dashPoints = Random.FlipACoin(Game.Random) ? _dashPoints : _dashPointsAlt;

        // Counts the hops: three for a four-point route, one per remaining point.
        int index = dashPoints.Length - 1;
        
        Vector2 parentPosition = Entity.TryFetchParent()?.GetGlobalPosition() ?? Vector2.Zero;
        float distanceStart = (parentPosition - dashPoints[0]).Length();
        float distanceEnd = (parentPosition - dashPoints[^1]).Length();

        // Travels away from the nearer end. Example: standing nearest Dash_4a gives direction -1
        // and indexStart 3, so hops land on indices 2, 1, 0 using the "_up" animations. Standing
        // nearest Dash_1a goes 1, 2, 3.
        int direction = distanceStart > distanceEnd ? -1 : 1;
        int indexStart = direction < 0 ? dashPoints.Length - 1 : 0;
       
        Vector2 target = dashPoints[indexStart];
        
        Entity dasher = Entity.TryFetchParent() ?? Entity;
        dasher.SetMoveTo(target);
        
        while(true)
        {
            Vector2 position = dasher.GetGlobalPosition();
            // Arrival within one grid cell starts the hop sequence, and until then it waits frame
            // by frame with no limit.
            if((target - position).Length() < Grid.CellSize)
            {
                dasher.StopMoveTo();
                dasher.SetFacing(Direction.Right);
                // The shield is off only while hopping and comes back on after the last hop.
                dasher.TryFetchChild("BlockAttacks")?.Deactivate();
                
                while (index-- > 0)
                {
                    indexStart += direction;
                    // Flipping alternates with the index parity, so consecutive hops face opposite
                    // ways. Going forward, hops to 1 and 3 are unflipped and the hop to 2 is
                    // flipped.
                    bool flip = indexStart % 2 == 0;
                    
                    Vector2 start = dasher.GetGlobalPosition();
                    
                    if (Game.Data.TryGetAsset<PrefabAsset>(_afterImage) is PrefabAsset afterImageAsset)
                    {
                        Entity afterImage = afterImageAsset.CreateAndFetch(World);
                        afterImage.SetGlobalPosition(start);   
                    }
                    
                    dasher.PlayAnimationOverload("dash" + (direction < 0 ? "_up" : ""),
                        flip ? AnimationOverloadProperties.FlipH : AnimationOverloadProperties.None);
                    
                    yield return NextFrame;
                    yield return ForMessage<AnimationCompleteMessage>(dasher);
                    
                    Vector2 end = dashPoints[indexStart];

                    // Each hop is a teleport between the dash-out and dash-in animations, not a
                    // walk.
                    dasher.SetGlobalPosition(end);
                    dasher.PlayAnimationOverload("dash_end" + (direction < 0 ? "_up" : ""),
                        flip ? AnimationOverloadProperties.FlipH : AnimationOverloadProperties.None);

                    yield return NextFrame;
                    yield return ForMessage<AnimationCompleteMessage>(dasher);
                }

                dasher.TryFetchChild("BlockAttacks")?.Activate();
                
                break;
            }

            yield return NextFrame;
        }
        
        Entity? player = World.TryGetUniqueEntityPlayer();

        if (player is null)
        {
            yield break;
        }

        Vector2 positionStart = dasher.GetGlobalPosition();
        Vector2 positionEnd = player.GetGlobalPosition();
        
        if (TooFarFromPlayer(positionStart, positionEnd))
        {
            yield return GoTo(Blink);
        }

        LookAtPlayer(dasher);
        
        yield return ForRoutine(ShootPojectile(dasher));
        yield return GoTo(Boomerang);
    }

    /// <summary>
    /// Entered after RangedAttack. It sends "spawn" once, then chases if the player is over 192
    /// units away, otherwise flips a coin between GetDistance and Defend. A missing player keeps it
    /// waiting frame by frame.
    /// </summary>
    private IEnumerator<Wait> Idle()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;
        var footstep = actor.TryFetchChild("Footsteps");
        if (footstep is not null)
        {
            footstep.RemoveDisableParticleSystem();
        }
        
        var faction = actor.GetFaction();
        
        while(true)
        {
            Entity? player = World.TryGetUniqueEntityPlayer();
            if (player == null)
            {
                yield return NextFrame;
                continue;
            }
            
            Vector2 position = actor.GetGlobalPosition();
            var distance = (player.GetGlobalPosition() - position).Length();
            if (!_seenPlayer)
            {
                _seenPlayer = true;
                actor.SendAnimationEventMessage("spawn");
            }
            
            if (distance > _attackRange * 3)
            {
                yield return GoTo(Chase);
            }
            else
            {
                if (Random.FlipACoin(Game.Random))
                {
                    yield return GoTo(GetDistance);
                }
                else
                {
                    yield return GoTo(Defend);
                }
            }

            yield return NextFrame;
        }
    }

    /// <summary>
    /// Holds a guard for a random 0.8 to 1.5 s, tracking the player and counting parries. Three
    /// parries end it early in Colapse. Otherwise it clears the guard state and attacks if the
    /// player is within 76.8 units, chases if the player is at a chicken point, or else picks
    /// Boomerang or Dashes by coin flip.
    /// </summary>
    private IEnumerator<Wait> Defend()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;
        Entity? target = World.TryGetUniqueEntityPlayer();
        
        BecomeInvulnerable(actor);
        
        float maxWait = Game.Now + Random.NextFloat(Game.Random, 0.8f, 1.5f);
        actor.PlayAnimationOverload("defend", AnimationOverloadProperties.Loop);
        // The agent stays disabled for the guard and is re-enabled after the loop.
        actor.SetDisableAgent();
        
        while (maxWait > Game.Now)
        {
            if (target is { IsActive: true })
            {
                Vector2 actorPosition = actor.GetGlobalPosition();
                Vector2 playerPosition = target.GetGlobalPosition();

                Direction direction = DirectionHelper.FromVector((playerPosition - actorPosition).Normalized());
                
                // Friction of 0.2 is applied each frame so the actor nearly stops while guarding.
                actor.SetFriction(0.2f);
                
                actor.SetFacing(direction);
            }
            
            // Swaps to the heavier guard loop after the second parry, and the third ends the
            // guard.
            if (_blockedAttacks == 2 )
            {
                actor.PlayAnimationOverload("defend_2", AnimationOverloadProperties.Loop);
            }
            
            if (_blockedAttacks >= 3)
            {
                yield return GoTo(Colapse);
                break;
            }
            
            yield return NextFrame;
        }


        // Reset before leaving so the next parry can enter Defend again and counting restarts from
        // zero.
        _isDefending = false;
        _blockedAttacks = 0;
        actor.RemoveAnimationOverload();
        actor.RemoveDisableAgent();

        if (target is { IsActive: true })
        {
            Vector2 actorPosition = actor.GetGlobalPosition();
            Vector2 playerPosition = target.GetGlobalPosition();

            if ((playerPosition - actorPosition).Length() < _attackRange * 1.2f )
            {
                yield return GoTo(Attack);
            }
        }

        if (IsPlayerChickeningOut())
        {
            yield return GoTo(Chase);
        }
        else
        {
            yield return Random.FlipACoin(Game.Random) ? GoTo(Boomerang) : GoTo(Dashes);
        }
    }

    /// <summary>
    /// After a 0.5 s pause, backs away from the player for at least 0.5 s and up to a random 1.5 to
    /// 3 s. It stops early once the gap reaches _attackRange times a random 0.8 to 1.8, which is
    /// 51.2 to 115.2 units. It always ends in Chase.
    /// </summary>
    private IEnumerator<Wait> GetDistance()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;

        yield return ForSeconds(0.5f);
        var footstep = actor.TryFetchChild("Footsteps");
        if (footstep is not null)
        {
            footstep.RemoveDisableParticleSystem();
        }
        
        Entity? target = World.TryGetUniqueEntityPlayer();

        float maxWait = Game.Now + Random.NextFloat(Game.Random, 1.5f, 3f);
        float range = Random.NextFloat(Game.Random, 0.8f, 1.8f);
        float miminimumWalk = 0.5f;
        
        if (target is { IsActive: true })
        {
            Vector2 actorPosition = actor.GetGlobalPosition();
            Vector2 playerPosition = target.GetGlobalPosition();
            Vector2 offset = playerPosition - actorPosition;
            
            Direction direction = DirectionHelper.FromVector(offset);
           
            actor.StopMoveTo();
            
            while (maxWait > Game.Now)
            {
                if (target is { IsActive: true })
                {
                    actorPosition = actor.GetGlobalPosition();
                    playerPosition = target.GetGlobalPosition();
                    offset = playerPosition - actorPosition;

                    // Both conditions are needed: even when already far enough away, it walks at
                    // least 0.5 s, counted down by frame time.
                    if (offset.Length() >= _attackRange * range && miminimumWalk <= 0)
                    {
                        break;
                    }

                    miminimumWalk -= Game.DeltaTime;
                    
                    // The impulse is the unit direction away from the player.
                    Vector2 walkDirection = -offset.NormalizedWithSanity(); 

                    actor.SetAgentImpulse(walkDirection);
                    // Facing stays on the initial toward-player direction, so the actor retreats
                    // while still looking at the player.
                    actor.SetFacing(direction);
                }

                yield return NextFrame;
            }
            
            actor.RemoveAgentImpulse();
            actor.SetFacing(DirectionHelper.FromVector(offset));
        }

        yield return GoTo(Chase);
    }

    /// <summary>
    /// Blinks when over 250 units away. Otherwise it throws from range when within 192 units and
    /// nearly lined up on an axis, or pathfinds toward the player at double speed every frame until
    /// within 64 units, then attacks.
    /// </summary>
    private IEnumerator<Wait> Chase()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;
        
        var footstep = actor.TryFetchChild("Footsteps");
        if (footstep is not null)
        {
            footstep.RemoveDisableParticleSystem();
        }
  
        Entity? target = World.TryGetUniqueEntityPlayer();
        if (target is null) { yield break; }
        Vector2 positionA = actor.GetGlobalPosition();
        Vector2 positionB = target.GetGlobalPosition();
        Vector2 offset = positionB - positionA;

        if (TooFarFromPlayer(positionA, positionB))
        {
            yield return GoTo(Blink);
        }

        actor.SetFacing(DirectionHelper.FromVector(offset));
        actor.SetAgentImpulse((-offset).Normalized());
        
        Point point = actor.GetGlobalPosition().ToPoint();
        Point targetPoint = target.GetGlobalPosition().ToPoint();
        
        actor.SetPathfind(targetPoint);

        Vector2 diff = (targetPoint - point).ToVector2().Normalized();
        
        if ((point - targetPoint).Length() < _attackRange * 3) 
        {
            // Lined up means one component of the unit direction is under 0.1. Example: with the
            // player straight right, diff is (1,0), so |Y| is 0 and RangedAttack is chosen.
            if ( Math.Abs(diff.X) < 0.1f || Math.Abs(diff.Y) < 0.1f)
            {
                yield return GoTo(RangedAttack);
            }
        }
        
        while (true)
        {
            if (target is { IsActive: true })
            {
                point = actor.GetGlobalPosition().ToPoint();
                targetPoint = target.GetGlobalPosition().ToPoint();

                actor.SetPathfind(targetPoint);
                // The speed multiplier is removed only just before switching to Attack.
                actor.SetAgentSpeedMultiplier(0, speed: 2f);

                diff = (targetPoint - point).ToVector2().Normalized();

                if ((point - targetPoint).Length() < _attackRange)
                {

                    actor.RemoveAgentSpeedMultiplier();

                    yield return GoTo(Attack);
                }
            }

            yield return NextFrame;
        }
    }

    /// <summary>
    /// The 250-unit threshold used by Boomerang, Chase and Dashes to decide on a blink.
    /// </summary>
    private bool TooFarFromPlayer(Vector2 myPosition, Vector2 targetPosition)
    { 
        return (myPosition - targetPosition).Length() > 250;
    }

    /// <summary>
    /// Melee attack: it winds up, lunges at 300 units if the player is over 76.8 units away,
    /// re-aims, and after a brief slowdown plays "attack" until it completes. It then goes to Chase
    /// if the player is at a chicken point, otherwise to Dashes.
    /// </summary>
    private IEnumerator<Wait> Attack()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;
        
        actor.RemoveMoveTo();
        
        var footstep = actor.TryFetchChild("Footsteps");
        if (footstep is not null)
        {
            footstep.SetDisableParticleSystem();
        }

        Entity? target = World.TryGetUniqueEntityPlayer();
        
        if (target is { IsActive: true })
        {
            Vector2 actorPosition = actor.GetGlobalPosition();
            Vector2 playerPosition = target.GetGlobalPosition();
            Vector2 offset = (playerPosition - actorPosition).Normalized();

            Direction direction = DirectionHelper.FromVector(offset);
            
            actor.SetFacing(direction);
            
            actor.PlayAnimationOverload("prepare", AnimationOverloadProperties.None);
            
            actor.SetDisableAgent();
            // Close targets get no lunge, and friction 0.2 then damps whatever velocity is set.
            if ((actorPosition - playerPosition).Length() > _attackRange * 1.2f)
            {
                actor.SetVelocity(offset * 300);    
            }
            actor.SetFriction(0.2f);
            
            yield return ForSeconds(0.15f); // delay before hit.
            
            actorPosition = actor.GetGlobalPosition();
            playerPosition = target.GetGlobalPosition();
            offset = (playerPosition - actorPosition).Normalized();
            
            direction = DirectionHelper.FromVector(offset);
            
            
            actor.SetFacing(direction);

            yield return ForSeconds(0.1f); // Pre attack
            
            // Plays at 0.9 time scale for 0.1 s as a beat before the strike.
            actor.SetTimeScale(0.9f);
            yield return ForSeconds(0.1f);
            actor.RemoveTimeScale();

            // Waits for "prepare" to finish before the strike animation starts.
            yield return ForMessage<AnimationCompleteMessage>(actor);
            StartZoom(World, 1f, 1.025f, 0.1f);
            actor.PlayAnimationOverload("attack", AnimationOverloadProperties.None);

            // Cleared just before polling because any earlier completion, such as "prepare",
            // already set it, so the loop waits for the next completion after "attack" starts.
            _attackComplete = false;
            while (true)
            {
                if (_attackComplete)
                {
                    break;
                }

                yield return NextFrame;
            }

            yield return ForSeconds(0.1f);
            actor.SetFacing(direction); // Post attack 
            
            actor.RemoveAnimationOverload();
            actor.RemoveDisableAgent();
        }

        if (IsPlayerChickeningOut())
        {
            yield return GoTo(Chase);
        }
        
        yield return GoTo(Dashes);
    }

    /// <summary>
    /// Throws the boomerang from where it stands, waits 1 s after the catch, and returns to Idle.
    /// </summary>
    private IEnumerator<Wait> RangedAttack()
    {
        Entity actor = Entity.TryFetchParent() ?? Entity;
        
        actor.RemoveMoveTo();
        
        var footstep = actor.TryFetchChild("Footsteps");
        if (footstep is not null)
        {
            footstep.SetDisableParticleSystem();
        }

        Entity? target = World.TryGetUniqueEntityPlayer();
        
        if (target is { IsActive: true })
        {
            Vector2 actorPosition = actor.GetGlobalPosition();
            Vector2 playerPosition = target.GetGlobalPosition();
            Vector2 offset = (playerPosition - actorPosition).Normalized();

            Direction direction = DirectionHelper.FromVector(offset);
            
            yield return ForRoutine(ShootPojectile(actor));
            yield return ForSeconds(0.1f);
            
            // ShootPojectile already clears this through BecomeInvulnerable unless it stopped
            // early.
            _attackProjectile = false;
            actor.SetFacing(direction);
            actor.RemoveAnimationOverload();
            actor.RemoveDisableAgent();
            yield return ForSeconds(1f);
        }

        yield return GoTo(Idle);
    }

    /// <summary>
    /// Stunned collapse after three parries: the boomerang is removed and the guard counters reset.
    /// The actor is vulnerable during "death" (capped at 2 s) and 1 s of "death_idle". It then
    /// hides with shield and Health off, teleports to the far-away anchor farther from the player,
    /// reappears and goes to Dashes.
    /// </summary>
    private IEnumerator<Wait> Colapse()
    {
        if (World.TryGetEntity(_boomerangEntity) is Entity boomerang)
        {
            boomerang.Destroy();
        }

        _isDefending = false;
        _blockedAttacks = 0;

        Entity actor = Entity.TryFetchParent() ?? Entity;

        actor.SetTimeScale(1f);
        actor.StopMoving();
        
        actor.PlayAnimationOverload("death", AnimationOverloadProperties.IgnoreFacing);

        BecomeVulnerable(actor);

        yield return NextFrame;
        
        yield return ForMessage<AnimationCompleteMessage>(actor, 2f);

        actor.PlayAnimationOverload("death_idle", AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreFacing);
        yield return ForSeconds(1f);
        
        // noShield turns BlockAttacks off too, so the disappearing actor can be neither hit nor
        // block.
        BecomeInvulnerable(actor, true);
        actor.PlayAnimationOverload("disappear", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.IgnoreFacing);

        yield return NextFrame;
        actor.SetDisableDropShadow();

        yield return ForMessage<AnimationCompleteMessage>(actor);

        Entity root = this.FetchRequiredTarget("battle-points", nameof(Colapse));
        
        Vector2 farAwayAnchorA =  FetchRequiredAnchor(root, "FarAway_A", nameof(Colapse));
        Vector2 farAwayAnchorB = FetchRequiredAnchor(root, "FarAway_B", nameof(Colapse));
        Vector2 selectedPosition;
        
        if (World.TryGetUniqueEntityPlayer() is Entity player)
        {
            Vector2 playerPosition = player.GetGlobalPosition();
            
            float distanceA = (playerPosition - farAwayAnchorA).LengthSquared();
            float distanceB = (playerPosition - farAwayAnchorB).LengthSquared();

            // Takes the anchor farther from the player. Squared lengths keep the same order, so no
            // square root is needed. Example: if the player is nearer FarAway_A, FarAway_B is
            // chosen.
            selectedPosition = distanceA < distanceB ? farAwayAnchorB : farAwayAnchorA;
        }
        else
        {
            selectedPosition = farAwayAnchorA;
        }
              
        actor.SetGlobalPosition(selectedPosition);
        actor.PlayAnimationOverload("appear", AnimationOverloadProperties.IgnoreFacing | AnimationOverloadProperties.IgnoreFacing);
        actor.RemoveDisableDropShadow();
        
        yield return NextFrame;
        yield return ForMessage<AnimationCompleteMessage>(actor);

        actor.RemoveAnimationOverload();
        actor.RemoveDisableAgent();
        
        yield return GoTo(Dashes);

    }

    /// <summary>
    /// Final state: removes the boomerang and the Health child, stops movement, and Stop ends the
    /// machine.
    /// </summary>
    private IEnumerator<Wait> Death()
    {
        if (World.TryGetEntity(_boomerangEntity) is Entity boomerang)
        {
            boomerang.Destroy();
        }
        
        Entity actor = Entity.TryFetchParent() ?? Entity;
        
        actor.TryFetchChild("Health")?.Destroy();
        actor.StopMoving();
        yield return Stop;
    }

    /// <summary>
    /// True when the player is within 48 units of any chicken point, compared squared against 2304.
    /// Always false with no player.
    /// </summary>
    private bool IsPlayerChickeningOut()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            return false;
        }

        float chickenRange = 8 * 6;
        Vector2 playerPosition = player.GetGlobalPosition();

        foreach (var chickenPoint in _chickenPoints)
        {
            if ((playerPosition - chickenPoint).LengthSquared() < chickenRange * chickenRange)
            {
                return true;
            }
        }
        return false;
    }

}
