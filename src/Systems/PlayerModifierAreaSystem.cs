/*
 * Applies movement-modifier areas to the player. When the player enters one, this system adds the
 * area's speed multiplier to the player's InsideMovementModArea stack, blocks interacting, and may
 * override the drop shadow. It also saves the current idle and walk prefixes and the facing, then
 * messages a MovementModifier child that runs PlayerEnterExitModifierAreaStateMachine. On any
 * other collision movement, it removes the area from the stack and clears the shadow override. It
 * lifts the interact block once no areas remain and sends the saved animation values in an exit
 * message. The saved values are fields of the system, shared by every area and player it handles.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using System.Collections.Immutable;
using Murder;
using Murder.Components;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Murder.Core.Geometry;
using Road.Components;
using Murder.Assets;
using System.Numerics;
using Bang.StateMachines;
using Murder.Diagnostics;

namespace Road.Systems;

/// <summary>
/// System that injects the Modifier into the <see cref="InsideMovementModAreaComponent"/>.
/// </summary>
[Filter(typeof(PlayerModifierAreaComponent))]
[Messager(typeof(OnCollisionMessage))]
public class PlayerModifierAreaSystem : IMessagerSystem
{
    /// <summary>
    /// The child is looked up by this name, so each player gets one MovementModifier child that is
    /// created once and then reused.
    /// </summary>
    readonly string _childName = "MovementModifier";

    /// <summary>
    /// Values to reset back to when the player exits the modifier area.
    /// </summary>
    string? _idle;
    string? _walk;
    
    /// <summary>
    /// Captured together with the prefixes and sent back in the exit message.
    /// </summary>
    SpriteFacingComponent? _facing;
    
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var collisionMessage = (OnCollisionMessage)message;

        var modifier = entity.GetPlayerModifierArea();

        var target = world.TryGetEntity(collisionMessage.EntityId);
        
        if(target is null)
        {
            return;
        }
        if(!target.HasPlayer())
        {
            return;
        }
        
        var child = target.TryFetchChild(_childName);
        if (child is null)
        {
            child = world.AddEntity();
            target.AddChild(child.EntityId, _childName);
            
            child.SetStateMachine(new StateMachineComponent<PlayerEnterExitModifierAreaStateMachine>());
        }
        
        // The exit branch builds the same AreaInfo from the modifier's multiplier in order to
        // remove it from the stack.
        var area = new AreaInfo(modifier.SpeedMultiplier);
        
        if (collisionMessage.Movement == Murder.Utilities.CollisionDirection.Enter)
        {
            // Overlapping areas stack, so leaving one area keeps the others in effect.
            if (target.TryGetInsideMovementModArea() is InsideMovementModAreaComponent movementModAreas)
            {
                target.SetInsideMovementModArea(movementModAreas.AddArea(area));
            }
            else
            {
                target.SetInsideMovementModArea(area);
            }
            
            target.SetBlockAllInteractOnButtonPress();

            if (modifier.DropShadowOffset is Point p)
            {
                target.SetOverrideDropShadow(p);
            }

            // Without an agent sprite, no prefixes are saved and no enter message is sent.
            if (target.TryGetAgentSprite() is not AgentSpriteComponent sprite)
            {
                return;
            }
            
            // Each entry overwrites these, so an exit sends the values seen at the most recent
            // entry.
            _idle = sprite.IdlePrefix;
            _walk = sprite.WalkPrefix;
            _facing = target.TryGetSpriteFacing();

            // send message to attach the changing animation to the parent
            child.SendEnterModifierAreaMessage(modifier);
        }
        else
        {
            if (target.TryGetInsideMovementModArea() is InsideMovementModAreaComponent movementModAreas2)
            {
                var remainingAreas = movementModAreas2.RemoveArea(area);
                // A null result and an empty list both mean that no areas remain.
                if (remainingAreas?.Areas.Length > 0)
                {
                    target.SetInsideMovementModArea(remainingAreas.Value);
                }
                else
                {
                    target.RemoveInsideMovementModArea();
                    // The interact block is lifted only when the last area is left.
                    target.RemoveBlockAllInteractOnButtonPress();
                }
            }

            if (modifier.DropShadowOffset is Point)
            {
                target.RemoveOverrideDropShadow();
            }   
            
            if (target.TryGetAgentSprite() is null)
            {
                return;
            }

            // An exit message is sent only if an entry has saved prefixes; it carries them in a
            // copy of the modifier made with a with expression.
            if (_idle is not null && _walk is not null)
            {
                // Since we are removing inside movement components,
                // we use the messages in PlayerEnterExitModifierAreaStateMachine to manage this.
                child.SendExitModifierAreaMessage(modifier with
                {
                    IdleAnimation = _idle,
                    WalkAnimation = _walk,
                    Facing = _facing
                });
            }
        }
    }
}


/// <summary>
/// The parameterless constructor leaves Modifier as a default component; the other constructor
/// carries the area's settings to the child state machine.
/// </summary>
public readonly struct EnterModifierAreaMessage : IMessage
{
    public readonly PlayerModifierAreaComponent Modifier = new PlayerModifierAreaComponent()!;

    public EnterModifierAreaMessage() { }
    public EnterModifierAreaMessage(PlayerModifierAreaComponent modifier) { Modifier = modifier; }
}

public readonly struct ExitModifierAreaMessage : IMessage
{
    public readonly PlayerModifierAreaComponent Modifier = new PlayerModifierAreaComponent()!;

    public ExitModifierAreaMessage() { }
    public ExitModifierAreaMessage(PlayerModifierAreaComponent modifier) { Modifier = modifier; }
}
