/*
 * Holds balloon text and the Game.Now time at which it was built; Now returns a copy of it
 * restamped with the current time.
 */
using Bang.Components;
using Murder;

namespace Road.Components;

public readonly struct FloatingBalloonComponent: IComponent
{
    public readonly float Start  = 0;
    public readonly string Text = string.Empty; 

    public FloatingBalloonComponent(string text)
    {
        Start = Game.Now;
        Text = text;
    }

    public FloatingBalloonComponent Now() => new FloatingBalloonComponent(Text);
}
