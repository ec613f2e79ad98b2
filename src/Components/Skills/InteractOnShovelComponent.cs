namespace Road.Components.Skills;

public readonly struct InteractOnShovelComponent : IComponent 
{
    /// <summary>
    /// Priority stays 0 here because the struct declares no constructor to set it.
    /// </summary>
    public readonly float Priority = 0;
}
