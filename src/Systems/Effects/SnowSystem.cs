/*
 * Draws a field of snow particles as small rectangles over the camera's area. The particles are
 * created on the first Draw, so Update does nothing until then. After that, Update moves each
 * particle, and Draw records the current camera bounds used for respawning. A particle whose life
 * runs out reappears at a random point of that area with new size, speed and life.
 */
using System;
using Bang;
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;


namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.None)]
public class SnowSystem : IMurderRenderSystem, IUpdateSystem
{
    private static readonly Random _random = new();

    private const int MaxParticles = 500;
    private Particle[]? _particles;
    private Rectangle _cameraArea;

    class Particle
    {
        private float _speedX, _speedY;
        public float X { get; private set; }
        public float Y { get; private set; }
        public float Size;
        public float MaxLife;
        public float Life;

        public Particle(float x, float y, float size, float speedX, float speedY, float maxLife)
        {
            X = x;
            Y = y;
            Size = size;
            _speedX = speedX;
            _speedY = speedY;
            MaxLife = maxLife;
            Life = maxLife;
        }

        public void Update(Rectangle bounds, float deltaTime)
        {
            X += _speedX * deltaTime;
            Y += _speedY * deltaTime;
            Life -= deltaTime;
            if (Life < 0)
            {
                Respawn(bounds);
            }
        }

        public Color GetColor()
        {
            int maxShade = 6;
            int minShade = 4;
            // Life/MaxLife starts at 1 and falls toward 0, so the palette index moves from 4 at
            // spawn toward 6 as the particle ages.
            float currentTimePercent = (float)Life / MaxLife;
            return (Palette.Colors[Calculator.LerpInt(maxShade, minShade, currentTimePercent)]);
        }

        private void Respawn(Rectangle bounds)
        {
            X = bounds.X + _random.NextFloat() * bounds.Width;
            Y = bounds.Y + _random.NextFloat() * bounds.Height;
            Size = _random.NextFloat(1f, 1.9f);
            _speedX = _random.NextFloat(-10, 10);
            // Respawned particles move much faster than the first batch, whose speeds lie within
            // ±0.5, and they live 2–9 seconds instead of 1–5.
            _speedY = _random.NextFloat(-2, 14);
            MaxLife = _random.NextFloat(2f, 9f);
            Life = MaxLife;
        }
    }

    public void Draw(RenderContext render, Context context)
    {
        _cameraArea = render.Camera.SafeBounds;
        if (_particles is null)
        {
            _particles = CreateParticles(_cameraArea);
        }
        foreach (var particle in _particles)
        {
            // The position is truncated to whole units, while the size stays fractional.
            render.GameplayBatch.DrawRectangle(new Rectangle((int)particle.X, (int)particle.Y, particle.Size, particle.Size),
                particle.GetColor(), 0);
        }
    }

    /// <summary>
    /// Initial sizes range from 1 to 3, wider than the 1 to 1.9 used on respawn.
    /// </summary>
    private static Particle[] CreateParticles(Rectangle bounds)
    {
        Particle[] particles = new Particle[MaxParticles];

        for (int i = 0; i < MaxParticles; i++)
        {
            particles[i] = new Particle(
                bounds.X + _random.NextFloat() * bounds.Width,
                bounds.Y + _random.NextFloat() * bounds.Height,
                _random.NextFloat() * 2 + 1,
                _random.NextFloat() * 1 - 0.5f,
                _random.NextFloat() * 1 - 0.5f,
                _random.NextFloat(1, 5));
        }

        return particles;
    }

    public void Update(Context context)
    {
        if (_particles is null)
        {
            return;
        }
        foreach (var particle in _particles)
        {
            // The bounds are the ones recorded by the last Draw.
            particle.Update(_cameraArea, Game.DeltaTime);
        }
    }
}
