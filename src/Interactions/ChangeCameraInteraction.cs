/*
 * Points the camera-follow entity at a target, picked either by an IdTarget name on the interactor
 * or by an NpcId. It then chooses one of three follow modes: tracking, anchor or id. With no
 * target at all, it resets to a plain follow with the camera's IdTarget removed.
 */
using Bang;
using Bang.Interactions;

using System.Numerics;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;

using Road.Core;
using Road.Services;
using Murder.Components;

namespace Road.Interactions
{
    /// <summary>
    /// Forces the camera to move to another entity.
    /// </summary>
    public readonly struct ChangeCameraInteraction : IInteraction
    {
        public readonly NpcId? _targetNpc;

        public readonly string? _target;

        public readonly string? _anchor;

        public readonly bool _trackPlayer;

        public readonly float Speed = 1;

        public ChangeCameraInteraction()
        {
        }

        public void Interact(Bang.World world, Entity interactor, Entity interacted)
        {
            Entity cameraEntity = world.GetUniqueEntityCameraFollow();
            Entity? targetEntity = null;
            // If both _target and _targetNpc are set, the NPC lookup below overwrites this result.
            // A failed lookup on either aborts without touching the camera.
            if (_target is not null)
            {
                targetEntity = interactor.FetchTarget(world, _target);
                if (targetEntity == null)
                {
                    GameLogger.Warning($"Unable to find target {targetEntity} on entity {interactor.EntityId}.");
                    return;
                }
            }

            if (_targetNpc is NpcId npcId)
            {
                targetEntity = NpcServices.FindEntityWithNpcId(world, npcId);
                if (targetEntity == null)
                {
                    GameLogger.Warning($"Unable to find target {npcId} on entity {interactor.EntityId}.");
                    return;
                }
            }

            // Tracking mode hands the entity directly to CameraFollowComponent and drops IdTarget,
            // so the camera never names its target both ways at once.
            if (targetEntity != null && _trackPlayer)
            {
                var camera = new CameraFollowComponent(true, targetEntity)
                {
                    Speed = Speed
                };
                
                // Keep this as a follow, it doesn't look good otherwise
                cameraEntity.RemoveIdTarget();

                cameraEntity.SetCameraFollow(camera);
                return;
            }

            // If the anchor name can't be resolved on the target, control falls through to the
            // id-follow branch instead of aborting.
            if (targetEntity != null && _anchor != null)
            {
                if (CinematicServices.TryGetAnchorPosition(targetEntity, _anchor) is Vector2 anchor)
                {
                    var camera = new CameraFollowComponent(anchor.ToPoint())
                    {
                        Speed = Speed
                    };
                    cameraEntity.SetCameraFollow(camera);
                    return;
                }
            }

            // Follows by id: the component carries only the flag, and the target comes from the
            // IdTarget set on the camera entity.
            if (targetEntity != null)
            {
                var camera = new CameraFollowComponent(true)
                {
                    Speed = Speed
                };
                cameraEntity.SetIdTarget(targetEntity.EntityId);
                cameraEntity.SetCameraFollow(camera);
                return;
            }

            // Reached only when neither _target nor _targetNpc is set. In that case _anchor and
            // _trackPlayer have no effect.
            cameraEntity.RemoveIdTarget();
            cameraEntity.SetCameraFollow(true);
        }
    }
}
