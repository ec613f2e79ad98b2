using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Assets;
using Road.Components;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(TriggerAfterDaysComponent))]
public class TriggerAfterDaysSystem : IStartupSystem, IFixedUpdateSystem
{
    /// <summary>
    /// At -1, the first fixed update always runs the check.
    /// </summary>
    private int _lastDayChecked = -1;

    public void Start(Context context)
    {
        // Check immediately when the system starts (handles case of loading a save)
        int currentDay = SaveServices.TryGetSave()?.Time.Day ?? 1;
        CheckAllEntities(context, currentDay);
    }

    public void FixedUpdate(Context context)
    {
        int currentDay = SaveServices.TryGetSave()?.Time.Day ?? 1;

        // Because the comparison is >, this runs only once the day has advanced past the last
        // checked day.
        if (currentDay > _lastDayChecked)
        {
            CheckAllEntities(context, currentDay);
        }
    }

    private void CheckAllEntities(Context context, int day)
    {
        foreach (var entity in context.Entities)
        {
            TriggerAfterDaysComponent component = entity.GetTriggerAfterDays();

            // The actions run when ShouldTrigger returns true for the given day; nothing here
            // stops them from running again.
            if (component.ShouldTrigger(day))
            {
                // This entity hasn't triggered yet and should trigger now
                foreach (var interactive in component.Actions)
                {
                    interactive.Interact(context.World, entity, entity);
                }
            }
        }

        _lastDayChecked = day;
    }
}
