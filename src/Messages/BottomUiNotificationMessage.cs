/*
 * Notification message marked DoNotPersistOnSave, built either from an item guid and quantity or
 * from a kind. Kind starts at Item and Quantity at 1, so the item constructor keeps Kind at Item
 * and the kind-only constructor keeps Quantity at 1.
 */
using Bang.Components;
using Murder.Attributes;
using System.Text.Json.Serialization;

namespace Road.Messages;

[DoNotPersistOnSave]
public readonly struct BottomUiNotificationMessage : IMessage
{
    public readonly BottomUiNotificationKind Kind = BottomUiNotificationKind.Item;

    [ShowInEditor]
    [GameAssetId(typeof(Road.Assets.ItemAsset))]
    public readonly Guid Item = Guid.Empty;

    [JsonIgnore]
    public readonly int Quantity = 1;

    public BottomUiNotificationMessage(Guid item, int quantity)
    {
        Item = item; 
        Quantity = quantity;
    }

    public BottomUiNotificationMessage(BottomUiNotificationKind kind)
    {
        Kind = kind;
    }

    /// <summary>
    /// Chains to the kind constructor so Kind is set first, then replaces the default quantity of
    /// 1.
    /// </summary>
    public BottomUiNotificationMessage(BottomUiNotificationKind kind, int quantity) : this(kind)
    {
        Quantity = quantity;
    }
}
