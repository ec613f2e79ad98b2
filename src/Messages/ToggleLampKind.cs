namespace Road.Messages;

/// <summary>
/// Whether we should toggle all lamps (Toggle), or force on/off all of them.
/// </summary>
public enum ToggleLampKind
{
    Toggle,
    On,
    Off,
}
