namespace Road.Components.Interactions;

/// <summary>
/// Common is 0 and so the default threat kind.
/// </summary>
public enum ThreatKind
{
    /// <summary>
    /// A threat in the bestiary gained from 0 to Thorneday 16.
    /// </summary>
    Common,

    /// <summary>
    /// Will send Fiona back home, this is the blood level.
    /// </summary>
    Gross,

    /// <summary>
    /// Might've put some spooky music on the level (unless it's a Simulation level).
    /// </summary>
    Scary,

    /// <summary>
    /// A threat in the bestiary from Thaumerion onwards. Will lose some coins and items if Fiona dies to one.,
    /// </summary>
    Harmless,

    /// <summary>
    /// Can't be attacked.
    /// </summary>
    Cute,

    /// <summary>
    /// A creature that can't just die. Might be one with a special blood level because defeating it will damage Fiona in the process.
    /// </summary>
    Boss
}
