/*
 * Each frame, removes IgnoreTriggersUntil from every entity whose Until time has been reached
 * (Until <= Game.Now), so the component stays on the entity only until that moment.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Utilities;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(IgnoreTriggersUntilComponent))]
    public class IgnoreTriggerUntilSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            foreach (var e in context.Entities)
            {
                if (e.GetIgnoreTriggersUntil().Until <= Game.Now)
                {
                    e.RemoveIgnoreTriggersUntil();
                }
            }
        }
    }
}
