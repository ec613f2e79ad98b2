/*
 * Parameter flag bits written in hex: 1, 2, 4, 8 and 16, which is 0x10.
 */
namespace Road.Core.Sounds.Fmod;

[Flags]
public enum ParameterFlags
{
    None = 0x00000000,
    Readonly = 0x00000001,
    Automatic = 0x00000002,
    Global = 0x00000004,
    Discrete = 0x00000008,
    Labeled = 0x00000010,
}
