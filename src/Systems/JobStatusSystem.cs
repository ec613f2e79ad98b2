/*
 * Each draw, reads each tracked NPC's remaining job time from the save. When the time is positive,
 * it draws time slots above the tracking entity, bobbing with unscaled time.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(NpcJobTrackerComponent))]
internal class JobStatusSystem : IMurderRenderSystem
{
    public void Draw(RenderContext render, Context context)
    {
        var save = SaveServices.GetOrCreateSave();
        
        foreach (var entity in context.Entities)
        {
            var tracker = entity.GetNpcJobTracker();
            NpcId npcId = tracker.Id;
            
            // An NPC with no job status counts as 0, so nothing is drawn for it.
            int timeRemaining = save.TryFetchJobStatus(npcId)?.RemainingTime ?? 0;
            
            // Draw the job status slots for entities with remaining time
            if (timeRemaining > 0)
            {
                // The slots sit 15 pixels above the entity and bob by up to 2 pixels. They are
                // depth-sorted as if 30 pixels lower than where they are drawn.
                Murder.Core.Geometry.Point drawPosition = entity.GetGlobalPosition().ToPoint() + new Murder.Core.Geometry.Point(0, -15 + MathF.Sin(Game.NowUnscaled) * 2);
                UiServices.DrawTimeSlots(render.GameplayBatch, drawPosition, timeRemaining,
                    RenderServices.YSort(drawPosition.Y + 30), 1f);
            }
        }
    }
}
