/*
 * Map icons; None, zero, is the default, followed by Key and Player.
 */
namespace Road.Core.Ui;

public enum MapIcon
{
    None,
    Key,
    Player,
}
