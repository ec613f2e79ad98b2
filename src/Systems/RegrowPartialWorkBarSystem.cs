using Bang.Contexts;
using Bang.Systems;
using Bang.Components;
using Bang.Entities;
using Murder;
using Road.Components;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems
{
    /// <summary>
    /// Regrows partly harvested plants. Amount 0 means untouched and 1 means fully harvested. Below
    /// 0, down to -1, the plant is regrowing, and past that the work record is removed.
    /// </summary>
    [Filter(typeof(PartialWorkComponent))]
    class RegrowPartialWorkBarSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            if (!context.HasAnyEntity)
                return;

            var save = SaveServices.GetOrCreateSave();

            foreach (var e in context.Entities)
            {
                var pw = e.GetPartialWork();

                // Is it still growing or someone is harvesting it?
                if (pw.Amount >= 1)
                {
                    continue;
                }

                // Without a recorded time, no regrow can be measured, so the entity is left as it
                // is.
                if (pw.Time is DayTime pwTimeValue)
                {
                    CanBeHarvestedComponent? canBeHarvested = e.TryGetCanBeHarvested();
                    if (canBeHarvested is null)
                    {
                        // The harvest data may sit on the parent instead of the entity itself.
                        Entity? parentWithCbh = e.TryFetchParent();
                        canBeHarvested = parentWithCbh?.TryGetCanBeHarvested();
                    }

                    if (canBeHarvested is CanBeHarvestedComponent cbh)
                    {
                        if (cbh.GrowthDuration == -1)
                            continue; // Never regrow

                        if (pw.Amount < -1)
                        {
                            // This harvest item is fully grown, there's nothing left to regrow. Remove it.

                            e.RemovePartialWork();
                        }
                        else if (pw.Amount < 0)
                        {
                            // This is growing again, don't forget to force the colorize sprite (will turn the white from before off).
                            e.SetPartialWork(pw.Amount - Game.FixedDeltaTime * 3, save.Time);
                        }
                        else
                        {
                            // Find how much time has passed since then
                            float duration = cbh.GrowthDuration;
                            // The elapsed time is measured in units of GrowthDuration. For
                            // example, if half of GrowthDuration has passed, regrow is 0.5.
                            float regrow = save.Time.FloatDifference(pw.Time.Value) / duration;

                            // The "amount" says how much you've harvested it already (0 is not at all, 1 is fully harvested), so
                            // depending on how much time has passed, we can reset that "amount".
                            float availableToHarvest = pw.OriginalAmount - regrow;
                            if (availableToHarvest <= -1)
                            {
                                // This harvest item is fully grown, there's nothing left to regrow. Remove it.
                                e.RemovePartialWork();
                            }
                            else
                            {
                                e.SetPartialWork(pw.RegrowWithAmountOf(availableToHarvest));
                            }
                        }
                    }
                }
            }
        }
    }
}
