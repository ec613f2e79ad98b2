/*
 * Matches no entities, and its Start method does nothing at startup.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Services;
using Murder.Utilities;
using Road.Components;

namespace Road.Systems
{
    [Filter(ContextAccessorFilter.None)]
    public class FeedbackSystem : IStartupSystem
    {
        public void Start(Context context)
        {
        }
    }
}
