/*
 * Asset holding a skill's Levels as a list of CharacterSkill entries, empty by default.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Assets;
using System.Numerics;
using Road.Core.Skills;

namespace Road.Assets
{
    public class SkillAsset : GameAsset
    {
        public override string EditorFolder => "#" + Icon + "Skills";
        public override char Icon => '\uF72E';
        public override Vector4 EditorColor => new(153 / 255f, 204 / 255f, 1, 1);

        public readonly ImmutableArray<CharacterSkill> Levels = ImmutableArray<CharacterSkill>.Empty;
    }
}
