/*
 * Shield skill that equips after a short pickup. Because WaitBeforeEquip is true, the base Equip
 * state runs BeforeEquipImpl. That routine freezes the scene while keeping equipped skills and
 * allowing damage, makes the player stunnable, plays the pickup animation, and waits about 0.24
 * seconds or until a stun. A stun cancels by switching to Unequip; otherwise DoEquip applies the
 * shield sprite, frontal shield and strafing, with flags that unequip on interaction or attack.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Services;


namespace Road.StateMachines

{
    [EventMessages("equip", "unequip")]
    public class ShieldSkill : EquippableSkillStateMachine
    {

        // == Abilities ==
        protected override bool WaitBeforeEquip => true;
        protected override IEnumerator<Wait> BeforeEquipImpl(Entity player)
        {
            using var _ = new FreezeForCutscene(World,
                FreezeForCutsceneFlags.KeepEquippedSkills | FreezeForCutsceneFlags.AllowDamage
            );
            player.SetCanBeStunned();
            var @overload = LibraryServices.TryGetAnimation(PlayerAnimation.Shield);
            EntityServices.PlayAnimationOverload(player, "pickup", customSprite: @overload);
            // Deadline in game time: if the pickup starts at Game.Now 10.0, the loop ends once
            // Game.Now passes 10.24, or earlier on a stun.
            var waitFrames = Game.Now + 0.24f;
            while (Game.Now <= waitFrames && !player.HasStun())
            { 
                yield return Wait.NextFrame;
            }
            
            // The player is stunnable only during the pickup window, and that is removed before
            // either outcome.
            player.RemoveCanBeStunned();
            if(player.HasStun())
            {
                // Unequip if stunt -- otherwise it'll go back to equipping while stunned wonky
                SwitchState(Unequip);
                yield return Wait.Stop;
            }
            DoEquip(player);
        }
        protected override void EquipImpl(Entity player)
        {
            var spriteComponent = PlayerServices.GetPlayerSpriteComponent(PlayerAnimation.Shield);
            player.SetAgentSprite(spriteComponent);
            player.SetFrontalShield();
            player.SetStrafing();
            // This is just a tell for our friend the [repair person]
            Entity.SendAnimationEventMessage("equip");
            player.SetSkillEquipped(new SkillEquippedComponent(SkillEquippedFlags.UnequipOnInteractWithRange | SkillEquippedFlags.UnequipOnAttack,
                StopSelectedFlags.Sword | StopSelectedFlags.Dash | StopSelectedFlags.Sit));
        }
        protected override void UnequipImpl(Entity player)
        {
            var spriteComponent = PlayerServices.GetPlayerSpriteComponent(PlayerAnimation.Idle);
            player.SetAgentSprite(spriteComponent);
            player.SetSquish(Murder.Utilities.EaseKind.CircOut, Game.Now, time: 0.2f, intensity: 0.12f);
            player.RemoveStrafing();
            player.RemoveFrontalShield();
            player.RemoveSkillEquipped();
            // This is just a tell for our friend the [repair person]
            Entity.SendAnimationEventMessage("unequip");
        }
    }
}
