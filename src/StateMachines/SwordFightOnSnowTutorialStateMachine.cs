/*
 * Drives a tutorial enemy that teaches sword fighting in stages, each moved on by a StartMessage.
 * The first stage loops Idle, Prepare, Taunt and Attack: the enemy circles, dashes at the player
 * and swings a reusable slash entity. The second message switches to Bait, which hits the player
 * once they come close. Later messages switch to EngageInBattle, which activates the battle and
 * Health children. _evadedSuccessfully counts attacks and makes Prepare and Attack faster, and a
 * death message resets it.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Components;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[EventMessages("bait")]
public class SwordFightOnSnowTutorialStateMachine : StateMachine
{
    [GameAssetId<PrefabAsset>]
    [Serialize]
    private readonly Guid _slashPrefab = Guid.Empty;

    /// <summary>
    /// Distance within which Idle attacks at once instead of going through Prepare.
    /// </summary>
    private readonly int _attackRange = 55;

    /// <summary>
    /// Stops Idle from attacking twice in a row at close range: after an immediate attack the next
    /// Idle always goes to Prepare and clears the flag.
    /// </summary>
    private bool _justAttackedImmediately = false;
    /// <summary>
    /// Counts attacks made (Attack and Bait each add one), not hits checked; OnDeathMessage resets
    /// it to zero.
    /// </summary>
    private int _evadedSuccessfully = 0;
    private enum SwordFightingStates
    {
        Wait,
        TeachDash,
        TeachOpening,
        TeachFight
    }

    private SwordFightingStates _state = SwordFightingStates.Wait;

    protected override bool PersistStateOnSave => false;

    public SwordFightOnSnowTutorialStateMachine()
    {
        State(WaitToStart);
    }

    private IEnumerator<Wait> WaitToStart()
    {
        yield return Wait.ForMessage<StartMessage>();
        // OnMessage also handles this same StartMessage and switches to Idle as well.
        yield return GoTo(Idle);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is StartMessage)
        {
            // Each StartMessage moves one stage on: Wait to TeachDash, TeachDash to TeachOpening,
            // and anything later to TeachFight, which then stays.
            switch (_state)
            {
                case SwordFightingStates.Wait: _state = SwordFightingStates.TeachDash; break;
                case SwordFightingStates.TeachDash: _state = SwordFightingStates.TeachOpening; break;
                default: _state = SwordFightingStates.TeachFight; break;
            }
            switch (_state)
            {
                case SwordFightingStates.TeachOpening: SwitchState(Bait); break;
                case SwordFightingStates.TeachFight: SwitchState(EngageInBattle); break;
                default: SwitchState(Idle); break;
            }
            // Clears what an interrupted Attack or Taunt can leave behind: a disabled agent,
            // running dash particles or a changed time scale.
            Revert();
        }
        else if (message is OnDeathMessage)
        {
            _evadedSuccessfully = 0;
        }
        else if (message is FatalDamageMessage d)
        {
            // A fatal hit on this entity is passed on to its battle child, if there is one.
            Entity? battle = Entity.TryFetchChild("battle");
            if (battle is not null)
            {
                battle.SendFatalDamageMessage();
            }
        }
    }

    private IEnumerator<Wait> Idle()
    {
        Entity player = World.GetUniqueEntityPlayer();
        Vector2 myPosition = Entity.GetGlobalPosition();

        // Example: with the player 40 units away and the flag clear, the enemy attacks at once.
        // When Attack returns here the flag is set, so Prepare runs even if the player is still 40
        // away.
        if ((player.GetGlobalPosition() - myPosition).Length() < _attackRange && !_justAttackedImmediately)
        {
            _justAttackedImmediately = true;
            yield return GoTo(Attack);
        }
        else
        {
            _justAttackedImmediately = false;
            yield return GoTo(Prepare);
        }
    }


    private IEnumerator<Wait> Prepare()
    {
        Entity player = World.GetUniqueEntityPlayer();

        Vector2 myPosition = Entity.GetGlobalPosition();
        Vector2 playerPosition = player.GetGlobalPosition();

        // extraTime is how long to circle before chasing: 1.5 s with no evasions, 0.5 s after one,
        // 0.2 s after two or more. In the same steps speed and acceleration go from 100/200 to
        // 120/250 and then 150/250.
        float extraTime = 1.5f;

        // Restored once the chase ends, just before Taunt.
        AgentComponent previousAgent = Entity.GetAgent();

        float speed = 100;
        float acceleration = 200;

        // When the player has evaded the attack a couple of times, the speed is increased.
        if (_evadedSuccessfully >= 2)
        {
            extraTime = 0.2f;
            speed = 150;
            acceleration = 250;
        }
        else if (_evadedSuccessfully >= 1)
        {
            extraTime = 0.5f;
            speed = 120;
            acceleration = 250;
        }

        Entity.SetAgent(speed, acceleration, 0.2f);

        float waitTime = Game.Now + extraTime;
        float speedUpTime = Game.Now + Game.Random.NextFloat(0.8f, 1.8f);

        float backOffUntil = 0;
        int minimumBackOffDistance = 80;
        while (waitTime > Game.Now)
        {
            // Check where I am so I dont keep too close to the player...
            myPosition = Entity.GetGlobalPosition();
            playerPosition = player.GetGlobalPosition();
            Vector2 diff = playerPosition - myPosition;

            // backOffUntil stays 0 until the player first comes within 80 units, and then the
            // enemy pushes away for 0.5 s. After that window backOffUntil is non-zero and already
            // past, so it does not back off again during this wait.
            if ((backOffUntil == 0 && diff.Length() < minimumBackOffDistance) || Game.Now < backOffUntil)
            {
                Entity.SetAgentImpulse(-diff.Normalized());
                if (backOffUntil == 0)
                {
                    backOffUntil = Game.Now + 0.5f; // Hang out for a bit after getting away.
                }
            }
            else
            {
                Entity.RemoveAgentImpulse();
            }
            Entity.SetFacing(DirectionHelper.FromVector(diff));
            yield return Wait.NextFrame;
        }

        float startedChasingAt = Game.Now;

        // The chase ends when the player is within 80 units, or when a random 1.5 to 2 s have
        // passed and there is line of sight.
        float keepChillingUntil = Game.Now + Game.Random.NextFloat(1.5f, 2);
        while (true)
        {
            myPosition = Entity.GetGlobalPosition();
            playerPosition = player.GetGlobalPosition();

            // When close to the player, attack immediately
            if ((playerPosition - myPosition).Length() < minimumBackOffDistance || (keepChillingUntil < Game.Now && PhysicsServices.HasLineOfSight(World, myPosition, playerPosition)))
            {
                break;
            }

            // If the player has not fallen for our trick in the last 5 seconds, we hurry the hell up...
            if (startedChasingAt + 5 < Game.Now)
            {
                // Every 5 s without closing in, speed and acceleration grow by 25%, e.g. 100/200
                // becomes 125/250 and then about 156/312.
                startedChasingAt = Game.Now;
                speed *= 1.25f;
                acceleration *= 1.25f;
                Entity.SetAgent(speed, acceleration, 0.2f);
            }

            Entity.SetPathfind(playerPosition, PathfindAlgorithmKind.Direct);
            // The pathfind target and the checks above are refreshed only once per second.
            yield return Wait.ForSeconds(1f);
        }
        Entity.SetAgent(previousAgent);
        yield return GoTo(Taunt);
    }

    private IEnumerator<Wait> Taunt()
    {
        Entity.StopMoving();
        Vector2 myPosition;
        // The dash runs at 240/280; the override is removed on both exits, to Attack and to
        // Prepare.
        Entity.SetOverrideAgentSpeed(240, 280);
        Entity target = World.GetUniqueEntityPlayer();
        Vector2 playerPosition = target.GetGlobalPosition();
        myPosition = Entity.GetGlobalPosition();

        Vector2 diff = playerPosition - myPosition;
        Direction dir = DirectionHelper.FromVector(diff);

        Entity.SetFacing(dir);
        Entity.SetAgentImpulse(diff.Normalized());

        Entity? snowDash = Entity.TryFetchChild("Dash-snow");
        snowDash?.RemoveDisableParticleSystem();

        Vector2 previousPosition = myPosition;
        float lastTimeCheckedIfStuck = Game.Now;
        while (true)
        {
            playerPosition = target.GetGlobalPosition(); // This is important since we want to chase the player...
            myPosition = Entity.GetGlobalPosition();
            Entity.SetMoveTo(playerPosition);
            // Squared distances are compared, so the dash ends within 35 units of the player.
            if ((myPosition - playerPosition).LengthSquared() < 35 * 35)
            {
                Entity.RemoveOverrideAgentSpeed();
                yield return GoTo(Attack);
            }

            // This extra check is to set In case You had a turn in a particular manner...
            if (lastTimeCheckedIfStuck + 3 < Game.Now)
            {
                // Checked every 3 s: only an exactly unchanged position counts as stuck, and then
                // the dash is dropped and Prepare starts again.
                if (previousPosition == myPosition) // Stuck, let's reset.
                {
                    snowDash?.SetDisableParticleSystem();
                    Entity.RemoveOverrideAgentSpeed();
                    yield return GoTo(Prepare);
                }
                previousPosition = myPosition;
                lastTimeCheckedIfStuck = Game.Now;
            }
            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Attack()
    {
        Entity target = World.GetUniqueEntityPlayer();

        Vector2 myPosition = Entity.GetGlobalPosition();
        Vector2 diff = (target.GetGlobalPosition() - myPosition).Normalized();

        // Stop dash particles
        Entity? snowDash = Entity.TryFetchChild("Dash-snow");
        snowDash?.SetDisableParticleSystem();

        Entity.SetFriction(0.2f);
        Entity.SetDisableAgent();
        // The entity runs slowed during the charge: 0.55 when the count is zero, 0.66 otherwise.
        Entity.SetTimeScale(_evadedSuccessfully == 0 ? 0.55f : 0.66f); // The more the player evades, the faster the enemy gets...

        Entity.PlayAnimationOverload("prepare");
        yield return Wait.ForSeconds(0.47f); // Charge attack
        Entity.RemoveTimeScale();

        // It is important to update these so we can turn and face the player...
        myPosition = Entity.GetGlobalPosition();
        diff = (target.GetGlobalPosition() - myPosition).Normalized();
        Direction facing = DirectionHelper.FromVector(diff);
        Entity.SetFacing(facing);

        // Effects for when the enemy hits a player...
        RoadEffectServices.StartZoom(World, 1f, 1.025f, 0.1f);

        Entity.PlayAnimationOverload("attack");

        // myPosition was taken after the charge, so the slash is placed from where the enemy
        // stands now.
        CreateSlashEntity(myPosition, facing);
        Entity? controller = Entity.FetchTarget(World, "controller");
        controller?.SendAttemptedToAttackMessage();

        // Counted whether or not the slash connects.
        _evadedSuccessfully++;

        // Waits at most 2 s for the attack animation to finish, then 0.5 s more before the agent
        // is enabled again.
        yield return Wait.ForMessage<AnimationCompleteMessage>(2f);
        yield return Wait.ForSeconds(0.5f);
        Entity.RemoveDisableAgent();
        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> Bait()
    {
        Entity target = World.GetUniqueEntityPlayer();
        while (true)
        {
            Vector2 myPosition = Entity.GetGlobalPosition();
            Vector2 playerPosition = target.GetGlobalPosition();
            Direction dir = DirectionHelper.FromVector(playerPosition - myPosition);
            Entity.SetFacing(dir);
            Entity.StopMoving();

            float distSqr = (myPosition - playerPosition).LengthSquared();
            // Within 40 units the bait strikes. Any temporary invulnerability on the player's
            // Health child is removed first, so the 100 damage is not blocked by it.
            if (distSqr < 40 * 40)
            {
                Entity.SendAnimationEventMessage("bait");

                Entity.PlayAnimationOverload("attack");

                Entity? player = World.TryGetUniqueEntityPlayer();
                Entity? health = player?.TryFetchChild("Health");
                if (health != null)
                {
                    if (health.HasTemporaryInvulnerability())
                    {
                        health.RemoveTemporaryInvulnerability();
                    }
                    health.SendDamageReceivedMessage(Entity.EntityId, health.EntityId, myPosition, new DamageInfo(100));
                }

                Entity? controller = Entity.FetchTarget(World, "controller");
                controller?.SendAttemptedToAttackMessage();

                _evadedSuccessfully++;

                yield return Wait.ForMessage<AnimationCompleteMessage>(2f);
                break;
            }
            yield return Wait.NextFrame;
        }

        // Wait forever...
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> EngageInBattle()
    {
        // Starts the real fight by activating the battle and Health children and dropping the
        // animation overload, then idles until another StartMessage.
        Entity.TryFetchChild("battle")?.Activate();
        Entity.TryFetchChild("Health")?.Activate();
        Entity.RemoveAnimationOverload();

        // Wait forever...
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    private void Revert()
    {
        Entity.RemoveDisableAgent();
        Entity? snowDash = Entity.TryFetchChild("Dash-snow");
        snowDash?.SetDisableParticleSystem();
        Entity.RemoveTimeScale();
    }

    private void CreateSlashEntity(Vector2 position, Direction direction)
    {
        // Create our invisible slash thingie...
        Entity? slash = Entity.TryFetchChild("slash");
        // The slash child is created from _slashPrefab only once; later attacks reuse it, moving
        // and re-arming it each time.
        if (slash is null)
        {
            slash = AssetServices.Create(World, _slashPrefab);
            Entity.AddChild(slash.EntityId, "slash");
        }

        int slashDistance = GetSlashDistance(direction);
        int slashDamage = 100;

        slash.SetFaction(Factions.Enemies);
        // Example: facing Up puts the slash 24 units along the Up vector from the enemy's
        // position.
        slash.SetGlobalPosition(position + DirectionHelper.ToVector(direction) * slashDistance);
        slash.SetDamageDealer(new DamageInfo(
            slashDamage,
            0.55f,
            0.1f,
            default,
            DamageType.Enemy
        )
        {
            RecoilOnHit = 20
        }, 4);
        slash.SetOwner(Entity.EntityId);
    }

    private static int GetSlashDistance(Direction direction)
    {
        // Directions not listed here, such as the two upward diagonals, use 22.
        return direction switch
        {
            Direction.Down => 20,
            Direction.DownLeft => 15,
            Direction.DownRight => 15,
            Direction.Left => 19,
            Direction.Right => 19,
            Direction.Up => 24,
            _ => 22,
        };
    }
}
