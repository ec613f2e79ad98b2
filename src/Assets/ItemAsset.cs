/*
 * Wraps one serialized Item as an asset; ItemName exposes the item's localized name as a plain
 * string.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Utilities;
using System.Numerics;
using Bang;
using Murder.Serialization;
using Road.Core.Blackboards;
using Road.Core.Inventory;

namespace Road.Assets
{
    public class ItemAsset : GameAsset
    {
        public override string EditorFolder => "#" + Icon + "Items";
        public override char Icon => '\uF5C1';
        public override Vector4 EditorColor => new(1f, 0.8f, 0.25f, 1);

        [Serialize]
        public readonly Item Item = new();
        /// <summary>
        /// Converts LocalizedItemName with an explicit cast on every read; nothing is cached.
        /// </summary>
        public string ItemName => (string)Item.LocalizedItemName;
    }
}
