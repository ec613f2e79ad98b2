/*
 * Holds, per cosmetic slot, the sprite to swap in for the player, in an immutable dictionary, so
 * each change returns a new component through a with-copy instead of editing in place.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Serialization;
using Murder.Utilities;
using System.Runtime.CompilerServices;
using Road.Core;

namespace Murder.Components;

public readonly struct CosmeticInfo
{
    public readonly Cosmetic Cosmetic = Cosmetic.None;

    [GameAssetId<SpriteAsset>]
    public readonly Guid SpriteGuid = Guid.Empty;

    public CosmeticInfo() { }
}

/// <summary>
/// Cosmetic info about sprites we swap out for the player.
/// </summary>
public readonly struct CosmeticSpriteComponent : IComponent
{
    public ImmutableDictionary<Cosmetic, CosmeticInfo> Cosmetics {get; init;} = ImmutableDictionary<Cosmetic, CosmeticInfo>.Empty;

    public CosmeticSpriteComponent() {}

    public CosmeticSpriteComponent(ImmutableDictionary<Cosmetic, CosmeticInfo> cosmetics)
    {
        Cosmetics = cosmetics;
    }

    public CosmeticSpriteComponent(CosmeticInfo info)
    {
        var builder = ImmutableDictionary.CreateBuilder<Cosmetic, CosmeticInfo>();
        // Builds a one-entry dictionary keyed by the info's own Cosmetic.
        builder[info.Cosmetic] = info;
        Cosmetics = builder.ToImmutable();
    }

    public CosmeticSpriteComponent Add(CosmeticInfo info)
    {
        // An existing entry for the same Cosmetic wins: adding a second one returns the component
        // unchanged rather than replacing it or throwing as ImmutableDictionary.Add would on a
        // duplicate key.
        if (Cosmetics.ContainsKey(info.Cosmetic))
        {
            return this;
        }

        var newComponent = this with { Cosmetics = Cosmetics.Add(info.Cosmetic, info) };
        return newComponent;
    }

    public CosmeticSpriteComponent? Remove(Cosmetic cosmetic)
    {
        // Removing a cosmetic that is not present returns the same component.
        if (!Cosmetics.ContainsKey(cosmetic))
        {
            return this;
        }

        var newCosmetics = Cosmetics.Remove(cosmetic);

        if (newCosmetics.IsEmpty)
        {
            return this;
        }

        var newComponent = this with { Cosmetics = newCosmetics };
        return newComponent;
    }
}
