namespace Road.Assets;

/// <summary>
/// A slot holds one buff at a time; None means the buff takes no slot.
/// </summary>
public enum ModifierSlot
{
    None,
    Food,
}
