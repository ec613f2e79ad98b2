/*
 * Removes WaitForSecondsBefore from each entity once its WaitUntil time has passed. WaitUntil is
 * compared with unscaled or scaled game time, depending on the component's Unscaled flag, and
 * DoNotPause keeps the check running during pauses.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Components;

namespace Road.Systems;

[Filter<WaitForSecondsBeforeComponent>]
[DoNotPause]
public class CheckWaitForSecondsSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var entity in context.Entities)
        {
            var waitFor = entity.GetWaitForSecondsBefore();
            
            // WaitUntil must be measured on the same clock that Unscaled selects, or the wait will
            // end at the wrong moment.
            if ((waitFor.Unscaled && Game.NowUnscaled >= waitFor.WaitUntil) ||
                (!waitFor.Unscaled && Game.Now >= waitFor.WaitUntil))
            {
                entity.RemoveWaitForSecondsBefore();
            }
        }
    }
}
