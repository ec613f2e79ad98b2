// Stand-in for the engine's asset references (Murder.Utilities.AssetRef), more of what this game calls:
// fetching the asset only when it is there.
using System.Diagnostics.CodeAnalysis;
using Murder.Assets;

namespace Murder.Utilities
{
    public static class AssetRefExtensions
    {
        /// <summary>The asset, or null when the reference is empty or the asset is not in the game data.</summary>
        public static T? TryGet<T>(this AssetRef<T> reference) where T : GameAsset => reference.TryAsset;

        public static bool TryGetAsset<T>(this AssetRef<T> reference, [NotNullWhen(true)] out T? asset) where T : GameAsset
        {
            asset = reference.TryAsset;
            return asset is not null;
        }
    }
}
