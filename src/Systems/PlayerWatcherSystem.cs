using Bang;
using Bang.Contexts;
using Road.Services;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(Components.PlayerComponent))]
    public class PlayerWatcherSystem : IFixedUpdateSystem
    {
        /// <summary>
        /// This system is in charge of figuring out if the player is moving or not.
        /// Eventually it will also aggregate other condition for the player, like the soundscape.
        /// </summary>
        public void FixedUpdate(Context context)
        {
            // The save may not exist yet while the game is loading.
            if (SaveServices.TryGetSave() is null)
            {
                return;
            }

            // With no player, movement is reported as stopped rather than left at its last value.
            if (!context.HasAnyEntity)
            {
                OnNotMoving();
                return;
            }

            if (context.Entity.IsMoving())
            {
                OnMoving();
            }
            else
            {
                OnNotMoving();
            }
        }
        private void OnNotMoving()
        {
            if (SaveServices.TryGetSave() is not { } save)
            {
                return;
            }
            // The value is written only when it changes, so the blackboard is not set every fixed
            // frame.
            if (save.SoundBlackboard.IsPlayerMoving)
            {
                SaveServices.SetSoundValue("IsPlayerMoving", false);
            }
        }
        private void OnMoving()
        {
            if (SaveServices.TryGetSave() is not { } save)
            {
                return;
            }
            if (!save.SoundBlackboard.IsPlayerMoving)
            {
                SaveServices.SetSoundValue("IsPlayerMoving", true);
            }

        }
    }
}
