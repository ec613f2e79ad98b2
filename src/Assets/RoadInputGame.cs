namespace Road.Assets;

/// <summary>
/// Ids of assets that the game's code spawns by name.
/// </summary>
public static class RoadInputGame
{
    public static class Tokens
    {
        public static class ScoreCounter
        {
            /// <summary>
            /// The score feedback prefab. The id is part of the game's data, which the code doesn't
            /// hold: it stays empty until that data names the prefab.
            /// </summary>
            public static readonly Guid PREFAB_GUID;
        }
    }
}
