/*
 * Base skill state machine that toggles an equippable skill between two idle states, Equip and
 * Unequip, driven by SkillCastMessage. Activate moves to Equip, which checks CanEquip and then
 * equips at once, or through BeforeEquipImpl when WaitBeforeEquip is set. Deactivate unequips and
 * moves to Unequip, and DeactivateAndDestroy unequips and destroys the entity. The _equipped flag
 * guards the subclass hooks, so EquipImpl and UnequipImpl each run once per change, while the
 * save's skill status is written on every call.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using System.Diagnostics.CodeAnalysis;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;

using Murder.Core.Sounds;
namespace Road.StateMachines
{
    public abstract class EquippableSkillStateMachine : Road.StateMachines.Skills.SkillStateMachine
    {

        #region Implementation

        /// <summary>
        /// True after EquipImpl has run without a matching UnequipImpl; it keeps repeated equip or
        /// unequip calls from reapplying changes to the player.
        /// </summary>
        bool _equipped = false;

        protected abstract void EquipImpl(Entity player);
        protected abstract void UnequipImpl(Entity player);

        protected virtual bool WaitBeforeEquip => false;
        #endregion
        // == Constructor ==
        public EquippableSkillStateMachine()
        {
            State(Unequip);
        }

        protected IEnumerator<Wait> Equip()
        {
            // The player is the entity that owns this skill; when it is missing, the equip steps
            // are skipped but the state still loops.
            Entity? player = World.TryGetEntity(Entity.GetOwner().Owner);

            // Warning
            if (player is not null && !CanEquip(player, out InteractionUiWarningMessage? warning))
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().HarvestError);
                player.SendInteractionUiWarningMessage(warning.Value);
                yield return GoTo(Unequip);
            }
            // With WaitBeforeEquip, the subclass routine decides when DoEquip happens; with no
            // player, nothing is equipped.
            if (WaitBeforeEquip && !_equipped && player is not null)
            {
                yield return Wait.ForRoutine(BeforeEquipImpl(player));
            }
            else if (!WaitBeforeEquip)
            {
                DoEquip(player);
            }
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected IEnumerator<Wait> Unequip()
        {
            Entity? player = World.TryGetEntity(Entity.GetOwner().Owner);
            DoUnequip(player);
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// The save's skill status is set even when nothing is applied, for example when the skill
        /// is already equipped or there is no player.
        /// </summary>
        protected void DoEquip(Entity? player)
        {
            SaveServices.GetOrCreateSave().SetSkillStatus(true);

            if (!_equipped && player is not null)
            {
                EquipImpl(player);
                _equipped = true;
            }
        }
        protected void DoUnequip(Entity? player)
        {
            SaveServices.GetOrCreateSave().SetSkillStatus(false);

            if (_equipped && player is not null)
            {
                UnequipImpl(player);
                _equipped = false;
            }
        }

        protected virtual IEnumerator<Wait> BeforeEquipImpl(Entity player)
        {
            DoEquip(player);
            yield return Wait.NextFrame;
        }

        protected virtual bool CanEquip(Entity player, [NotNullWhen(false)] out InteractionUiWarningMessage? warning)
        {
            warning = null;
            return true;
        }

        protected override void OnMessage(IMessage message)
        {
            base.OnMessage(message);
            if (message is not SkillCastMessage { State: var state }) {
                return;
            }

            Entity? player = World.TryGetEntity(Entity.GetOwner().Owner);

            // unpauses the state machine!
            if (state == SkillCastState.Activate)
            {
                Transition(Equip);
            }
            if (state == SkillCastState.Deactivate)
            {
                // Unequips right away, before switching; the later DoUnequip in the Unequip state
                // then finds _equipped false and only rewrites the save status.
                DoUnequip(player);
                Transition(Unequip);
            }
            if (state == SkillCastState.DeactivateAndDestroy)
            {
                DoUnequip(player);
                Entity.Destroy();
            }
        }
    }
}
