using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Skills;
using Road.Messages;
using Road.Services;
using Steamworks;
using System.Collections.Generic;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// Multiple skills with input buffering. Right now only used for the pocket skill.
    /// </summary>
    /// <remarks>
    /// Skills usually block each other while one of them is active, and some inputs depend on the
    /// state they were pressed in. Inputs are cached for a little while and acted upon once the timer
    /// wears off or the active skill ends.
    /// </remarks>
    [Filter(typeof(PlayerComponent), typeof(AgentComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(MoveToComponent), typeof(MoveToTargetComponent), typeof(FreeMovementComponent))]

    public partial class PlayerInputSystem : IStartupSystem, IUpdateSystem
    {
        /// <summary>
        /// Only input 7 is ever cached or ticked; indexing any other key throws because the
        /// dictionary holds no other entry.
        /// </summary>
        private readonly Dictionary<int, float> _cachedInput = new()
        {
            { 7, 0 },
        };
        // Frame buffer used to work around not knowing when the input actually happens.
        private int _flipDirectionFrameBuffer = 0;
        private float _loadedAt;
        public void Start(Context context)
        {
            // Recorded with unscaled time so it keeps advancing while the game is paused or
            // slowed.
            _loadedAt = Game.NowUnscaled;
        }

        public void Update(Context context)
        {
            // The player acts only when the game lets it: not while a menu, talk or cutscene holds
            // the cinematic border, the world is frozen or typed text is read.
            bool acts = context.World.TryGetUniqueEntityCinematicBorder() is null
                && context.World.TryGetUniqueFreezeWorld() is null
                && !Game.Input.ListeningToKeyboardInput;

            // Input is read before the timers tick, so an input cached this frame keeps its full
            // duration for one frame.
            if (acts)
            {
                UpdateInput(context);
            }
            TickCachedInput();

            // Cancel (Esc) opens the pause menu; the menu pauses the world, which stops this system until it closes.
            if (acts && Game.Input.Pressed(Road.Core.Input.InputButtons.Cancel))
            {
                LibraryServices.GetPausePrefab().Create(context.World);
            }
        }
        private void TickCachedInput()
        {
            TickIndividualInput(7);
        }

        private void TickIndividualInput(int input)
        {
            // Timers stop once they reach zero or below; they can end slightly negative by up to
            // one frame's delta.
            if (_cachedInput[input] > 0)
            {
                _cachedInput[input] -= Game.DeltaTime;
            }
        }

        private static void MessageSkillsRelease(Context context, Entity entity, int button)
        {
            // The release goes to the player first and then to the pocket skill entity, so both
            // see the same release.
            entity.SendAgentInputMessage(button, InputStyle.Release);
            // Assume anything "Inventory" is bad :P This is a hack so that we can "cancel" the powers when
            // releasing the input. But this is technically not correct, and we need a more proper placed
            // way of checking for "equipped" item (which also checks it is "in use")
            var pocketSkill = SkillServices.TryFindSkillEntity(context.World, Core.Inventory.EquipmentSlot.Pocket_Hands);
            if (pocketSkill is not null)
            {
                pocketSkill.SendAgentInputMessage(button, InputStyle.Release);
            }
        }
    }
}
