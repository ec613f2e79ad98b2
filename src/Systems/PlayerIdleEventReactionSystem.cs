/*
 * Makes the player yawn now and then at night when out of stamina. This happens only when no skill
 * entity exists, the player is out of combat, the world is not frozen and no dialogue line is
 * shown.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Dialogs;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(SkillComponent))]
    public class PlayerIdleEventReactionSystem : IUpdateSystem
    {
        /// <summary>
        /// The first yawn can come 10 seconds after start; later gaps are chosen at random.
        /// </summary>
        float _nextReactionAfter = 10;
        float _lastReactionAt = 0;
        public void Update(Context context)
        {
            if (context.HasAnyEntity)
            {
                // Any existing skill entity stops the reaction, so the player does not yawn
                // mid-skill.
                return;
            }
            var save = SaveServices.TryGetSave();
            if (save is null)
            {
                return;
            }
            var player = context.World.TryGetUniqueEntityPlayer();
            if (player is null)
            {
                return;
            }

            if (save.SoundBlackboard.IsPlayerInCombat)
            {
                return;
            }

            if (context.World.TryGetUniqueEntityFreezeWorld() != null)
            {
                return;
            }
            if (context.World.TryGetUniqueEntityLine() != null)
            {
                return;
            }

            // Too soon after the last yawn.
            if (Game.Now <= _lastReactionAt + _nextReactionAfter)
            {
                return;
            }

            if (save.Time.Slot == Core.TimeSlot.Night && save.Stamina < 1)
            {
                _lastReactionAt = Game.Now;
                // The next gap is a whole number of seconds from Random.Next(60, 90), that is 60
                // to 89. The timer resets only when a yawn plays.
                _nextReactionAfter = Game.Random.Next(60, 90);
                player.SendAnimationEventMessage("words/tired-yawn");
            }
        }
    }
}
