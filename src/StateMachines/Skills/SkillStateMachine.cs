/*
 * Provides the base for skill state machines and one melee skill. StartCooldown asks the virtual
 * GetCurrentCooldown for a duration and starts either the sword or the pocket tracker in the save,
 * chosen by IsSword. Destroying the state machine also destroys its entity. SwordAttack freezes
 * its owner for 0.1 s, then spawns the attack prefab ahead of the owner with the owner's faction
 * and the skill's damage. Its combo counter picks an alternate animation for the closing swing.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;
using Road.Core.Skills;
using Road.Messages;
using Road.Services;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using System;

namespace Road.StateMachines.Skills
{
    [DoNotPersistEntityOnSave]
    public abstract class SkillStateMachine : StateMachine
    {
        /// <summary>
        /// Chooses which save tracker StartCooldown drives: the sword tracker when true, the pocket
        /// tracker otherwise.
        /// </summary>
        public virtual bool IsSword => false;
        
        /// <summary>
        /// This is called by some skills to retrieve the cooldown time.
        /// </summary>
        public virtual float GetCurrentCooldown(SkillComponent info) => info.GetFloat(SkillInfoId.Cooldown);
        
        protected void StartCooldown(float multiplier = 1f)
        {
            // Without an owner component, or when the owner entity no longer exists, no cooldown
            // starts.
            if (Entity.TryGetOwner() is not OwnerComponent owner || World.TryGetEntity(owner.Owner) is null)
                return;

            var save = SaveServices.GetOrCreateSave();

            SkillComponent info = Entity.GetSkill();
            // Overrides that mutate combo state are called exactly once per StartCooldown, so
            // calling it again would advance the combo twice.
            float cooldown = GetCurrentCooldown(info) * multiplier;
            if (IsSword)
                save.SwordCooldown.StartCooldown(cooldown);
            else
                save.PocketCooldown.StartCooldown(cooldown);
        }

        public override void OnDestroyed()
        {
            base.OnDestroyed();
            Entity.Destroy();
        }
    }

    public class SwordAttack : SkillStateMachine
    {
        public override bool IsSword => true;

        [GameAssetId(typeof(PrefabAsset), dataEditor: false)]
        public readonly Guid Attack;

        public SwordAttack()
        {
            State(Start);
        }

        public override float GetCurrentCooldown(SkillComponent info)
        {
            var tracker = SaveServices.GetOrCreateSave().SwordCooldown;
            float cooldownAmount = info.GetFloat(SkillInfoId.Cooldown);
            float bulletCount = info.GetFloat(SkillInfoId.Count);

            // Small timer buffer to reset
            if (tracker.AvailableAt + cooldownAmount / 2 - Game.Now <= 0)
                tracker.ComboIndex = 0;

            float comboIndex = tracker.ComboIndex;
            if (comboIndex < bulletCount - 1)
            {
                tracker.ComboIndex = comboIndex + 1;
                return info.GetFloat(SkillInfoId.CooldownFast);
            }
            else
            {
                tracker.ComboIndex = 0;
                return info.GetFloat(SkillInfoId.Cooldown);
            }
        }

        private IEnumerator<Wait> Start()
        {
            StartCooldown();

            SkillComponent info = Entity.GetSkill();

            // Get the entity that owns this skill
            Entity? owner = World.TryGetEntity(Entity.GetOwner().Owner);
            if (owner is not null)
            {
                // Disable agent behavior to stop following.
                owner.RemoveVelocity();
                // The agent is re-enabled after 0.1 s, before the destroyed check, so an owner
                // that survives is never left disabled.
                owner.AddDisableAgent();

                yield return Wait.ForSeconds(0.1f);
                owner.RemoveDisableAgent();

                if (owner.IsDestroyed)
                {
                    Entity.Destroy();
                    yield break;
                }

                var prefab = Game.Data.GetAsset<PrefabAsset>(Attack);
                var facing = owner.GetFacing();

                Entity attack = prefab.CreateAndFetch(World);
                // Spawns 12 units ahead along the owner's facing.
                attack.SetGlobalPosition(owner.GetGlobalPosition() + facing.Direction.ToVector() * 12);
                attack.SetFacing(facing);
                attack.SetFaction(owner.GetFaction());
                int damage = info.GetInt(SkillInfoId.Damage);
                attack.SetDamageDealer(new DamageDealerComponent(new Core.DamageInfo(damage, 0f, 0f), 2, RemoveStyle.None));

                // Play specific animation if they are doing the second atack.
                if (info.GetFloat(SkillInfoId.Count) > 1 && SaveServices.GetOrCreateSave().SwordCooldown.ComboIndex == 0)
                {
                    attack.PlaySpriteAnimation("attack_back");
                }
            }
            
            // Runs whether or not the owner existed, so the skill entity never outlives one swing.
            Entity.Destroy();
        }
    }
}
