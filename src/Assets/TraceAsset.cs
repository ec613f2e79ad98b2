/*
 * Asset for a player attribute: icon and localized names, a modifier that grows linearly with
 * level, and a serialized table of the experience needed for each level.
 */
using Bang;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Utilities;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    public class TraceAsset : GameAsset
    {
        public override string EditorFolder => "#\xF3E0Traces";
        public override char Icon => '\xF3E0';

        public override Vector4 EditorColor => ColorHelper.ToVector4Color("#FA5276");

        public readonly Portrait AttributeIcon = new();
        public readonly LocalizedString LocalizedAttributeName = new();
        public readonly LocalizedString AttributeModifier = new();
        public readonly LocalizedString OneWordModifier = new();

        [Serialize, Slider(0, 1)]
        public readonly float PerLevelModifier;

        [Serialize]
        private readonly ImmutableArray<int> _experienceToLevel = ImmutableArray<int>.Empty;

        public float GetTotal(int level)
        {
            // The growth is linear. For example, PerLevelModifier 0.1 at level 3 gives 0.3, and
            // level 0 always gives 0.
            return PerLevelModifier * level;
        }

        public int GetExperienceForLevel(int level)
        {
            // An empty table means no experience is needed for any level.
            if (_experienceToLevel.Length == 0) return 0;

            // The index is zero-based. Levels past the table end log a warning and reuse the last
            // entry, so the table [10, 25, 50] at level 5 returns 50.
            if (_experienceToLevel.Length <= level)
            {
                GameLogger.Warning("Add experience for this level!");
                return _experienceToLevel[^1];
            }

            return _experienceToLevel[level];
        }
    }
}
