// Stand-in for FMOD's core C# types (namespace FMOD), written from this game's calls.
// The rest of FMOD's core types are the game's src/FMOD/FMOD.cs, which stubs/Stubs.csproj compiles.
// There is no sound device: nothing plays.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND
    }

    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public bool Equals(GUID other) => Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4;
        public override bool Equals(object? obj) => obj is GUID other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4);
    }

    // Types that src/FMOD/FMOD.cs (compiled here) names and does not declare; nothing calls into them.
    [Flags]
    public enum DEBUG_FLAGS : uint
    {
        NONE = 0
    }

    [Flags]
    public enum MEMORY_TYPE : uint
    {
        NORMAL = 0
    }

    public struct DSP_STATE
    {
        public IntPtr instance;
    }

    public delegate void FILE_ASYNCDONE_FUNC(IntPtr info, RESULT result);

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }
}
