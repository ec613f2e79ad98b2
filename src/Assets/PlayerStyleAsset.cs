/*
 * Stores the player's per-animation settings, cosmetics and per-outfit sprite styles, and answers
 * lookups by outfit, animation or cosmetic. The lookups go through three dictionaries that are
 * built from the arrays on first use and dropped by OnModified, so the next query rebuilds them.
 * When an outfit has no entry for an animation, the sprite queries retry with the
 * PlayerHoodieWithBackpack outfit. PlayerStyles keeps its own per-animation cache, which
 * SetStyleInfo clears whenever it changes the list.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System;
using System.Collections.Generic;
using Murder.Core.Geometry;
using Murder.Components;
using Murder.Assets.Graphics;
using Murder.Assets;
using Bang.Components;
using Road.Core;
using Road.Assets;
using Murder.Utilities.Attributes;
using Murder.Attributes;
using Murder.Diagnostics;

namespace Road.Assets;

public class PlayerStyleAsset : GameAsset
{
    [Folder]
    public readonly ImmutableArray<PlayerAnimationInfo> Animations = [];

    [Folder]
    public readonly ImmutableArray<CosmeticInfo> Cosmetics = [];

    public readonly ImmutableArray<PlayerStyles> Styles = [];

    private Dictionary<PlayerAnimation, PlayerAnimationInfo>? _cachedAnimations;
    private Dictionary<PlayerClothes, PlayerStyles>? _cachedStyles;
    private Dictionary<Cosmetic, CosmeticInfo>? _cachedCosmetics;
    
    public override char Icon => '\uF553';
    public override Vector4 EditorColor => new Vector4(0.230f, 0.900f, 0.400f, 1.000f);
    public override string EditorFolder => "#\uF568Trackers";

    /// <summary>
    /// Rebuilds all three tables if any one is null, and returns at once otherwise. Indexer
    /// assignment overwrites, so duplicate keys keep the last entry: two Animations entries for
    /// Idle leave only the second.
    /// </summary>
    [MemberNotNull(nameof(_cachedAnimations))]
    [MemberNotNull(nameof(_cachedStyles))]
    [MemberNotNull(nameof(_cachedCosmetics))]
    private void InitializeCache()
    {
        if (_cachedAnimations is not null && _cachedStyles is not null && _cachedCosmetics is not null)
        {
            return;
        }

        _cachedAnimations = new();
        _cachedStyles = new();
        _cachedCosmetics = new();
        foreach (PlayerAnimationInfo a in Animations)
        {
            _cachedAnimations[a.Animation] = a;
        }

        foreach (PlayerStyles s in Styles)
        {
            _cachedStyles[s.Id] = s;
        }

        foreach (CosmeticInfo c in Cosmetics) 
        {
            _cachedCosmetics[c.Cosmetic] = c;
        }
    }

    /// <summary>
    /// Dropping the caches makes the next lookup rebuild them from the current arrays instead of
    /// serving old dictionaries.
    /// </summary>
    protected override void OnModified()
    {
        _cachedAnimations = null;
        _cachedStyles = null;
        _cachedCosmetics = null;
    }

    /// <summary>
    /// Returns null when no CosmeticInfo has this cosmetic.
    /// </summary>
    public CosmeticInfo? TryGetCosmetic(Cosmetic cosmetic)
    {
        InitializeCache();

        if (_cachedCosmetics.TryGetValue(cosmetic, out CosmeticInfo info))
        {
            return info;
        }

        return null;
    }

    // This is the simple version, that just gets the sprite id for an animation.
    public Guid GetAnimation(PlayerClothes clothes, PlayerAnimation animation)
    {
        InitializeCache();

        // Guid.Empty is the "not found" result here, both for an unknown outfit and for an outfit
        // with no style for the animation.
        if (_cachedStyles.TryGetValue(clothes, out PlayerStyles? styles))
        {
            if (styles.TryGetStyleInfo(animation) is PlayerStyleInfo styleInfo)
            {
                return styleInfo.Sprite;
            }
        }

        return Guid.Empty;
    }

    /// <summary>
    /// Tries the requested outfit first, then the default outfit. If neither has a sprite for the
    /// animation, the result is still Guid.Empty.
    /// </summary>
    public Guid GetAnimationWithFallback(PlayerClothes clothes, PlayerAnimation animation)
    {
        var result = GetAnimation(clothes, animation);
        if (result != Guid.Empty)
        {
            return result;
        }

        // If we can't find, fallback to the default outfit
        return GetAnimation(PlayerClothes.PlayerHoodieWithBackpack, animation);
    }

    /// <summary>
    /// A result needs both a style entry for this outfit and animation and a PlayerAnimationInfo
    /// for the animation. On the first miss the method calls itself once with the default outfit
    /// and isFallback set. A second miss logs a warning and returns null, which ends the recursion.
    /// </summary>
    public AgentSpriteComponent? GetAgentSprite(PlayerClothes clothes, PlayerAnimation animation, bool isFallback = false)
    {
        InitializeCache();

        if (!_cachedStyles.TryGetValue(clothes, out PlayerStyles? styles) ||
            styles.TryGetStyleInfo(animation) is not PlayerStyleInfo styleInfo)
        {
            if (isFallback)
            {
                GameLogger.Warning($"Unable to fetch style for {clothes} and {animation}.");
                return null;
            }

            return GetAgentSprite(PlayerClothes.PlayerHoodieWithBackpack, animation, isFallback: true);
        }

        if (!_cachedAnimations.TryGetValue(animation, out PlayerAnimationInfo animationInfo))
        {
            if (isFallback)
            {
                GameLogger.Warning($"Unable to fetch {animation} animtaion info?");
                return null;
            }

            return GetAgentSprite(PlayerClothes.PlayerHoodieWithBackpack, animation, isFallback: true);
        }

        // Missing values fall back to a default: with Offset and Walk both null and Default
        // "idle_", the call is (sprite, 0, 2, "idle_", "idle_").
        return new AgentSpriteComponent(styleInfo.Sprite, 0, animationInfo.Offset ?? 2, animationInfo.Default, animationInfo.Walk ?? animationInfo.Default);
    }
}

/// <summary>
/// Holds settings for one animation that every outfit shares. A null Offset or Walk makes
/// GetAgentSprite use 2 or the Default name in its place.
/// </summary>
public readonly struct PlayerAnimationInfo
{
    public readonly PlayerAnimation Animation = PlayerAnimation.Idle;

    public readonly PlayerAnimationInfoType Type = PlayerAnimationInfoType.AgentSprite;

    public readonly string Default = "idle_";

    public readonly string? Walk = null;

    public readonly int? Offset = null;

    public readonly PlayerAnimationInfoFlags Flags = PlayerAnimationInfoFlags.None;

    public PlayerAnimationInfo()
    {
    }
}

public class PlayerStyles
{
    public readonly PlayerClothes Id;

    /// <summary>
    /// A mutable field, because SetStyleInfo replaces it with a new immutable array on each change.
    /// </summary>
    public ImmutableArray<PlayerStyleInfo> Animations = [];

    private Dictionary<PlayerAnimation, PlayerStyleInfo>? _cachedAnimations;

    [MemberNotNull(nameof(_cachedAnimations))]
    private void InitializeCache()
    {
        if (_cachedAnimations != null)
        {
            return;
        }

        _cachedAnimations = new();
        foreach (var animation in Animations)
        {
            // Assignment overwrites, so a duplicate animation keeps the later entry.
            _cachedAnimations[animation.Animation] = animation;
        }
    }

    public void OnModified()
    {
        _cachedAnimations = null;
    }

    /// <summary>
    /// Replaces the first entry with the same Animation in place, or appends one if there is none.
    /// The cache is cleared first so that the next TryGetStyleInfo sees the change. For example,
    /// setting Idle when the list is [Idle, Walk] replaces index 0.
    /// </summary>
    public void SetStyleInfo(PlayerStyleInfo info)
    {
        _cachedAnimations = null;
        for (int i = 0; i < Animations.Length; ++i)
        {
            if (Animations[i].Animation == info.Animation)
            {
                Animations = Animations.SetItem(i, info);
                return;
            }
        }

        Animations = Animations.Add(info);
    }

    /// <summary>
    /// Returns null when the outfit has no entry for the animation.
    /// </summary>
    public PlayerStyleInfo? TryGetStyleInfo(PlayerAnimation animation)
    {
        InitializeCache();

        if (!_cachedAnimations.TryGetValue(animation, out var value))
        {
            return null;
        }

        return value;
    }
}

/// <summary>
/// Pairs an animation with a sprite asset id. The parameterless constructor gives Idle and
/// Guid.Empty, which GetAnimation's callers treat as "no sprite".
/// </summary>
public readonly struct PlayerStyleInfo
{
    public readonly PlayerAnimation Animation = PlayerAnimation.Idle;
    
    [GameAssetId<SpriteAsset>]
    public readonly Guid Sprite = Guid.Empty;

    public PlayerStyleInfo()
    {
    }

    public PlayerStyleInfo(PlayerAnimation animation, Guid sprite)
    {
        Animation = animation;
        Sprite = sprite;
    }
}
