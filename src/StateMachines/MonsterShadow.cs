/*
 * Drives a hidden melee enemy. It waits until an enemy of another faction is found, plays a spawn
 * animation once, then chases, strikes at close range and returns to Idle. The serialized _spawned
 * flag keeps the spawn animation from replaying. _target carries the chosen entity id from Idle to
 * Chase and Attack. OnMessage switches to Stun or Death from any state, and places the Damage
 * hitbox when the attack animation emits "swing".
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Messages;
using Road.Services;
using Point = Murder.Core.Geometry.Point;


namespace Road.StateMachines
{
	[EventMessages("stun", "recover")]
	public class MonsterShadow : EnemyStateMachine
	{
		/// <summary>
		/// Serialized, unlike the running state, so an already spawned shadow is not asked to spawn
		/// again.
		/// </summary>
		[Serialize]
		[HideInEditor]
		private bool _spawned;

		protected override bool PersistStateOnSave => false;

		/// <summary>
		/// At 28 units, this makes the strike band 16 to 28 units. Below 16, Chase backs away
		/// instead.
		/// </summary>
		private readonly float _attackRange = 16 * 1.75f;
		private readonly float _minimumDistance = 16;

		public readonly float StunResistance = 0.5f;
		public readonly float StunDuration = 0.2f;

		public MonsterShadow()
		{
			State(Idle);
		}
		
		protected override void OnMessage(IMessage message)
		{
			switch(message)
			{
				// Stuns only a spawned, living shadow, and only when TryToStun accepts the
				// message's chance and duration.
				case StunMessage sm:
					if (!_dead && _spawned && AiServices.TryToStun(Entity, sm, sm.Chance, sm.Duration))
					{
						Transition(Stun);
					}
					break;
				case AnimationEventMessage aem:
					// The hitbox is placed 16 units ahead along the current facing and given the
					// shadow's faction.
					if (aem.Event == "swing")
					{
						var damage = Entity.TryFetchChild("Damage");
						if (damage == null) break;

						var delta = DirectionHelper.ToVector(Entity.GetFacing().Direction);

						damage.Activate();
						damage.SetGlobalPosition(Entity.GetGlobalPosition() + delta * 16);
						damage.SetFaction(Entity.GetFaction());
					}
					break;
				case FatalDamageMessage fatal:
					_dead = true;
					Transition(Death);
					break;
			}
		}

		private IEnumerator<Wait> Stun()
		{
			// Runs the shared stun routine with a zero vector, then resumes from Idle.
			yield return Wait.ForRoutine(CombatServices.StunState(Entity, Vector2.Zero));
			yield return GoTo(Idle);
		}

		private IEnumerator<Wait> Death()
		{
			// The smoke child is detached, its emission stopped and excluded from saves before the
			// body is destroyed.
			var smoke = Entity.TryFetchChild("Smog-Particles");
			if (smoke != null)
			{
				smoke.Unparent();
				smoke.SetDisableParticleSystem();
				smoke.SetDoNotPersistEntityOnSave();
			}
			
			Entity.TryFetchChild("Health")?.Destroy();
			RoadEntityServices.StopMoving(Entity);
			
		    Entity.SetAnimationOverload("die", true);
			yield return Wait.ForMessage<AnimationCompleteMessage>();

			Entity.Destroy();
			yield return Wait.Stop;
		}
		
		private IEnumerator<Wait> Idle()
		{
			var faction = Entity.GetFaction().Faction;

			while (true)
			{
				var target = SearchForTargetNearby(faction);
				if (target != null)
				{
					int targetId = target.Value;
					
					// We are not spawned yet. Play spawn animation first.
					if (!_spawned)
					{
						// The spawn overload ignores facing but is mirrored when the shadow faces
						// DownLeft.
						var animationOverloadProperties = Murder.Services.AnimationOverloadProperties.IgnoreFacing;
						var facing = Entity.TryGetFacing();
						if (facing != null)
						{
							if (facing.Value.Direction == Direction.DownLeft)
							{
								animationOverloadProperties |= Murder.Services.AnimationOverloadProperties.InvertHorizontal;
							}
						}
						
						Entity.RemoveAlpha();
						EntityServices.PlayAnimationOverload(Entity, "spawn", animationOverloadProperties);
						
						// _spawned is set only after this wait returns, so a stun arriving
						// mid-spawn is rejected.
						yield return Wait.ForMessage<AnimationCompleteMessage>(2);
						_spawned = true;
					}

					_target = targetId;
					yield return GoTo(Chase);
				}

				yield return Wait.NextFrame;
			}	
		}

		private IEnumerator<Wait> Chase()
		{
			// Starting at 0, the first path is requested once Game.Now exceeds 2. After that,
			// paths are requested at most every 2 seconds.
			float timeUntilPath = 0;

			Entity? target = World.TryGetEntity(_target);
			
			while (true)
			{
				if (target != null && target.IsActive)
				{
					System.Numerics.Vector2 origin = Entity.GetGlobalPosition();
					System.Numerics.Vector2 targetCurrentPosition = target.GetGlobalPosition();
					float distance = (origin - targetCurrentPosition).Length();
					// Too close: it pushes away from the target and drops any path so the push is
					// not overridden.
					if (distance < _minimumDistance)
					{
						// Try to move away
						System.Numerics.Vector2 delta = (origin - targetCurrentPosition).NormalizedWithSanity();
						Entity.SetAgentImpulse(delta);

						Entity.RemovePathfind();
						Entity.RemoveMoveTo();
					}
					else if (distance < _attackRange)
					{
						yield return GoTo(Attack);
					}
					else if (Game.Now > timeUntilPath + 2)
					{
						Entity.SetPathfind(targetCurrentPosition, PathfindAlgorithmKind.Astar);
						timeUntilPath = Game.Now;
					}
				}
				else
				{
					Entity.RemovePathfind();
					Entity.RemoveMoveTo();
					// A missing or inactive target clears movement and returns to Idle to search
					// again.
					yield return GoTo(Idle);
				}

				yield return Wait.NextFrame;
			}
		}

		/// <summary>
		/// Clears movement, faces the target, and waits for the attack animation to complete before
		/// returning to Idle. With no active target it returns at once.
		/// </summary>
		private IEnumerator<Wait> Attack()
		{
			Entity.RemoveMoveTo();
			Entity.RemovePathfind();
			
			Entity? target = World.TryGetEntity(_target);

			if (target != null && target.IsActive)
			{
				System.Numerics.Vector2 origin = Entity.GetGlobalPosition();
				System.Numerics.Vector2 targetDelta = (target.GetGlobalPosition() - origin).Normalized();
				
				Entity.SetFacing(DirectionHelper.FromVector(targetDelta));
				EntityServices.PlayAnimationOverload(Entity, "attack");
				yield return Wait.ForMessage<AnimationCompleteMessage>();
			}
            
			yield return GoTo(Idle);
		}
	}
}
