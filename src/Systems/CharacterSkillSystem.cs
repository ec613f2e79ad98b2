using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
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
        public static Entity? CreateSkill(World world, Entity player, Core.Skills.CharacterSkill skill, Core.Inventory.EquipmentSlot slot)
        {
            if (!player.HasPlayer() || !player.IsActive)
            {
                return null;
            }

            var e = Game.Data.GetAsset<PrefabAsset>(skill.Guid).CreateAndFetch(world);
            e.SetGlobalPosition(player.GetGlobalPosition());

            if (player.TryGetFacing() is Murder.Components.FacingComponent facing)
            {
                e.SetFacing(facing);
            }
            e.SetOwner(player.EntityId);
            e.SetFaction(player.GetFaction());

            SetSkill(e, skill, slot);

            return e;
        }

        public static bool SetSkill(Entity e, Core.Skills.CharacterSkill skill, Core.Inventory.EquipmentSlot slot)
        {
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

            return false;
        }

        public bool CanTriggerSkill(RoadSaveData save, Core.Inventory.EquipmentSlot slot, bool requiresStamina)
        {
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
