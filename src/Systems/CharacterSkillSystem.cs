/*
 * Turns the player's button presses into dashes, sword swings and pocket-item skills. Only presses
 * count, and each one reads the save for cooldowns, stamina and the skill equipped in the matching
 * slot. Dash is handled on its own; Attack and UseItem map to a slot. A sword swing goes to an
 * existing "Sword" child when there is one, and a pocket skill that is already out is put away
 * instead of cast again. Otherwise the skill's prefab is spawned through CreateSkill, which takes
 * its position, facing, owner and faction from the player, and SetSkill tags it with its slot.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.Systems
{
    [Filter(ContextAccessorKind.Read, typeof(PlayerComponent), typeof(PositionComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(Murder.Components.DisableAgentComponent), typeof(StopSkillsComponent), typeof(StunComponent))]
    [Messager(typeof(AgentInputMessage))]
    internal partial class CharacterSkillSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            AgentInputMessage input = (AgentInputMessage)message;
            // Held or released buttons are ignored, so holding a button fires its action once.
            if (input.InputStyle != InputStyle.Press)
            {
                return;
            }

            RoadSaveData save = SaveServices.GetOrCreateSave();

            // Dash pushes the player along the movement axis, else where it faces, as the library says (DashSystem).
            if (input.Button == Core.Input.InputButtons.Dash)
            {
                // Both checks must pass; the cooldown then runs for exactly the dash duration, so
                // a new dash is possible once the current one ends.
                if (SkillServices.CanDash(save, entity) && save.DashCooldown.Available)
                {
                    RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
                    Vector2 move = Game.Input.GetAxis(Core.Input.InputAxis.Movement).Value;
                    // The movement axis is normalized so that a diagonal input dashes at the same
                    // speed as a straight one. With no input, the facing direction is used.
                    Vector2 direction = move.HasValue() ? move.Normalized() : entity.GetFacing().Direction.ToVector();
                    entity.SetDashing(library.DashSpeed, Game.FixedNow, Game.FixedNow + library.DashDuration, direction);
                    save.DashCooldown.StartCooldown(library.DashDuration);
                }
                return;
            }

            // Attack swings the sword; using an item casts the pocket skill.
            (Core.Inventory.EquipmentSlot slot, StopSelectedFlags stop) = input.Button switch
            {
                Core.Input.InputButtons.Attack => (Core.Inventory.EquipmentSlot.Sword, StopSelectedFlags.Sword),
                Core.Input.InputButtons.UseItem => (Core.Inventory.EquipmentSlot.Pocket_Hands, StopSelectedFlags.Pocket),
                _ => (Core.Inventory.EquipmentSlot.None, StopSelectedFlags.None)
            };

            // Any button other than Attack or UseItem maps to None and stops here. A stop flag on
            // the player blocks that slot only, so a blocked sword still leaves the pocket skill
            // usable.
            if (slot == Core.Inventory.EquipmentSlot.None || entity.HasStopSelectedSkillOf(stop))
            {
                return;
            }

            // An empty slot, or one holding something other than a CharacterSkill, does nothing.
            if (save.TryGetSkillAt(slot) is not Core.Skills.CharacterSkill skill)
            {
                return;
            }

            // The player's "Sword" child swings on an interact, once a sword is equipped.
            if (slot == Core.Inventory.EquipmentSlot.Sword && entity.TryFetchChild("Sword") is Entity sword)
            {
                // When the child exists, no sword prefab is spawned and no stamina or trigger
                // check runs.
                sword.SendInteractMessage();
                return;
            }

            // A second press puts away a pocket skill that is already out.
            if (slot == Core.Inventory.EquipmentSlot.Pocket_Hands && SkillServices.TryFindSkillEntity(world, slot) is Entity current)
            {
                // This makes UseItem a toggle: the first press casts the skill, the second press
                // destroys it.
                current.SendSkillCastMessage(SkillCastState.DeactivateAndDestroy);
                return;
            }

            // A skill needs stamina only if its SkillInfo holds a Stamina entry; the slot's own
            // trigger flag from the save is checked after that.
            if (!CanTriggerSkill(save, slot, skill.SkillInfo.ContainsKey(Core.Skills.SkillInfoId.Stamina)))
            {
                return;
            }

            Entity? created = CreateSkill(world, entity, skill, slot);
            if (slot == Core.Inventory.EquipmentSlot.Pocket_Hands && created is not null)
            {
                // Only pocket skills get an explicit Activate message. A sword skill starts from
                // its prefab alone.
                created.SendSkillCastMessage(SkillCastState.Activate);
                // The item is used: its prompt goes.
                SaveServices.CompleteTutorial(Core.Blackboards.Tutorial.UseItem);
            }
        }

        public static Entity? CreateSkill(World world, Entity player, Core.Skills.CharacterSkill skill, Core.Inventory.EquipmentSlot slot)
        {
            // Returns null for an entity without PlayerComponent or an inactive player; the caller
            // then skips activation and leaves the tutorial open.
            if (!player.HasPlayer() || !player.IsActive)
            {
                return null;
            }

            var e = Game.Data.GetAsset<PrefabAsset>(skill.Guid).CreateAndFetch(world);
            e.SetGlobalPosition(player.GetGlobalPosition());

            if (player.TryGetFacing() is Murder.Components.FacingComponent facing)
            {
                // The facing is copied only if the player has one, so the skill otherwise keeps
                // the prefab's default.
                e.SetFacing(facing);
            }
            e.SetOwner(player.EntityId);
            // Owner and faction let the spawned skill be traced back to the player and grouped
            // with the player's side.
            e.SetFaction(player.GetFaction());

            SetSkill(e, skill, slot);

            return e;
        }

        public static bool SetSkill(Entity e, Core.Skills.CharacterSkill skill, Core.Inventory.EquipmentSlot slot)
        {
            // SkillInfo is set for every slot, even one that returns false below.
            e.SetSkill(skill.SkillInfo);

            switch (slot)
            {
                case Core.Inventory.EquipmentSlot.Sword:
                    e.SetSwordSkill();
                    return true;

                case Core.Inventory.EquipmentSlot.Pocket_Hands:
                    e.SetPocketSkill();
                    return true;

                default:
                    break;
            }

            // Returns true only for the Sword and Pocket_Hands slots, after adding that slot's
            // marker.
            return false;
        }

        public bool CanTriggerSkill(RoadSaveData save, Core.Inventory.EquipmentSlot slot, bool requiresStamina)
        {
            // Zero or negative stamina blocks stamina skills. For example, Stamina 0 with a
            // Stamina entry returns false; Stamina 1 moves on to the slot check.
            if (requiresStamina && save.Stamina <= 0)
            {
                return false;
            }

            return slot switch
            {
                Core.Inventory.EquipmentSlot.Sword => save.CanTriggerSword,
                Core.Inventory.EquipmentSlot.Pocket_Hands => save.CanTriggerPocketSkill,
                _ => true
            };
        }
    }
}
