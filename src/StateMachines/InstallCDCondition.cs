/*
 * Holds when the current save contains any item keyed in the library's CDItems; no match or an
 * empty collection yields false.
 */
using Murder.Attributes;
using System;
using Murder.Core;
using Bang;

namespace Road.StateMachines
{
    public readonly struct InstallCDCondition : ICondition
    {
        public bool IsSatisfiedBy(World world)
        {
            var save = Services.SaveServices.GetOrCreateSave();

            foreach (Guid guid in Services.LibraryServices.GetRoadLibrary().CDItems.Keys)
            {
                if (save.HasItem(guid))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
