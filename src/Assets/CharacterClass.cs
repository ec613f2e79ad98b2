/*
 * Character class asset listing skill asset ids and resolving them lazily. Every public accessor
 * first calls BuildCacheIfNecessary, which loads each SkillAsset from Game.Data in Skills order.
 * The accessor then indexes into that cache by skill position and, where asked, by level within
 * that skill.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    public class CharacterClass : GameAsset
    {
        public override string EditorFolder => $"#{Icon}Classes";

        public override char Icon => '\uF67B';

        public override Vector4 EditorColor => new(0.6f, 0.8f, 1f, 1f);

        [GameAssetId(typeof(SkillAsset), false)]
        public ImmutableArray<Guid> Skills = ImmutableArray<Guid>.Empty;

        /// <summary>
        /// Holds the resolved SkillAsset for each entry of Skills, at the same index. It is filled
        /// on first access by BuildCacheIfNecessary.
        /// </summary>
        private ImmutableArray<SkillAsset> _skillsCache = ImmutableArray<SkillAsset>.Empty;

        public int GetSkillLevelCount(int index)
        {
            BuildCacheIfNecessary();
            // The index is a position in Skills, so an index outside 0..Skills.Length-1 throws
            // from the array indexer.
            return _skillsCache[index].Levels.Length;
        }
        public SkillAsset GetSkillAssetAt(int index)
        {
            BuildCacheIfNecessary();
            return _skillsCache[index];
        }
        public Core.Skills.CharacterSkill GetSkillAt(int index, int level)
        {
            BuildCacheIfNecessary();
            // Both indices are positions: index picks the skill and level picks the entry in its
            // Levels array. An out-of-range value in either throws.
            return _skillsCache[index].Levels[level];
        }
        private void BuildCacheIfNecessary()
        {
            // An empty Skills list builds an empty cache, so the check stays true and the loop
            // runs again on every call. A non-empty cache is kept as built.
            if (_skillsCache.IsDefaultOrEmpty)
            {
                var builder = ImmutableArray.CreateBuilder<SkillAsset>();
                foreach (var skillId in Skills)
                {
                    var skillAsset = Game.Data.GetAsset<SkillAsset>(skillId);
                    builder.Add(skillAsset);
                }
                _skillsCache = builder.ToImmutable();
            }
        }
    }
}
