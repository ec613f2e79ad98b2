using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Road.Assets.Inventory;
using Road.StateMachines;

namespace Road.Interactions;

/// <summary>
/// The sell chest: each interaction opens a fresh sell session (<see cref="SellItemsStateMachine"/>) on the chest,
/// unless one is still open there.
/// </summary>
public readonly struct SellItemsInteraction : IInteraction
{
    [GameAssetId<ChestAsset>, Serialize]
    private readonly Guid _chest = Guid.Empty;

    [Serialize]
    private readonly Portrait _fionaPortrait = new();

    [Serialize, GameAssetId<SpriteAsset>]
    private readonly Guid _tube = Guid.Empty;

    [Serialize]
    private readonly LocalizedString _sell = new();

    public SellItemsInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted is null || interacted.HasContext<SellItemsContext>())
        {
            return;
        }

        // The session closes by removing this context, so the press that closes it doesn't open another.
        interacted.AddContext(new SellItemsContext());
        interacted.SetStateMachine(new StateMachineComponent<SellItemsStateMachine>(new SellItemsStateMachine(_chest, _fionaPortrait, _tube, _sell)));
    }

    /// <summary>
    /// A sell session open on the entity, from the interaction until the session closes.
    /// </summary>
    public sealed class SellItemsContext { }
}
