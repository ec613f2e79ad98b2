/*
 * Describes an animation response to damage: which sprite and animations to play, what happens
 * when they finish, and whether solidity is removed or the response is limited to one hit.
 */
using Bang.Components;
using Murder.Components;
using Murder.Assets.Graphics;
using Murder.Diagnostics;
using Murder.Attributes;
using System.Collections.Immutable;

namespace Road.Components.Damage;

public readonly struct PlayAnimationOnDamageComponent : IComponent
{
    /// <summary>
    /// Null means no custom sprite asset is set.
    /// </summary>
    [GameAssetId<SpriteAsset>]
    public readonly Guid? CustomGuid = null;

    public readonly ImmutableArray<string> Animations = ImmutableArray<string>.Empty;

    public readonly DestroyOnAnimationCompleteComponent? OnAnimationComplete = null;

    public readonly bool RemoveSolid = false;

    /// <summary>
    /// Will play the sprite only once and not on every hit.
    /// </summary>
    public readonly bool OnlyOnce = false;

    public PlayAnimationOnDamageComponent()
    {        
    }
}
