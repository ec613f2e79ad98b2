/*
 * Drives a turret-like helper that sits damage-resistant until an interact message wakes it. On
 * waking it heals to full, shows the amount healed, and fires a projectile prefab at the player
 * every 1 to 4 seconds. Any fatal damage message, in any state, plays its "off" animation and
 * returns it to waiting, so it can be woken again.
 */
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Utilities;
using Bang.Entities;
using Bang.StateMachines;
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Murder.Core.Sounds;
using Bang.Components;
using Road.Components;
using Road.Services;
using Bang.Components;
using Bang.StateMachines;
using Murder.Messages;
using Road.Core;
using static Road.Services.RoadSoundServices;
using Murder.Assets;
using Murder.Services;
using Murder.Diagnostics;

namespace Road.StateMachines.Enemies;

public class EnemyDreamerHelper : Bang.StateMachines.StateMachine
{
    /// <summary>
    /// Prefab id of the projectile passed to SkillServices.ShootProjecile.
    /// </summary>
    [GameAssetId<PrefabAsset>]
    public Guid _projectile;

    public EnemyDreamerHelper() : base()
    {
        State(WaitForActivation);
    }

    private IEnumerator<Wait> WaitForActivation()
    {
        // Resistance is set to 1 only while dormant and removed as soon as the interact message
        // arrives.
        Entity.SetResistDamage(1f);
        yield return Wait.ForMessage<InteractMessage>();

        Entity.RemoveResistDamage();

        // Heal up!
        var health = Entity.GetHealth();
        // Heals by MaxHealth so that any current health ends at full, and the popup shows
        // MaxHealth rather than the amount actually restored.
        Entity.SetHealth(health.Heal(health.MaxHealth)); // Full heal!

        var position = Entity.GetPosition().ToVector2();
        CombatServices.SpawnTextEffect(World, $"+{health.MaxHealth}", position, Palette.Colors[7]);
        

        yield return GoTo(ShootRoutine);
    }


    private IEnumerator<Wait> ShootRoutine()
    {
        while(true)
        {
            var target = World.TryGetUniqueEntityPlayer();
            // Without a player the helper goes back to dormant instead of looping with no target.
            if (target is null) 
            { 
                GameLogger.Error("Where's the player?", "ShootRoutine");
                yield return GoTo(WaitForActivation);
                yield break;
            }

            Vector2 myPosition = Entity.GetPosition().ToVector2();

            // The aim comes from the player's current position each shot, and the projectile is
            // owned by this entity in the enemy faction.
            Vector2 targetDirection =  (target.GetPosition().ToVector2() - myPosition).NormalizedWithSanity();
            SkillServices.ShootProjecile(World, _projectile, myPosition, Factions.Enemies, Entity.EntityId, targetDirection);
            Entity.PlayAnimationOrSprite(["shoot", "on"]);

            yield return Wait.ForSeconds(Game.Random.NextFloat(1,4));
        }
    }

    /// <summary>
    /// The base handler runs first, and then fatal damage switches to Death whatever state is
    /// running.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is FatalDamageMessage)
        {
            Transition(Death);
        }
    }

    private IEnumerator<Wait> Death()
    {
        Entity.PlayAnimationOrSprite(["off"]);
        yield return Wait.NextFrame; // prepare animation needs a frame
        // Waits at most 1 second for the "off" animation before re-arming.
        yield return Wait.ForMessage<AnimationCompleteMessage>(1f);
        yield return GoTo(WaitForActivation);
    }

}
