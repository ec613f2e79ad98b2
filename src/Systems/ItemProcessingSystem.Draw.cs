using Bang.Entities;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System.Numerics;

namespace Road.Systems
{
    public partial class ItemProcessingSystem
    {
        /// <summary>
        /// Draws the remaining time slots above the entity, as the job status does above npcs. With
        /// a player around, it fades in over 0.25 s once the player comes within three cells and
        /// fades out the same way after the player leaves (as the harvest bar does); an entity
        /// never shown stays hidden.
        /// </summary>
        private void DrawEntity(RenderContext render, Entity? player, Entity e, int remaining, float fade)
        {
            const float threshold = 0.25f;
            float alpha = fade;

            if (player is not null)
            {
                float distance = (e.GetGlobalPosition() - player.GetGlobalPosition()).Length();
                if (distance > Grid.CellSize * 3)
                {
                    if (!_playerExitThresholdAt.TryGetValue(e.EntityId, out float exitAt))
                    {
                        exitAt = Game.Now;
                        if (!_playerEnterThresholdAt.ContainsKey(e.EntityId))
                        {
                            exitAt -= threshold;
                        }

                        _playerEnterThresholdAt.Remove(e.EntityId);
                        _playerExitThresholdAt[e.EntityId] = exitAt;
                    }

                    alpha *= 1 - MathF.Min(Game.Now - exitAt, threshold) / threshold;
                }
                else
                {
                    if (!_playerEnterThresholdAt.TryGetValue(e.EntityId, out float enterAt))
                    {
                        enterAt = Game.Now;
                        _playerExitThresholdAt.Remove(e.EntityId);
                        _playerEnterThresholdAt[e.EntityId] = enterAt;
                    }

                    alpha *= MathF.Min(Game.Now - enterAt, threshold) / threshold;
                }
            }

            if (alpha <= 0)
            {
                return;
            }

            Point position = e.GetGlobalPosition().ToPoint() + new Point(0, -15);
            UiServices.DrawTimeSlots(render.GameplayBatch, position, remaining, RenderServices.YSort(position.Y + 30), alpha);
        }
    }
}
