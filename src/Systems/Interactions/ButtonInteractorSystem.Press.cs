using Bang;
using Bang.Entities;
using Road.Components;
using Road.Components.Interactions;

namespace Road.Systems.Interactions;

public partial class ButtonInteractorSystem
{
    /// <summary>
    /// Presses the button unless the interactor sits by a button that forbids it
    /// (DisableInteractionWhenSitting) or the button's requirements are not met.
    /// </summary>
    private static void TryToPressButton(World world, Entity entity, Entity other, InteractOnButtonPressComponent button)
    {
        if (button.Properties.HasFlag(InteractOnRangeProperties.DisableInteractionWhenSitting) && entity.HasIsSitting())
        {
            return;
        }

        if (button.Requirements is Requirements requirements && !MatchRequirements(world, requirements))
        {
            return;
        }

        SimplePressButton(world, entity, other);
    }
}
