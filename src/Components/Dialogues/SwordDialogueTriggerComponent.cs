/*
 * Runtime-only trigger that carries a dialogue situation and a duration.
 */
using Murder.Components;
using Murder.Utilities.Attributes;
using Bang.Components;

namespace Road.Components.Dialogues;

[RuntimeOnly]
public readonly struct SwordDialogueTriggerComponent : IComponent
{
    public readonly SituationComponent Dialogue;

    public readonly float Duration;

    public SwordDialogueTriggerComponent(SituationComponent dialogue)
    {
        // Every instance gets a fixed duration of 10, because no constructor accepts another
        // value.
        Duration = 10;
        Dialogue = dialogue;
    }
}
