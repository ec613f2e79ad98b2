/*
 * Unlocks the achievement named Name through RoadGame.ThirdPartyManager when fired, ignoring both
 * entities passed in.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;

namespace Road.Interactions
{
    public readonly struct UnlockAchievementInteraction : IInteraction
    {
        public UnlockAchievementInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            RoadGame.ThirdPartyManager.UnlockAchievement(Name);
        }
        public readonly string Name = string.Empty;
    }
}
