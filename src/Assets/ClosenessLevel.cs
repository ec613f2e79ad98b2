namespace Road.Assets;

/// <summary>
/// How close the player is to an npc, from F (strangers) up to A.
/// </summary>
public enum ClosenessLevel
{
    F,
    E,
    D,
    C,
    B,
    A,
}
