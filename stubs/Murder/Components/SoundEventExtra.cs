// Stand-in for the engine's names of the sound events it plays by itself (Murder.Components), written from this game's calls.
namespace Murder.Components
{
    /// <summary>Names of the sound events an entity's sound list holds for the engine's own moments.</summary>
    public static class SoundEvent
    {
        /// <summary>The ambience played while a full cutscene is closed in.</summary>
        public const string CloseAmb = "CloseAmb";
    }
}
