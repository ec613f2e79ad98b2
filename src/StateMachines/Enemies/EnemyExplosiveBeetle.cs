/*
 * Drives an enemy that waits for a target and then keeps launching explosive projectiles at it.
 * BeforeStart checks once per frame for a nearby target and stores its id in _target before
 * switching to Chase. Chase spawns the explosive prefab at the "shoot-point" child and pushes it
 * toward the target for half a second. It then waits for an attacked-by message or 3 seconds, plus
 * a short random delay, and repeats until the target is gone or inactive.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Ai;
using Murder.Services;
using Murder.Utilities;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using System.Numerics;
using Road.Core;
using Road.Services;
using Microsoft.Xna.Framework.Input;

namespace Road.StateMachines.Enemies;

public class EnemyExplosiveBeetle : EnemyStateMachine
{ 
    [Serialize, ShowInEditor]
    private readonly AssetRef<PrefabAsset> _explosionAsset;
    
    [Serialize, ShowInEditor]
    private readonly float _attackRange = 22f;


    public EnemyExplosiveBeetle() : base()
    {
        State(BeforeStart);
    }

    private IEnumerator<Wait> BeforeStart()
    {   
        Factions myFaction = Entity.GetFaction().Faction;

        while (true)
        {
            yield return Wait.NextFrame;

            // The target search uses this entity's own faction.
            if (SearchForTargetNearby(myFaction) is int targetId)
            {
                _target = targetId;
                yield return GoTo(Chase); 
            }
            
        }
    }

    private IEnumerator<Wait> Chase()
    {
        while (true)
        {
            // Shoot explosive beetle
            float dashDuration = 0.5f;
            float currentProgress = 0;

            var player = World.GetEntity(_target);
            // A missing or inactive target sends the beetle back to searching.
            if (player is null || !player.IsActive)
            {
                yield return GoTo(BeforeStart);
                yield break;
            }
            Vector2 playerPosition = player.GetPosition().ToVector2();
            Vector2 myPosition = Entity.GetPosition().ToVector2();
            // The direction is fixed at launch, so the projectile does not home in on the target.
            Vector2 direction = (playerPosition-myPosition).NormalizedWithSanity();
            
            Entity explosive = World.Instantiate(_explosionAsset, Entity.FetchRequiredChild("shoot-point").GetPosition(), Entity.EntityId);

            while (currentProgress < dashDuration)
            {
                currentProgress += Game.DeltaTime;

                // The ease input is elapsed seconds, running from 0 to about 0.5 rather than 0 to
                // 1, so the speed only covers the first half of the curve.
                explosive.SetVelocity(direction * Ease.SmoothInSmoothOut(currentProgress));

                yield return Wait.NextFrame;
            }
            
            // Between shots the beetle waits for an attacked-by message or up to 3 seconds,
            // whichever comes first.
            yield return Wait.ForMessage<Road.Messages.AttackedByMessage>(3);

            yield return Wait.ForSeconds(Game.Random.NextFloat(0.1f, 0.3f));
        }
    }  

}
