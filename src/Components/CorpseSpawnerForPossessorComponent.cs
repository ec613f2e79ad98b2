/*
 * Names a possessor prefab by asset id, which is Guid.Empty until set.
 */
using System;
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;

namespace Road.Components;

public readonly struct CorpseSpawnerForPossessorComponent : IComponent
{
    [GameAssetId<PrefabAsset>]
    public readonly Guid Possessor = Guid.Empty;

    public CorpseSpawnerForPossessorComponent()
    {
    }
}
