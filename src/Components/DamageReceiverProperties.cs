namespace Road.Components;

/// <summary>
/// Flags can be combined; None (0) keeps default damage handling.
/// </summary>
[Flags]
public enum DamageReceiverProperties
{
    None = 0,

    /// <summary>
    /// Don't connect the hits to the source, useful if you're not checking the owner when attacking.
    /// </summary>
    DoNotConnectHits = 1 << 0,

    /// <summary>
    /// Will not display a "damage 0" on the screen if you attack this.
    /// </summary>
    DoNotDisplayOnZero = 1 << 1,

    /// <summary>
    /// Since physic triggers NEEDs to be done on the leaf (no children), this will make the damage come to the parent.
    /// This is useful for the raincloud that have a child for the attack.
    /// </summary>
    BroadcastDamageToParent = 1 << 2,
}
