using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Physics;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines;

public partial class DisassembleBlueprintStateMachine
{
	/// <summary>
	/// Takes the chosen piece apart: it is removed from the world (and from the save's record of
	/// it) and the items it is made of drop where it stood, towards the player.
	/// </summary>
	private IEnumerator<Wait> DisassembleTarget(NodeInfo<Entity> target, DisassemblableComponent disassemblable, RoadSaveData save)
	{
		Entity entity = target.EntityInfo;
		Vector2 from = entity.GetGlobalPosition();
		Vector2 to = World.TryGetUniqueEntityPlayer()?.GetGlobalPosition() ?? from;

		entity.SendAnimationEventMessage("disassemble");
		yield return Wait.NextFrame;

		save.RecordRemovedEntityFromWorld(World, entity);
		entity.Destroy();

		foreach (ItemStack stack in disassemblable.Items)
		{
			if (stack.Item.TryAsset is not ItemAsset item)
			{
				continue;
			}

			for (int i = 0; i < stack.Quantity; i++)
			{
				ItemServices.Drop(World, from, to, item);
				yield return Wait.ForSeconds(0.05f);
			}
		}
	}
}
