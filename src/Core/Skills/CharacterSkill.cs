/*
 * Configures one character skill: the prefab holding its behavior, its behavior flags, an optional
 * icon and numeric settings keyed by SkillInfoId.
 */
using System.Collections.Immutable;
using Murder.Attributes;
using Murder.Assets;
using Murder.Assets.Graphics;

namespace Road.Core.Skills;

public readonly struct CharacterSkill
{
    public CharacterSkill() { }

    [Tooltip("Prefab with the skill behavior")]
    [GameAssetId(typeof(PrefabAsset), false)]
    public readonly Guid Guid;

    [Tooltip("Behavior kinds for this skill")]
    public readonly SkillTypeFlags Flags = SkillTypeFlags.Default;

    [Default("Add an icon...")]
    [GameAssetId(typeof(SpriteAsset), false)]
    public readonly Guid? Icon;

    /// <summary>
    /// Defaults to an empty dictionary, not null, when built with new.
    /// </summary>
    [Tooltip("Custom settings for the skill")]
    public readonly ImmutableDictionary<SkillInfoId, SkillInfo>
        SkillInfo = ImmutableDictionary<SkillInfoId, SkillInfo>.Empty;
}
