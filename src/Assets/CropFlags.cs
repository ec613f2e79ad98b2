/*
 * Bit flags for crops: None, the only value, sets no bit.
 */
namespace Road.Assets;

[Flags]
public enum CropFlags
{
    None = 0,
}
