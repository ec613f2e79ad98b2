/*
 * Asset linking a buff asset to the NPC id that unlocks it and a price in gems; the buff is
 * resolved from the game's data store only when asked for.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Diagnostics;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using System.Numerics;

namespace Road.Assets
{
    public class SoulbondAsset : GameAsset
    {
        [GameAssetId<BuffAsset>]
        public readonly Guid Buff = Guid.Empty;

        public readonly NpcId UnlockedBy;
        
        [Tooltip("Price in gems")]
        public readonly int Price;

        public override char Icon => '\xF7EC';
        public override Vector4 EditorColor => new Vector4(1, 0.5f, 0.7f, 1f);
        public override string EditorFolder => "#\xF7ECSoulbond";

        /// <summary>
        /// Looks the Guid up on every call; the result is nullable, so callers must handle a
        /// missing buff.
        /// </summary>
        public BuffAsset? TryFetchBuff() => Game.Data.TryGetAsset<BuffAsset>(Buff);
    }
}
