using System;

namespace Road.Services;

/// <summary>
/// Flags enum; composite members must be built only from single-bit members.
/// </summary>
[Flags]
public enum FreezeForCutsceneFlags
{
    None        = 0,
    AllowSkip   = 1,    // It will not allow for skip by default, but will let you register a skip with OnSkip
    StopPlayer  = 1 << 1,
    /// <summary>
    /// Cutscene is AllowSkip | StopPlayer = 3, so testing for Cutscene needs both bits set.
    /// </summary>
    Cutscene    = AllowSkip | StopPlayer,
    ForcePlayerCollider = 1 << 2, //  It will enable the collider of the player even if the player is stoped. Worst performance
    ShowUi = 1 << 3,
    AllowDamage = 1 << 4,
    ForceStopSkip = 1 << 5, // it kills the skip routine of what is currently running
    KeepEquippedSkills = 1 << 6,
    SkipFreezingEnemies = 1 << 7,
    // Named by callers; FreezeForCutscene reads none of these three.
    StopUi = 1 << 8,
    StopFocusable = 1 << 9,
    FriendlyCharactersAndGadgets = 1 << 10,
}
