using System.Numerics;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;

namespace Road.StateMachines
{
    public partial class SoulBondStateMachine
    {
        /// <summary>
        /// Draws the NPC's full-body portrait in the bubble above the pair: it grows in over a
        /// quarter second after the start and shrinks away once the close begins.
        /// </summary>
        private void Draw(RenderContext render)
        {
            float open = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - _startedAt, 0.25f));
            float close = _endedAt > 0 ? Ease.CubeIn(Calculator.ClampTime(Game.NowUnscaled - _endedAt, 0.25f)) : 0;
            float scale = open * (1 - close);
            if (scale <= 0)
            {
                return;
            }

            render.GameUiBatch.DrawPortrait(_fullbody, Entity.GetGlobalPosition(), new DrawInfo(0.5f)
            {
                Origin = new Vector2(0.5f, 1f),
                Scale = new Vector2(scale, scale)
            });
        }
    }
}
