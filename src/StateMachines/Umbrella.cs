/*
 * Umbrella skill. Equipping swaps in the umbrella sprite, squishes the player and sets a gravity
 * multiplier of 0.6, with flags that allow unequipping on interaction and landing while stopping
 * sword and sit. Unequipping restores the idle sprite, squishes again and removes the multiplier
 * and the skill flags.
 */
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using Bang.Systems;
using Road.Components;
using Road.Messages;
using Road.StateMachines.Skills;
using Road.Services;
using Murder.Messages;
using Road.Core;
using Murder.Core.Sounds;
using System.Diagnostics.CodeAnalysis;

namespace Road.StateMachines;

public class Umbrella : EquippableSkillStateMachine
{
    protected override void EquipImpl(Entity player)
    {
        var spriteComponent = PlayerServices.GetPlayerSpriteComponent(PlayerAnimation.Umbrella);
        player.SetAgentSprite(spriteComponent);
        player.SetSquish(Murder.Utilities.EaseKind.CircOut, Game.Now, time: 0.2f, intensity: 0.12f);

        // 0.6 scales gravity to 60% while equipped; unequipping removes the component rather than
        // setting it back to 1.
        player.SetGravityMultiplier(.6f);

        player.SetSkillEquipped(new SkillEquippedComponent(
            SkillEquippedFlags.UnequipOnInteractWithRange
              | SkillEquippedFlags.SupportLand,
            StopSelectedFlags.Sword
            | StopSelectedFlags.Sit
        ));
    }
    protected override void UnequipImpl(Entity player)
    {
        var spriteComponent = PlayerServices.GetPlayerSpriteComponent(PlayerAnimation.Idle);
        player.SetAgentSprite(spriteComponent);
        player.SetSquish(Murder.Utilities.EaseKind.CircOut, Game.Now, time: 0.2f, intensity: 0.12f);

        player.RemoveGravityMultiplier();

        player.RemoveSkillEquipped();
    }
}
