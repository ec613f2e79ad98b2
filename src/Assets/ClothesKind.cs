namespace Road.Assets;

/// <summary>
/// The outfit an npc wears. None keeps whatever the npc has on.
/// </summary>
public enum ClothesKind
{
    None,
    Casual,
    Work,
    Beach,
    Gameplay,
    Virtual,
    TheOriginalInstance,
}
