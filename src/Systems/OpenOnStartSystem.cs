/*
 * Sends an open message, once at startup, to each entity that carries OpenOnStartComponent.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Components;

namespace Road.Systems;

[Filter(typeof(OpenOnStartComponent))]
public class OpenOnStartSystem : IStartupSystem
{
    public void Start(Context context)
    {
        foreach (var e in context.Entities)
        {
            e.SendOpenMessage();
        }
    }
}
