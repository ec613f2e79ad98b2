using System.Numerics;
using Bang.Entities;
using Murder;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;

namespace Road.StateMachines
{
    public partial class EnemyPossessorOnCorpseStateMachine
    {
        /// <summary>
        /// Draws the beam from the entity along its facing, <see cref="_range"/> long: the connector
        /// stretched over the beam and the blast point at its end. Once <see cref="_fadeOut"/> is set
        /// the beam fades over <see cref="_fadeoutDuration"/> and then removes its own draw.
        /// </summary>
        private void DrawRange(RenderContext render)
        {
            float alpha = 1f;
            if (_fadeOut is float start)
            {
                alpha = 1f - Calculator.ClampTime(Game.Now - start, _fadeoutDuration);
                if (alpha <= 0)
                {
                    Entity.RemoveCustomDraw();
                    return;
                }
            }

            Direction direction = Entity.GetFacing().Direction;
            Vector2 from = Entity.GetGlobalPosition();
            Vector2 to = from + direction.ToVector() * _range;
            float sort = RenderServices.YSort(MathF.Max(from.Y, to.Y));

            render.GameplayBatch.DrawPortrait(_connectorEffect, from, new DrawInfo(Color.White * alpha, sort)
            {
                Origin = new Vector2(0, 0.5f),
                Rotation = direction.ToAngle(),
                Scale = new Vector2(_range, 1)
            });
            render.GameplayBatch.DrawPortrait(_blastPointEffect, to, new DrawInfo(Color.White * alpha, sort)
            {
                Origin = new Vector2(0.5f, 0.5f)
            });
        }
    }
}
