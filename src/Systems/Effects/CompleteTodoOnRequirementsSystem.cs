using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Services;
using Road.Assets;
using Road.Services;
using Murder.Utilities;
using System.Collections.Immutable;
using Bang;
using System.Text.RegularExpressions;
using Bang.Entities;

namespace Road.Systems.Effects
{
    [Watch(typeof(RuleWatcherComponent))]
    class CompleteTodoOnRequirementsSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            CompleteEligiblesTodo(world);
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            CompleteEligiblesTodo(world);
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            CompleteEligiblesTodo(world);
        }

        internal static void CompleteEligiblesTodo(World world)
        {
            var save = SaveServices.GetOrCreateSave();

            /* This give slightly better performance on larger save files. We only
             * check todos that we know (supposedly) requires a check, but just in case,
             * let's be sure so we wont miss anything unhandled.
             */
            Dictionary<Guid, bool>? guids = null;
            foreach (var guid in save.CompleteTodosOnRuleMatch)
            {
                var todo = Game.Data.TryGetAsset<TodoAsset>(guid);
                if (todo != null && BlackboardHelpers.Match(world, todo.CompleteOn))
                {
                    guids ??= new();
                    guids[guid] = todo.Properties.HasFlag(TodoProperties.AlwaysNotifyOnComplete);
                }
            }

            if (guids is null)
            {
                return;
            }

            // Ok! We found matches, let's complete them.
            foreach ((Guid guid, bool notify) in guids)
            {
                ToDoServices.CompleteTodo(world, guid, force: true, hideNotification: !notify);
            }
        }

    }
}
