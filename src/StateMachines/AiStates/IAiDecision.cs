namespace Road.StateMachines.AiStates;

/// <summary>
/// Anything a monster's ai template can hold to decide what to do: finders and triggers.
/// </summary>
public interface IAiDecision
{
}
