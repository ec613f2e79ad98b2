/*
 * Message naming a target routine by string together with a ForwardRoutineType; the constructor
 * sets both, and Stop is the field's initializer value.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct ForwardRoutineMessage : IMessage
{
    public readonly string TargetRoutineIndex; 
    public readonly ForwardRoutineType Type = ForwardRoutineType.Stop;

    public ForwardRoutineMessage(string targetRoutineIndex, ForwardRoutineType type)
    {
        TargetRoutineIndex = targetRoutineIndex;
        Type = type;
    }
}
