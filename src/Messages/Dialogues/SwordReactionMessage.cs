/*
 * Internal runtime-only message holding an array of dialogue Line values; the constructor stores
 * the array reference itself.
 */
using Bang.Components;
using Murder.Core.Dialogs;
using Murder.Utilities.Attributes;

namespace Road.Messages.Dialogues;


[RuntimeOnly]
internal readonly record struct SwordReactionMessage : IMessage
{
    public readonly Line[] Lines;

    public SwordReactionMessage(Line[] lines)
    {
        Lines = lines;
    }
}
