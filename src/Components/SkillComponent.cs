using Bang.Components;
using Murder.Components;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core.Skills;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Manages a skill mastered by a player. Every skill can define a state that influences the player's skills.
/// </summary>
[RuntimeOnly]
public readonly struct SkillComponent : IComponent
{
    // Makes it so we save individual skill levels so we can extend more skills later if we want.
    public readonly ImmutableDictionary<SkillInfoId, SkillInfo> Info = ImmutableDictionary<SkillInfoId, SkillInfo>.Empty;
    /// <summary>
    /// The dictionary is stored as given; the skills a player has are the keys present.
    /// </summary>
    public SkillComponent(ImmutableDictionary<SkillInfoId, SkillInfo> infos) {
        Info = infos;
    }
    #region helpers
    /// <summary>
    /// Throws KeyNotFoundException when the id is missing, so callers must only ask for skills they
    /// know exist.
    /// </summary>
    internal float GetFloat(SkillInfoId id)
    {
        return Info[id].Value;
    }

    // This is also being used to check how many hits we should do.
    internal int GetInt(SkillInfoId id)
    {
        return (int)Info[id].Value;
    }
    #endregion
}
/// <summary>
/// Similar to <see cref="SkillComponent"/>; however, it is only attached when a sword is drawn.
/// </summary>
[Unique, RuntimeOnly]
public readonly struct SwordSkillComponent : IComponent { }
/// <summary>
/// Whether the player is in pocket mode. Explodes when it hits too many enemies.
/// </summary>
[Unique, RuntimeOnly]
public readonly struct PocketSkillComponent : IComponent { }
