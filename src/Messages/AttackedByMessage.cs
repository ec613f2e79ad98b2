/*
 * Message pairing an attacker id with a time; the constructor stores its when argument as Time.
 */
using Bang.Components;

namespace Road.Messages;
public readonly struct AttackedByMessage : IMessage
{
    public readonly float Time;
    public readonly int Attacker;

    public AttackedByMessage(float when, int attacker)
    {
        Time = when;
        Attacker = attacker;
    }
}
