/*
 * Runtime-only deadline, kept on replace and not saved. It is stored as an absolute time rather
 * than as a delay.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Serialization;
using Murder.Utilities.Attributes;

namespace Road.Components
{
    [RuntimeOnly, DoNotPersistOnSave, KeepOnReplace]
    public readonly struct WaitForSecondsBeforeComponent : IComponent
    {
        public readonly float WaitUntil = 0; 
        public readonly bool Unscaled = false;

        public WaitForSecondsBeforeComponent()
        {
            WaitUntil = 0;
            Unscaled = false;
        }

        public WaitForSecondsBeforeComponent(float waitFor)
        {
            WaitUntil = Murder.Game.Now + waitFor;
            Unscaled = false;
        }

        public WaitForSecondsBeforeComponent(float waitFor, bool unscaled)
        {
            // Picks the unscaled or the scaled clock; for example, with Now at 10 and waitFor at
            // 2, WaitUntil becomes 12. Unscaled records which clock the deadline uses.
            WaitUntil = ((unscaled) ? Murder.Game.NowUnscaled : Murder.Game.Now) + waitFor;
            Unscaled = unscaled;
        }
    }
}
