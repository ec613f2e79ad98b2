/*
 * Declares the serialized settings and enter/exit hooks of two close-combat targeted AI states.
 * One can destroy its own entity after attacking, and the other carries a knockback strength. Each
 * state clears the "attack_back" and "attack_swing" animation overloads on entering, so it starts
 * without either one set. Both exit hooks do nothing.
 */
using System;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using N = System.Numerics;
using Road.Components;
using Road.Messages;
using Road.Services;
using Murder.Core;
using Road.Components.Damage;
using Road.Components.Player;

using Point = Murder.Core.Geometry.Point;
using Vector2 = System.Numerics.Vector2;

namespace Road.StateMachines.AiStates
{
    /// <summary>
    /// Attack the target for close combat.
    /// </summary>
    public readonly partial struct AttackTarget : IAiTargetedState
    {
        /// <summary>
        /// Damage visualization
        /// </summary>
        [Bang.Serialize, GameAssetId(typeof(PrefabAsset))]
        private readonly Guid _damageArea;

        /// <summary>
        /// Editor-set switch, false by default.
        /// </summary>
        [Bang.Serialize]
        public readonly bool _destroySelfAfterAttacking;

        [Bang.Serialize]
        private readonly Point _offset;

        /// <summary>
        /// True by default, and set only by the constructor below.
        /// </summary>
        [Bang.Serialize]
        private readonly bool _useFacing;

        /// <summary>
        /// Running this constructor gives the fields these defaults, including _useFacing true. A
        /// default(AttackTarget) would leave every field zeroed and _useFacing false.
        /// </summary>
        public AttackTarget()
        {
            _damageArea = Guid.Empty;
            _destroySelfAfterAttacking = false;
            _offset = Point.Zero;
            _useFacing = true;
        }

        public void EnterState(World world, Entity entity)
        {
            // Overloads are removed by their string id, so only overloads registered under exactly
            // these names are affected.
            AgentServices.RemoveAnimationOverloadWithId(entity, "attack_back");
            AgentServices.RemoveAnimationOverloadWithId(entity, "attack_swing");
        }

        public void ExitState(World world, Entity entity)
        { }
    }

    public readonly partial struct AttackTargetAndReveal : IAiTargetedState
    {
        /// <summary>
        /// Damage visualization
        /// </summary>
        [Bang.Serialize, GameAssetId(typeof(PrefabAsset))]
        private readonly Guid _damageArea;

        [Bang.Serialize]
        private readonly float _knockback;

        [Bang.Serialize]
        private readonly Point _offset;

        [Bang.Serialize]
        private readonly bool _useFacing;

        /// <summary>
        /// Same defaults as AttackTarget, with zero knockback.
        /// </summary>
        public AttackTargetAndReveal()
        {
            _damageArea = Guid.Empty;
            _knockback = 0;
            _offset = Point.Zero;
            _useFacing = true;
        }

        public void EnterState(World world, Entity entity)
        {
            // Same overload cleanup as AttackTarget, so both states start from the same animation
            // state.
            AgentServices.RemoveAnimationOverloadWithId(entity, "attack_back");
            AgentServices.RemoveAnimationOverloadWithId(entity, "attack_swing");
        }

        public void ExitState(World world, Entity entity)
        { }
    }
}
