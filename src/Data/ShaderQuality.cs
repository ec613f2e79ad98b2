/*
 * Shader quality levels; High is zero, so it is the default.
 */
namespace Road.Data;

public enum ShaderQuality
{
    High,
    Cheaper,
    H264,
}
