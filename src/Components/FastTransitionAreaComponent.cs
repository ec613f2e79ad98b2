using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Road.Interactions;
using Road.Interactions.Effects;

namespace Road.Components;

/// <summary>
/// An entity carrying this component must also carry a collider.
/// </summary>
[Requires(typeof(ColliderComponent))]
public readonly struct FastTransitionAreaComponent : IComponent
{
    [GameAssetId(typeof(WorldAsset))]
    public readonly Guid NextWorld = Guid.Empty;

    /// <summary>
    /// Id of the room the player will be placed in when the transition is completed.
    /// </summary>
    public readonly string NextEntranceId = string.Empty;

    /// <summary>
    /// Id of the room the player will be placed in when the transition is finished. If empty, the transition
    /// can be from any room.
    /// </summary>
    public readonly string EntranceId = string.Empty;

    /// <summary>
    /// Both palette interactions are optional and start out null.
    /// </summary>
    public readonly TransitionKind Kind = TransitionKind.None;

    public readonly CustomPaletteInteraction? customPalette;
    public readonly RemoveCustomPaletteInteraction? removeCustomPalette;

    public FastTransitionAreaComponent()
    {
        customPalette = null;
        removeCustomPalette = null;
    }
}
