/*
 * Extends the editor settings asset with debug state: a list of item bundles to give, whether the
 * buff window is open, and which buff to add.
 */
using Murder.Attributes;
using Murder.Editor.Assets;

namespace Road.Editor
{
    public class RoadEditorSettingsAsset : EditorSettingsAsset
    {
        public readonly struct DebugGiveItemBundle
        {
            public readonly bool Pinned = false;
            public readonly Guid Guid = Guid.Empty;
            public readonly int Count = 0;
            public readonly string CachedName = "";
            public DebugGiveItemBundle(bool pinned, Guid guid, int count, string cachedName)
            {
                Pinned = pinned;
                Guid = guid;
                Count = count;
                CachedName = cachedName;
            }
        }
        /// <summary>
        /// Kept in insertion order; each bundle stores a cached name beside its Guid, count and
        /// pinned flag.
        /// </summary>
        public readonly List<DebugGiveItemBundle> DebugItems = new();

        [HideInEditor]
        public bool BuffWindowOppened;
        [HideInEditor]
        public Guid DebugBuffToAdd = Guid.Empty;

        public RoadEditorSettingsAsset(string name, string gameSourcePath)
            : base(name, gameSourcePath)
        {
        }
    }
}
