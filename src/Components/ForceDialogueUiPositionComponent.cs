/*
 * Runtime values for a dialogue Y, a portrait Y and an offset, all zero unless the three-float
 * constructor sets them. Its first argument, named dialogueUi, fills DialogueY.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly]
public readonly struct ForceDialogueUiPositionComponent:IComponent
{
    public readonly float DialogueY;
    public readonly float PortraitY;
    public readonly float Offset;

    public ForceDialogueUiPositionComponent()
    {
        DialogueY = 0;
        PortraitY = 0;
        Offset = 0;
    }

    public ForceDialogueUiPositionComponent(float dialogueUi, float portraitY, float offset)
    {
        DialogueY = dialogueUi;
        PortraitY = portraitY;
        Offset = offset;
    }
}
