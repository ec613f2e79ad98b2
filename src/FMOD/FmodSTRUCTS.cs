/*
 * Declares compile-time constants for the FMOD bindings: a version number, a library name string,
 * and four fixed limits.
 */
using System.Security;

namespace FMOD
{
    public class VERSION
    {
        public const int number = 131609;
        public const string dll = "fmod";
    }
    public class CONSTANTS
    {
        public const int MAX_CHANNEL_WIDTH = 32;
        public const int MAX_LISTENERS = 8;
        public const int REVERB_MAXINSTANCES = 4;
        public const int MAX_SYSTEMS = 8;
    }
}
