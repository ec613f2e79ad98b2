/*
 * Pushes the scenario from an entity's GameScenarioComponent through SaveServices when the
 * player's collision enters that entity, and pops the same scenario when the player leaves.
 * Collisions from any entity without a player component change nothing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(GameScenarioComponent))]
[Messager(typeof(OnCollisionMessage))]
internal class GameScenarioSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var collisionMessage = (OnCollisionMessage)message;

        //only player
        var collidedEntity = world.GetEntity(collisionMessage.EntityId);
        if (!collidedEntity.HasPlayer())
        {
            return;
        }

        GameScenarioComponent comp = entity.GetGameScenario();

        switch (collisionMessage.Movement)
        {
            case CollisionDirection.Enter:
                // Enter and exit pass the same comp.Scenario value, so each push from one area is
                // matched by a pop of that same scenario.
                SaveServices.PushScenario(comp.Scenario);
                break;
            case CollisionDirection.Exit:
                SaveServices.PopScenario(comp.Scenario);
                break;
        }
    }
}
