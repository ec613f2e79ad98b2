using Bang.Components;
using Murder.Components;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Road.Core;
using Road.Core.Npcs;
using Murder.Attributes;

namespace Road.Assets
{
    /// <summary>
    /// Per-NPC relationship state. Every field has an initializer, so the explicit parameterless
    /// constructor is needed for those defaults to apply when the struct is created with new().
    /// </summary>
    internal struct NpcInformation
    {
        public bool UnlockedName = false;
        public bool HasMet = false;

        public Quest? OngoingQuest = null;
        public Job? OngoingJob = null;

        public bool CanCompleteQuest = false;
        public bool IsJobAvailable = false;
        public SituationComponent Status = new();
        
        /// <summary>
        /// This is only used by the UI to show how hard to show the
        /// chevrons. It should really belong in the UI but it's a pain
        /// to make it available everywhere.
        /// </summary>
        public int Charm = 0;
    
        /// <summary>
        /// Closeness starts at F; the index starts at zero alongside it.
        /// </summary>
        public int UnlockedClosenessLevelAtIndex = 0;
        public ClosenessLevel Closeness = ClosenessLevel.F;

        public NpcInformation() { }
    }
}
