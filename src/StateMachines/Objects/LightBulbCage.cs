/*
 * Runs a one-shot light bulb sequence. It finds the target named "Firefly", plays "on", waits two
 * seconds, then activates the firefly and sends it an interact message. TurnOff then waits ten
 * more seconds, shows "spent" and stops. If the target is missing, it logs an error and ends
 * without changing the sprite.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines.Objects
{
    public class LightBulbCage : StateMachine
    {
        /// <summary>
        /// Open sets this before going to TurnOff, so the ten-second delay runs only on that path.
        /// </summary>
        private bool _firstTime = false;
        public LightBulbCage()
        {
            State(Open);
        }

        IEnumerator<Wait> Open()
        {
            var firefly = EntityServices.FetchTarget(Entity, World, "Firefly");
            if (firefly is null)
            {
                GameLogger.Error("LightbulbCage unable to fetch references.");
                // Something wrong happened
                yield break;
            }

            _firstTime = true;
            EntityServices.PlaySpriteAnimation(Entity, "on");
            yield return Wait.ForSeconds(2);

            firefly.Activate();
            firefly.SendInteractMessage();

            yield return GoTo(TurnOff);
        }

        IEnumerator<Wait> TurnOff()
        {
            if (_firstTime)
                yield return Wait.ForSeconds(10);

            EntityServices.PlaySpriteAnimation(Entity, "spent");
            yield return Wait.Stop;
        }
    }
}
