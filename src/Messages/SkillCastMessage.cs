/*
 * Message carrying a SkillCastState, which stays Deactivate when built with the parameterless
 * constructor.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct SkillCastMessage : IMessage
{
    public readonly SkillCastState State = SkillCastState.Deactivate;

    public SkillCastMessage()
    {
    }
    public SkillCastMessage(SkillCastState state)
    {
        State = state;
    }
}
