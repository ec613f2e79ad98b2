/*
 * Turns each entity with KeepFacing toward the player, or toward the entity id it names. A new
 * direction is applied only 0.25 seconds after the mismatch is first seen. The first-seen time of
 * each mismatch is kept per entity id in a dictionary.
 */
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(KeepFacingComponent))]
public class KeepFacingSystem : IUpdateSystem
{
    /// <summary>
    /// Maps an entity id to the time its facing mismatch was first seen. It is emptied when no
    /// entity matches the filter.
    /// </summary>
    private readonly Dictionary<int, float> _rotateOn = [];

    public void Update(Context context)
    {
        if (!context.HasAnyEntity)
        {
            _rotateOn.Clear();
            return;
        }

        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }
        
        foreach (var entity in context.Entities)
        {
            Entity keepFacingEntity = player;

            // When a target id is given but that entity no longer exists, the entity is skipped
            // rather than turning to the player.
            if (entity.GetKeepFacing().EntityId is {} targetId)
            {
                Entity? target = context.World.TryGetEntity(targetId);
                if (target is null)
                {
                    continue;
                }
                
                keepFacingEntity = target;
            }
            
            bool useSmallerDirections = false;
            // A missing component makes the null-conditional comparison false, so 4-direction
            // snapping applies only when a facing list of 4 or fewer exists.
            if (entity.TryGetOverrideSpriteFacing()?.Faces.Count <= 4 ||
                entity.TryGetSpriteFacing()?.FacingInfo.Length <= 4)
            {
                useSmallerDirections = true;
            }

            Vector2 pos = keepFacingEntity.GetGlobalPosition() - entity.GetGlobalPosition();
            Direction direction = useSmallerDirections ? DirectionHelper.FromVectorWith4Directions(pos) : DirectionHelper.FromVector(pos);

            Direction? current = entity.TryGetFacing()?.Direction;
            if (direction != current)
            {

                // For example, a mismatch first seen at 10.0 is applied on the first update after
                // 10.25, and the entry is then removed.
                if (_rotateOn.TryGetValue(entity.EntityId, out float time))
                {
                    if (Game.Now > time + 0.25f)
                    {
                        entity.SetFacing(direction);
                        _rotateOn.Remove(entity.EntityId);
                    }
                }
                else
                {
                    _rotateOn[entity.EntityId] = Game.Now;
                }
            }
        }
    }
}
