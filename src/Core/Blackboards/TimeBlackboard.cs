using Murder.Core.Dialogs;

namespace Road.Core.Blackboards;

/// <summary>
/// Facts about time that dialogues set; while their sum is above zero outside the night, going to
/// bed only plays the sleep pose.
/// </summary>
[Blackboard(Name, false)]
public class TimeBlackboard : IBlackboard
{
    public const string Name = "Time";

    public int TimeValue;
    public int SpecificTimeValue;
}
