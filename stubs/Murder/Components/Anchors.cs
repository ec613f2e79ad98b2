// Stand-in for the engine's anchor and squish components (Murder.Components), written from this game's calls.
using System.Numerics;
using Bang.Components;

namespace Murder.Components
{
    /// <summary>The point in the world where others stand or place things by this entity.</summary>
    public readonly struct AnchorComponent : IComponent
    {
        public readonly Vector2 Point;

        public AnchorComponent(Vector2 point) => Point = point;
    }

    /// <summary>Lets an entity be squished: its scale goes from one size to another over some frames, from the time it is asked.</summary>
    public sealed class SquishyComponent : IComponent
    {
        public Vector2 From { get; private set; } = Vector2.One;
        public Vector2 To { get; private set; } = Vector2.One;
        public int Frames { get; private set; }
        public float Start { get; private set; }

        public void DoSquish(Vector2 from, Vector2 to, int frames)
        {
            From = from;
            To = to;
            Frames = frames;
            Start = Game.Now;
        }
    }
}
