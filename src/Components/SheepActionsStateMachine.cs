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
        // Sprite and resources live on the parent entity, so the state stops if there is none.
        var parent = Entity.TryFetchParent();
        if (parent == null)
        {
            Murder.Diagnostics.GameLogger.Error($"Unable to fetch sheep parent?");
            yield break;
        }

        var agentSprite = parent.GetAgentSprite();
        agentSprite.AnimationGuid = FurSprite;
        parent.SetAgentSprite(agentSprite);
        // Marks the parent as having resources again once the fur sprite is set.
        parent.SetResources(true);

        yield return GoTo(Idle);
    }

    /// <summary>
    /// Shearing: the parent shows the sheep without fur, has no resources until the fur grows back,
    /// and the wool drops at the player.
    /// </summary>
    protected IEnumerator<Wait> LoseFur()
    {
        var parent = Entity.TryFetchParent();
        if (parent == null)
        {
            Murder.Diagnostics.GameLogger.Error($"Unable to fetch sheep parent?");
            yield break;
        }

        var agentSprite = parent.GetAgentSprite();
        agentSprite.AnimationGuid = NoFurSprite;
        parent.SetAgentSprite(agentSprite);
        parent.SetResources(false);

        if (Wool.TryAsset is ItemAsset wool)
        {
            System.Numerics.Vector2 to = World.TryGetUniqueEntityPlayer()?.GetGlobalPosition() ?? parent.GetGlobalPosition();
            ItemServices.DropItem(World, parent.GetGlobalPosition(), to, wool);
        }

        yield return GoTo(Idle);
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
