/*
 * Pushes the values of the sound blackboard fields to FMOD global parameters. On startup it adds a
 * watcher entity and pushes every parameter. Adding or modifying that watcher pushes them again.
 * The static OnModified instead pushes a single named value. Each parameter in the sound database
 * is matched by its fact name to a field of the same name on SoundBlackboard, read by reflection.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using System.Collections.Immutable;
using System.Reflection;
using Road.Assets;
using Road.Core.Sounds;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(SoundWatcherComponent))]
    [Watch(typeof(SoundWatcherComponent))]
    internal class SoundParameterTrackerSystem : IStartupSystem, IReactiveSystem
    {
        public void Start(Context context)
        {
            context.World.AddEntity(new SoundWatcherComponent());
            UpdateFmodParameters();
        }

        public void OnAdded(World world, ImmutableArray<Entity> entities) => UpdateFmodParameters();
        public void OnModified(World world, ImmutableArray<Entity> entities) => UpdateFmodParameters();
        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        { }

        private void UpdateFmodParameters()
        {
            // Without a loaded save there is no blackboard to read, so nothing is sent.
            if (SaveServices.TryGetSave() is null)
                return;

            SoundBlackboard blackboard = SaveServices.GetSoundBlackboard();
            SoundDatabaseAsset soundDatabase = LibraryServices.GetSoundDatabase();
            Type blackboardType = typeof(SoundBlackboard);

            // Each registered parameter is sent separately; a fact whose name matches no field is
            // logged and skipped, and the loop continues.
            foreach ((SoundFact fact, ParameterId id) in soundDatabase.Parameters)
            {
                GameLogger.Verify(fact.Blackboard == "Sound", "We didn't implement supporting more than one sound blackboard yet.");

                FieldInfo blackboardVariable = blackboardType.GetField(fact.Name);
                if (blackboardVariable is null)
                {
                    GameLogger.Error($"Unable to find a matching field for {fact.Name}.");
                    continue;
                }

                // The field value is passed as an object, with no type conversion here.
                object blackboardValue = blackboardVariable.GetValue(blackboard);

                SoundServices.SetGlobalParameter(id, blackboardValue);
            }
        }

        /// <summary>
        /// Update the value to an FMOD parameter, would check from our SoundDatabaseAsset if we have a register for this parameter
        /// </summary>
        public static void OnModified(string name, object value)
        {
            SoundDatabaseAsset soundDatabase = LibraryServices.GetSoundDatabase();

            // Sends the value to every registered parameter whose fact name equals name; with no
            // match, nothing is sent. Unlike the instance method, this does not check for a save.
            foreach ((SoundFact fact, ParameterId id) in soundDatabase.Parameters)
            {
                GameLogger.Verify(fact.Blackboard == "Sound", "We didn't implement supporting more than one sound blackboard yet.");
                if (fact.Name != name)
                {
                    continue;
                }

                SoundServices.SetGlobalParameter(id, value);
            }
        }
    }
}
