namespace Bang.Entities;

/// <summary>
/// Setters for the card components, which the generated lookup doesn't list: the world's lookup
/// hands each of them an id past the listed ones the first time it is asked.
/// </summary>
public static partial class NeverwayEntityExtensions
{
    public static void SetOwnerCard(this Entity e, int entityId)
    {
        e.AddOrReplaceComponent(new Road.Components.OwnerCardComponent(entityId));
    }

    public static void SetScoreCounter(this Entity e, Road.Components.ScoreCounterComponent component)
    {
        e.AddOrReplaceComponent(component);
    }
}
