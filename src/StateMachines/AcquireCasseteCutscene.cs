/*
 * Waits for an interaction on its entity, then, with play frozen and cinematic borders shown,
 * plays the entity's opening animation and adds the CasseteItem asset to the player's inventory.
 * WaitForInteraction hands control to DoScene, which ends the machine with Wait.Stop.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Utilities;
using Murder.Attributes;

namespace Road.StateMachines;

/// <summary>
/// Run a scene for item acquisition.
/// </summary>
public class AcquireCasseteCutscene : CutsceneStateMachine
{
    [GameAssetId<ItemAsset>]
    public readonly Guid CasseteItem = Guid.Empty;

    public AcquireCasseteCutscene()
    {
        State(WaitForInteraction);
    }

    public IEnumerator<Wait> WaitForInteraction()
    {
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(DoScene);
    }

    public IEnumerator<Wait> DoScene()
    {
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.Cutscene))
        using (new CinematicBorder(World))
        {
            var player = World.TryGetUniqueEntityPlayer();
            // Without a unique player entity the scene reports an invalid target and quits;
            // leaving the using blocks still disposes the freeze and the border.
            if (player is null)
            {
                OnInvalidTarget();
                yield break;
            }
            
            Entity.PlaySpriteAnimation("open", "opened");
            // The item is only granted after the "open" animation sends its completion message.
            yield return Wait.ForMessage<AnimationCompleteMessage>();
            
            ItemServices.AddItemToInventory(World, player, CasseteItem);

            // Play the sound
            SoundServices.Play(LibraryServices.GetSoundDatabase().DefaultAcquireItem);
            
            // Leave some extra seconds after it's done
            yield return Wait.ForSeconds(2.5f);
        }

        // Reached after both using blocks are disposed, so the freeze and borders are gone before
        // the machine stops.
        yield return Wait.Stop;
    }
}
