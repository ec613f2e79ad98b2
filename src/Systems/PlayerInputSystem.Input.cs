using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Messages;
using Road.Components;
using Road.Core.Input;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.Systems
{
    public partial class PlayerInputSystem
    {
        /// <summary>
        /// How long a dash pressed while dashing is blocked is kept, in seconds.
        /// </summary>
        private const float DashBufferTime = 0.2f;

        /// <summary>
        /// Moves the player along the movement axis, turns the interact press into an
        /// InteractorMessage and hands attack, item and dash presses (and releases) to the skills
        /// as AgentInputMessages. A dash pressed while dashing is blocked waits in the cache and
        /// goes out as soon as it is allowed, unless its time ran out first.
        /// </summary>
        private void UpdateInput(Context context)
        {
            foreach (Entity entity in context.Entities)
            {
                Vector2 move = Game.Input.GetAxis(InputAxis.Movement).Value;
                if (move != Vector2.Zero)
                {
                    entity.SetAgentImpulse(move);
                }

                if (Game.Input.Pressed(InputButtons.Interact))
                {
                    entity.SendMessage(new InteractorMessage());
                }

                UpdateSkillButton(context, entity, InputButtons.Attack);
                UpdateSkillButton(context, entity, InputButtons.UseItem);

                if (Game.Input.Pressed(InputButtons.Dash))
                {
                    _cachedInput[InputButtons.Dash] = DashBufferTime;
                }

                if (_cachedInput[InputButtons.Dash] > 0 && !entity.HasStopSelectedSkillOf(StopSelectedFlags.Dash))
                {
                    _cachedInput[InputButtons.Dash] = 0;
                    entity.SendAgentInputMessage(InputButtons.Dash, InputStyle.Press);
                }
                else if (Game.Input.Released(InputButtons.Dash))
                {
                    MessageSkillsRelease(context, entity, InputButtons.Dash);
                }
            }
        }

        private static void UpdateSkillButton(Context context, Entity entity, int button)
        {
            if (Game.Input.Pressed(button))
            {
                entity.SendAgentInputMessage(button, InputStyle.Press);
            }
            else if (Game.Input.Released(button))
            {
                MessageSkillsRelease(context, entity, button);
            }
        }
    }
}
