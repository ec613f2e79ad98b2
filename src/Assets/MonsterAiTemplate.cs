using Bang.Components;
using Murder.Assets;
using System.Numerics;
using Murder.Attributes;
using Road.StateMachines.AiStates;

namespace Road.Assets
{
    /// <summary>
    /// Template that's used in runtime for all monsters
    /// </summary>
    public class MonsterAiTemplate : GameAsset
    {
        /// <summary>
        /// Starts at 0, while FearChance starts at 1 and the editor keeps it between 0 and 1.
        /// </summary>
        public float Courage = 0f;

        [Slider(0, 1)]
        public float FearChance = 1;
        /// <summary>
        /// Every state, trigger and finder is optional, and null means the template sets none for
        /// that step.
        /// </summary>
        public IAiSimpleState? IdleState;
        public IAiSimpleState? IdleExit;
        public IAiTargetedState? ChaseState;
        public IAiStateBase? AttackState;
        public IAiTargetedState? FleeState;
        public IAiSimpleState? StunState;
        public IAiFinder? FleeCondition;
        public IAiTrigger? InTargetRange;

        /// <summary>
        /// While you're running away, will it stop running away once you get too far away from the creature?
        /// </summary>
        public IAiTrigger? KeepChasing;

        /// <summary>
        /// Will find one to two random entities
        /// </summary>
        public IAiFinder? FindTarget = null;
        
        /// <summary>
        /// Will let the monster choose a new target and potentially attack others
        /// </summary>
        public IAiFinder? ChangeTarget = null;

        public override char Icon => '\uF6E2';
        /// <summary>
        /// The folder name is spelled "Mosters"; renaming it moves these assets to another editor
        /// folder.
        /// </summary>
        public override string EditorFolder => "#" + Icon + "Mosters";
    }
}
