/*
 * Adds a calendar event to the save and, if ShowPrompt is set, shows a calendar-style prompt built
 * from the asset's event.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Road.Assets;
using Road.Services;

namespace Road.Interactions;

public readonly struct UnlockCalendarEventInteraction : IInteraction
{
    [GameAssetId<CalendarEventAsset>]
    public readonly Guid Event = new();

    public readonly UnlockCalendarEventFlags Flags = UnlockCalendarEventFlags.None;

    public UnlockCalendarEventInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var data = Game.Data.TryGetAsset<CalendarEventAsset>(Event);

        // An id that matches no CalendarEventAsset returns early, so nothing is saved and no
        // prompt appears.
        if (data is null)
        {
            return;
        }

        SaveServices.GetOrCreateSave().AddCalendarEvent(world, Event);

        if (Flags.HasFlag(UnlockCalendarEventFlags.ShowPrompt))
        {
            UiServices.ShowMessagePrompt(world, new(Core.MessageStyle.Calendar, data.Event.ToInfo()));
        }
    }
}
