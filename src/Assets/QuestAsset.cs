using System.Collections.Immutable;
using System.Runtime.InteropServices;
using System.Numerics;
using System;
using Murder.Assets;
using Murder.Core;
using Murder.Attributes;

namespace Road.Assets;

public class QuestAsset : GameAsset
{
    public LocalizedString QuestName = new();
    public int Priority = 0;

    [GameAssetId<TodoAsset>]
    public ImmutableArray<Guid> TodoItems = [];

    public override char Icon => '\uF277';
    public override Vector4 EditorColor => new Vector4(0.230f, 0.900f, 0.400f, 1.000f);
    /// <summary>
    /// The folder name embeds the Icon glyph, so changing Icon also moves the folder label.
    /// </summary>
    public override string EditorFolder => $"#{Icon}Quests";
}
