/*
 * Shows a soul-bond popup for one NPC. OnStart places the entity halfway between the player and
 * the NPC horizontally, 35 units above the player. Do waits for the intro animation, half a
 * second, and a fade out, then unlocks the closeness beat and loads the NPC's profile and info,
 * logging an error and stopping if any is missing. It then picks the full-body portrait for the
 * NPC's current clothing, plays the open sound and registers Draw as the custom draw. After a
 * reaction, it waits for a forward press, plays the close sound and destroys the entity a quarter
 * second later. The start and end times and the portrait are stored in fields around these steps.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines
{
    [RuntimeOnly]
    public partial class SoulBondStateMachine : StateMachine
    {
        /// <summary>
        /// Left at its default when the parameterless constructor is used.
        /// </summary>
        private readonly NpcId _id;

        float _startedAt;
        float _endedAt;

        NpcProfileAsset? _profile = null;
        NpcInformation? _npcInfo = null;
        ClosenessLevelInfo? _unlocked = null;

        Portrait _fullbody = new();
        public SoulBondStateMachine()
        {
            State(Do);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the Do state is still registered.
        /// </summary>
        public SoulBondStateMachine(NpcId id) : this()
        {
            _id = id;
        }

        protected override void OnStart()
        {
            base.OnStart();

            var player = World.TryGetUniqueEntityPlayer();
            var target = NpcServices.FindEntityWithNpcId(World, _id);
            if (player != null && target != null)
            {
                // Example: player at (100, 50) and NPC at (140, 80) give half = (20, 15) and a
                // position of (120, 15); the NPC's Y is ignored.
                Vector2 center = player.GetPosition().ToVector2();
                var half = (target.GetPosition().ToVector2() - center) / 2;
                Entity.SetPosition(center + new Vector2(half.X, -35));
            }
        }

        public IEnumerator<Wait> Do()
        {
            yield return Wait.ForMessage<AnimationCompleteMessage>();


            yield return Wait.ForSeconds(0.5f);

            // Transition in the other sprite.
            EntityServices.PlaySpriteAnimationOnce(Entity, "fade_out");

            yield return Wait.ForMessage<AnimationCompleteMessage>();

            // Get information about the "bond" and the character
            var save = SaveServices.GetOrCreateSave();
            // The unlock happens before the null checks, so it is applied even when the profile or
            // info turns out to be missing.
            _unlocked = save.UnlockClosenessBeatRequirement(_id);
            _profile = LibraryServices.TryGetNpcProfile(_id);
            _npcInfo = save.TryGetNpcInfo(World, _id);

            if (_unlocked is null || _npcInfo is null || _profile is null)
            {
                GameLogger.Error($"Invalid npc {_id} information on SoulBondStateMachine");
                yield break;
            }

            var kind = NpcServices.FetchNpcClothing(World, _id);
            // Falls back to an empty Portrait when no clothing info or portrait exists for that
            // clothing.
            _fullbody = _profile.FetchClothesInfo(kind)?.FullBodyPortrait ?? new();

            // Transition bubble and sound
            var sounds = LibraryServices.GetUiSoundDatabase();
            SoundServices.Play(sounds.GenericOpen);

            _startedAt = Game.NowUnscaled;
            Entity.SetCustomDraw(Draw);

            yield return Wait.ForSeconds(0.25f);

            // Play "you're my bestie!" sound.
            if (_unlocked.Value.FionaReaction is SoundEventId soundEvent)
            {
                SoundServices.Play(soundEvent);
            }
            else
            {
                World.GetUniqueEntityPlayer().SendAnimationEventMessage("soulbond");
            }

            while (true)
            {
                // A forward press is the only way out of this loop.
                if (RoadInputServices.PressedForwardAndConsume())
                {
                    break;
                }

                yield return Wait.NextFrame;
            }

            // Play generic ui close
            SoundServices.Play(sounds.GenericClose);
            _endedAt = Game.NowUnscaled;

            yield return Wait.ForSeconds(0.25f);

            Entity.Destroy();
        }
    }
}
