using Bang;
using Bang.Entities;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems
{
    public partial class EnableOnDayTimeSystem
    {
        /// <summary>
        /// Turns on the children of every node whose Range holds <paramref name="ratio"/> and turns
        /// off the others; the nodes that are off are kept in EnableChildOnTimeStatusComponent, so
        /// only changes touch the children. With OnlyOffCamera, nothing switches while the entity
        /// is in camera. <paramref name="playSound"/> is not used by the switch itself.
        /// </summary>
        private static void Update(World world, ImmutableArray<Entity> entities, float ratio, bool playSound)
        {
            foreach (Entity e in entities)
            {
                EnableChildOnTimeComponent component = e.GetEnableChildOnTime();
                if (component.OnlyOffCamera && e.HasInCamera())
                {
                    continue;
                }

                ImmutableHashSet<int>? previous = e.TryGetEnableChildOnTimeStatus()?.DeactivatedNodes;
                var deactivated = ImmutableHashSet.CreateBuilder<int>();

                for (int i = 0; i < component.Children.Length; i++)
                {
                    ChildOnTimeNode node = component.Children[i];
                    bool on = node.Range.Contains(ratio);
                    if (!on)
                    {
                        deactivated.Add(i);
                    }

                    if (previous is not null && previous.Contains(i) != on)
                    {
                        // Unchanged since the last time.
                        continue;
                    }

                    foreach (string name in node.Children)
                    {
                        if (e.TryFetchChild(name) is not Entity child)
                        {
                            continue;
                        }

                        if (on)
                        {
                            child.Activate();
                        }
                        else
                        {
                            child.Deactivate();
                        }
                    }
                }

                e.SetEnableChildOnTimeStatus(new EnableChildOnTimeStatusComponent(deactivated.ToImmutable()));
            }
        }
    }
}
