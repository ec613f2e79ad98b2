/*
 * Spawns the shovel action when an agent with a shovel equipped presses button 11 or 1. The action
 * prefab comes from the road library. It is placed at the agent's global position, and the agent
 * is set as its owner.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Input;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems
{
    [Filter(typeof(ShovelEquippedComponent))]
    [Messager(typeof(AgentInputMessage))]
    public class ShovelInputSystem : IMessagerSystem
    {        
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is not AgentInputMessage inputs)
            {
                return;
            }
            
            if (inputs.Button == 11 || inputs.Button == 1)
            {
                // Only the press counts, so holding a button creates a single action rather than
                // one per message.
                if (inputs.InputStyle == InputStyle.Press)
                {
                    // Spawn the shovel action at the agent's position.
                    RoadLibraryAsset roadLibrary = LibraryServices.GetRoadLibrary();
                    var action = Game.Data.GetPrefab(roadLibrary.ShovelPrefabAction)
                                        .CreateAndFetch(world);

                    action.SetGlobalPosition(entity.GetGlobalPosition());
                    // The action keeps the agent's id as its owner, tying the spawned action back
                    // to whoever used the shovel.
                    action.SetOwner(entity.EntityId);
                }
            }
        }
    }
}
