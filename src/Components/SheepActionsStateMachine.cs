using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Messages;
using Murder.Utilities;
using Road.Assets;
using Road.Messages;
using Road.Services;
using System.Collections;

namespace Road.Components;

/// <summary>
/// Sheep behaviour: waits in Idle and switches wool sprites when harvested.
/// </summary>
public class SheepActionsStateMachine : StateMachine
{
    public readonly AssetRef<ItemAsset> Wool;

    [GameAssetId<SpriteAsset>]
    public readonly Guid NoFurSprite = Guid.Empty;
    [GameAssetId<SpriteAsset>]
    public readonly Guid FurSprite = Guid.Empty;

    public SheepActionsStateMachine()
    {
        // Idle starts every sheep, and GetFur is entered only by code outside this class.
        State(Idle);
    }

    protected IEnumerator<Wait> Idle()
    {
        while (true)
        {
            yield return Wait.ForMessage<InteractMessage>();
        }
    }

    protected IEnumerator<Wait> GetFur()
    {
        if (SetFur(true) is null)
        {
            yield break;
        }

        yield return GoTo(Idle);
    }

    /// <summary>
    /// Shearing: the parent shows the sheep without fur, has no resources until the fur grows back,
    /// and the wool drops at the player.
    /// </summary>
    protected IEnumerator<Wait> LoseFur()
    {
        if (SetFur(false) is not Entity parent)
        {
            yield break;
        }

        if (Wool.TryAsset is ItemAsset wool)
        {
            System.Numerics.Vector2 to = World.TryGetUniqueEntityPlayer()?.GetGlobalPosition() ?? parent.GetGlobalPosition();
            ItemServices.DropItem(World, parent.GetGlobalPosition(), to, wool);
        }

        yield return GoTo(Idle);
    }

    /// <summary>
    /// Shows the parent with or without fur and marks whether it has resources; null, with an error, when the sheep
    /// has no parent (sprite and resources live on the parent entity).
    /// </summary>
    private Entity? SetFur(bool fur)
    {
        var parent = Entity.TryFetchParent();
        if (parent == null)
        {
            Murder.Diagnostics.GameLogger.Error($"Unable to fetch sheep parent?");
            return null;
        }

        var agentSprite = parent.GetAgentSprite();
        agentSprite.AnimationGuid = fur ? FurSprite : NoFurSprite;
        parent.SetAgentSprite(agentSprite);
        parent.SetResources(fur);
        return parent;
    }

    /// <summary>
    /// A harvest message always moves the sheep to LoseFur, whatever state it is in.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        if (message is HarvestMessage harvestMessage)
        {
            SwitchState(LoseFur);
        }
    }
}
