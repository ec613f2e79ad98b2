using Bang.Components;
using Murder.Assets;

namespace Road.Components.Interactions;

// NOTICE: Any changes to this interface should also be applied to the
// HighlightOnRangeComponent partial class.
interface IHighlightOnRangeComponent : IComponent
{
    /// <summary>
    /// Members here must stay matched with HighlightOnRangeComponent.
    /// </summary>
    int Priority { get; }

    LocalizedString InteractionName { get; }

    bool HighlightOnRange { get; }

    bool IsImportant { get; }

    InteractOnRangeProperties Properties { get; }
}
