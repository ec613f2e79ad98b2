/*
 * Drives a shielded melee enemy as a coroutine state machine. It idles until it sees an enemy of
 * another faction, then chases it with A* pathfinding or backs away for a random time, lunges with
 * an attack animation, and returns to Idle. The states share the target id in _target, the
 * _attackComplete flag that OnMessage raises, and _seenPlayer, which makes the spawn event fire
 * once per sighting. While the knight is alive, a child named Shield is moved around the body
 * every frame. Fatal damage jumps to Death from any state; Death spins and shrinks the shield
 * until the die animation ends, then destroys the entity.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines
{
	public class MonsterKnight : StateMachine
	{
		/// <summary>
		/// Set when fatal damage arrives, just before the switch to Death.
		/// </summary>
		public bool _dead;
		
		protected override bool PersistStateOnSave => false;

		/// <summary>
		/// Set to 64 units. Idle searches within twice this (128). Chase attacks inside it and
		/// gives up beyond four times it (256).
		/// </summary>
		private readonly float _attackRange = 16 * 4f;
		/// <summary>
		/// Raised by any AnimationCompleteMessage. Attack clears it after starting its animation
		/// and polls it each frame.
		/// </summary>
		private bool _attackComplete;
		private int _target;
		/// <summary>
		/// Cleared whenever Idle finds no enemy, so the spawn event fires again on the next
		/// sighting.
		/// </summary>
		private bool _seenPlayer = false;
		
		public MonsterKnight()
		{
			State(Idle);
		}
		
		protected override void OnMessage(IMessage message)
		{
			switch (message)
			{
				// Every completed animation sets the flag, not just the attack. This is why Attack
				// resets it after starting the attack overload.
				case AnimationCompleteMessage:
                    _attackComplete = true;
                    break;
				// A hit on the shield plays its shine overload and flashes it for 0.1 seconds.
				case HitShieldMessage hsm:
					var shield =  Entity.TryFetchChild("Shield");
					if (shield != null)
					{
						shield.SetAnimationOverload("shine", false);
						shield.SetFlashSprite(Game.Now + 0.1f);
					}
					break;
				case AnimationEventMessage aem:
				{
					// The attack animation emits "swing". Damage1 is placed 16 units ahead along
					// the facing and Damage2 16 units beyond that. For example, facing Right from
					// (100,50) gives (116,50) and (132,50). Both hitboxes take the knight's
					// faction.
					if (aem.Event == "swing")
					{
						var damage1 = Entity.TryFetchChild("Damage1");
						var damage2 = Entity.TryFetchChild("Damage2");
                        
						// If either hitbox child is missing, the error is logged and neither one
						// is activated.
						if (damage1 == null || damage2 == null)
						{
							GameLogger.Error("Couldn't find Damage child for Knight");
							break;
						}
						else if (damage1 != null && damage2 != null)
						{
                            var facing = Entity.GetFacing();
							var delta = DirectionHelper.ToVector(facing.Direction);
							var damagePosition = Entity.GetGlobalPosition() + delta * 16;

                            damage1.Activate();
							damage1.SetGlobalPosition(damagePosition);
                            damage1.SetFaction(Entity.GetFaction());

                            damage2.Activate();
                            damage2.SetGlobalPosition(damagePosition + delta * 16);
                            damage2.SetFaction(Entity.GetFaction());

                            // The effect sits 8 units above the first hitbox and is destroyed when
                            // its animation completes. A missing effect is only logged, after the
                            // hitboxes are already active.
                            var fx = Entity.TryFetchChild("DamageFx");
							if (fx == null)
							{
								GameLogger.Error("Couldn't find DamageFx child for Knight");
								break;
							}

							fx.Activate();
							fx.SetGlobalPosition(damagePosition + new Vector2(0, -8));
							fx.SetFacing(facing);
							fx.SetAnimationStarted(Game.Now);
							fx.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Destroy);
						}
					}

					break;
				}
				// Fatal damage interrupts whatever state is running.
				case FatalDamageMessage fatal:
					_dead = true;
					Transition(Death);
					break;
			}
		}
		
		/// <summary>
		/// Re-enables the shield on the Health child, which Attack disables. Each frame it looks
		/// for the nearest visible enemy within 128 units.
		/// </summary>
		private IEnumerator<Wait> Idle()
		{
			var health = Entity.TryFetchChild("Health");
			health?.RemoveDisableShield();
			
			var faction = Entity.GetFaction().Faction;

			while (true)
			{
				var distance = _attackRange;
				var foundEnemy = AiServices.TryFindNearestWithSight(
					World,
					Entity.GetGlobalPosition(),
					_attackRange * 2,
					AiServices.FilterEnemies(World, faction),
					16 * 4);
				
				if (foundEnemy != null)
				{
					_target = foundEnemy.EntityId;
					var origin = Entity.GetGlobalPosition();
					var target = foundEnemy.GetGlobalPosition();
					var diff = target - origin;
					var distanceSq = diff.Length();

					if (!_seenPlayer)
					{
						_seenPlayer = true;
						Entity.SendAnimationEventMessage("spawn");
					}
					
					// Beyond 64 units the knight chases; within 64 it first backs off in
					// GetDistance.
					if (distanceSq > distance)
					{
						yield return GoTo(Chase);
					}
					else
					{					
						yield return GoTo(GetDistance);						
					}

				}
				else
				{
					_seenPlayer = false;
				}
				yield return Wait.NextFrame;
			}	
		}
		
		/// <summary>
		/// Keeps the target at a distance for a random 1 to 2.5 seconds, then chases. The keep-away
		/// radius is 64 times a random 0.8 to 1.8, so 51.2 to 115.2 units. Inside that radius it
		/// pushes directly away; outside it, the impulse is zeroed. The target is fetched once, so
		/// if it is lost the loop just waits out the timer.
		/// </summary>
		private IEnumerator<Wait> GetDistance()
		{
			var health = Entity.TryFetchChild("Health");
			health?.RemoveDisableShield();
			
			Entity? target = World.TryGetEntity(_target);
			var maxWait = Game.Now + Game.Random.NextFloat(1f, 2.5f);
			var range = Game.Random.NextFloat(0.8f, 1.8f);
            while (maxWait > Game.Now)
			{
				if (target != null && target.IsActive)
				{
					Vector2 origin = Entity.GetGlobalPosition();
					Vector2 delta = target.GetGlobalPosition() - origin;
					var distance = delta.Length();
					if (distance < _attackRange * range)
					{
						Entity.SetAgentImpulse(-delta.Normalized());
						UpdateShieldPosition(delta.Normalized());
					}
					else
					{
						Entity.SetAgentImpulse(Vector2.Zero);
					}

					Entity.SetFacing(DirectionHelper.FromVector(delta));
				}
			
				// Re-aims the shield and facing at the target every frame, whether or not it is
				// retreating.
				if (target != null && target.IsActive)
				{
					Vector2 origin = Entity.GetGlobalPosition();
					Vector2 delta = target.GetGlobalPosition() - origin;
					UpdateShieldPosition(delta.Normalized());
					Entity.SetFacing(DirectionHelper.FromVector(delta));
				}
                
	
                yield return Wait.NextFrame;
			}
            
            yield return GoTo(Chase);
		}

		/// <summary>
		/// Gives an initial impulse toward the target, then requests an A* path to the target's
		/// current point every frame. Distances here use integer Points.
		/// </summary>
		private IEnumerator<Wait> Chase()
		{
			Entity? target = World.TryGetEntity(_target);
            
			if (target != null)
			{
				Vector2 origin = Entity.GetGlobalPosition();
				Vector2 delta = target.GetGlobalPosition() - origin;
				Entity.SetFacing(DirectionHelper.FromVector(delta));
				Entity.SetAgentImpulse(delta.Normalized());
			}

			while (true)
			{
				if (target != null && target.IsActive)
				{
					Point origin = Entity.GetGlobalPosition().ToPoint();
					Point targetCurrentPosition = target.GetGlobalPosition().ToPoint();

					Entity.SetPathfind(targetCurrentPosition, PathfindAlgorithmKind.Astar);

					Vector2 targetDelta = (targetCurrentPosition - origin).ToVector2().Normalized();
					UpdateShieldPosition(targetDelta);

					float distanceSq = (origin - targetCurrentPosition).LengthSquared();

					// Under 64 units it attacks; over 256 units or with the target lost, it
					// returns to Idle.
					if (distanceSq < _attackRange * _attackRange)
					{
						yield return GoTo(Attack);
					}
					else if (distanceSq > _attackRange * _attackRange * 4 * 4)
					{
						yield return GoTo(Idle);
					}
				}
				else
				{
					yield return GoTo(Idle);
				}

				yield return Wait.NextFrame;
			}
		}

		/// <summary>
		/// Lunges at the target: pathing stops, the agent is disabled, and velocity is set to 300
		/// toward the target with friction 0.2. The Health child's shield is disabled until
		/// recovery. With no active target it goes straight to Idle.
		/// </summary>
		private IEnumerator<Wait> Attack()
		{
            Entity.RemoveMoveTo();
            Entity? target = World.TryGetEntity(_target);

			if (target != null && target.IsActive)
			{
				var origin = Entity.GetGlobalPosition();
				var targetEntity = target.GetGlobalPosition();

				Vector2 targetDelta = (targetEntity - origin).Normalized();
				Direction facing = DirectionHelper.FromVector(targetDelta);
				Entity.SetFacing(facing);
				Entity.SetAnimationOverload("attack", false);
				Entity.SetDisableAgent();
				Entity.SetVelocity(targetDelta * 300f);
				Entity.SetFriction(0.2f);
				
				var health = Entity.TryFetchChild("Health");
				health?.SetDisableShield();
				
				_attackComplete = false;
				
				while (true)
				{
					var shield = Entity.TryFetchChild("Shield");
					if (shield != null)
					{
						Vector2 shieldCenter;
						// The shield rest point depends on facing. It lies halfway between the
						// target direction and a fixed vector, scaled by (10,9) and raised 17. For
						// example, facing Right with delta (1,0): the lerp gives (0.5,-0.6),
						// scaling gives (5,-5.4), and raising gives (5,-22.4). Any other facing
						// throws.
						switch (facing){
							case Direction.Right:
							case Direction.Left:
								shieldCenter = Vector2.Lerp(targetDelta, new Vector2(0, -1.2f), 0.5f) * new Vector2(10, 9) + new Vector2(0, -17);
								break;
							case Direction.DownRight:
							case Direction.Down:
							case Direction.DownLeft:
								shieldCenter = Vector2.Lerp(targetDelta, new Vector2(1, -2.0f), 0.5f) * new Vector2(10, 9) + new Vector2(0, -17);
								break;
							case Direction.UpLeft:
								shieldCenter = Vector2.Lerp(targetDelta, new Vector2(1, -1f), 0.5f) * new Vector2(10, 9) + new Vector2(0, -17);
								break;
							case Direction.Up:
							case Direction.UpRight:
								shieldCenter = Vector2.Lerp(targetDelta, new Vector2(-1, 0.2f), 0.5f) * new Vector2(10, 9) + new Vector2(0, -17);
								break;
							default:
								throw new Exception("Invalid direction");
						}

						var shieldPos = shield.GetPosition().ToVector2().Approach(shieldCenter, 0.1f);
						// When the rest point is above the origin, the shield is lifted a further
						// 2 units on each frame it is set.
						shield.SetPosition(shieldPos.X, shieldPos.Y + (shieldCenter.Y < 0 ? -2 : 0));
						// Facing comes from the shield's own local position, not from the target
						// direction.
						shield.SetFacing(DirectionHelper.FromVector(shieldPos));
					}
					
					if (_attackComplete)
					{
						break;
					}
					
					yield return Wait.NextFrame;
				}

				// After the swing completes: a 0.4 second pause, a shine, then 0.5 seconds of slow
				// shield drift. Only then are the shield and agent restored.
				yield return Wait.ForSeconds(0.4f);

				var shield2 = Entity.TryFetchChild("Shield");
				if (shield2 != null)
				{
					shield2.SetAnimationOverload("shine", false);
				}

				var wait = 0.5f;
				while (wait > 0)
				{
					UpdateShieldPosition(targetDelta, 0.25f);

					wait -= Game.DeltaTime;                    
					yield return Wait.NextFrame;
				}

				health = Entity.TryFetchChild("Health");
				health?.RemoveDisableShield();
				
				Entity.RemoveDisableAgent();
			}
			
			yield return GoTo(Idle);
		}
		
		/// <summary>
		/// The rest point is targetDelta scaled by (10,9) and raised 17; for example, delta (0,1)
		/// gives (0,-8). The approach amount is 0.25 times speed, so Attack's 0.25 yields 0.0625.
		/// </summary>
		private void UpdateShieldPosition(System.Numerics.Vector2 targetDelta, float speed = 1)
		{
			var shield = Entity.TryFetchChild("Shield");
			if (shield != null)
			{
				var shieldCenter = targetDelta * new Vector2(10, 9) + new Vector2(0, -17);
				var shieldPos = shield.GetPosition().ToVector2().Approach(shieldCenter, 0.25f * speed);
				shield.SetPosition(shieldPos.X, shieldPos.Y);
				shield.SetFacing(DirectionHelper.FromVector(targetDelta));
			}
		}
		
		/// <summary>
		/// Removes health and movement, then plays the die overload until it completes. The shield
		/// orbits each frame meanwhile: (0,10) rotated by Game.Now*5, its Y stretched by 1.4 and
		/// raised 12. Its scale shrinks by 0.6 per second down to 0, so it vanishes after about
		/// 1.67 seconds.
		/// </summary>
		private IEnumerator<Wait> Death()
		{
			Entity.TryFetchChild("Health")?.Destroy();
			RoadEntityServices.StopMoving(Entity);
			
			Entity.SetAnimationOverload("die", true);
			float size = 1f;
			while(!Entity.HasAnimationComplete())
			{
				var shield = Entity.TryFetchChild("Shield");
				if (shield != null)
				{
					var v = (new Vector2(0, 10)).Rotate(Game.Now * 5);
					var flat = new Vector2(v.X, v.Y * 1.4f - 12);
					shield.SetPosition(flat.X, flat.Y);
					shield.SetFacing(DirectionHelper.FromVector(v.Normalized()));
					shield.SetScale(new Vector2(size, size));

					size = Calculator.Clamp01(size - Game.DeltaTime * 0.6f);
				}

				yield return Wait.NextFrame;
			}

			Entity.Destroy();
			yield return Wait.Stop;
		}
	}
}
