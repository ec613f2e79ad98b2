/*
 * Moves a particle-emitter entity along a figure-eight that narrows as its lifetime runs out and
 * drifts toward negative y, then disables its particle system.
 */
using Bang.StateMachines;
using System.Numerics;
using Murder;
using Bang;
using Bang.Entities;

namespace Road.StateMachines;

public class ParticleSpin : StateMachine
{
    [Bang.Serialize] private readonly float _radius = 8f; // radius of the spinning circle (the bigger the circle the faster it is)
    [Bang.Serialize] private readonly float _speed = 8f;
    [Bang.Serialize] private float _lifetime = 2f;

    public ParticleSpin() : base()
    {
        State(Spin);
    }

    private IEnumerator<Wait> Spin()
    {
        float startLifetime = _lifetime;
        while (_lifetime > 0)
        {
            // The horizontal swing is the radius times a factor from 2 down to 1, shrinking with
            // remaining lifetime. The vertical sine at double frequency makes the figure-eight,
            // plus a drift of speed units per second elapsed. E.g. with radius 8 the swing is 16
            // at the start and 8 at the end.
            Vector2 localPosition = new Vector2(MathF.Sin(Game.Now * _speed) * _radius * (1 + (_lifetime / startLifetime)), MathF.Sin(Game.Now * _speed * 2) * _radius * 0.3f) + new Vector2(0, -(startLifetime - _lifetime) * _speed);
            Entity.SetPosition(localPosition);

            _lifetime -= Game.DeltaTime;
            yield return Wait.NextFrame;
        }
        Entity.SetDisableParticleSystem();
    }
}
