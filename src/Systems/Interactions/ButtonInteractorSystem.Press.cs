using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Utilities;
using Road.Components;
using Road.Components.Interactions;

namespace Road.Systems.Interactions;

public partial class ButtonInteractorSystem
{
    /// <summary>
    /// Presses the button unless the interactor sits by a button that forbids it
    /// (DisableInteractionWhenSitting) or the button's requirements are not met. Work that takes
    /// time (Info.ProcessingTime) is held instead: the holding state machine spends its stamina and
    /// presses the button once the work is done.
    /// </summary>
    private static void TryToPressButton(World world, Entity entity, Entity other, InteractOnButtonPressComponent button)
    {
        if (button.Properties.HasFlag(InteractOnRangeProperties.DisableInteractionWhenSitting) && entity.HasIsSitting())
        {
            return;
        }

        if (button.Requirements is Requirements requirements && !MatchRequirements(world, requirements))
        {
            // A button disabled with a warning display shows it over the button: why it refuses.
            if (requirements.DisableWithDisplay is UiWarningDisplay display)
            {
                entity.SendInteractionUiWarningMessage(display.Icon ?? Guid.Empty, other.GetGlobalPosition(), display.Text is LocalizedString text ? text : string.Empty);
            }

            return;
        }

        if (button.Info.ProcessingTime > 0)
        {
            world.AddEntity(new StateMachineComponent<PlayerHoldingInteractionStateMachine>(new PlayerHoldingInteractionStateMachine(entity, other, button)));
            return;
        }

        SimplePressButton(world, entity, other);
    }
}
