/*
 * Clones the player when a StartMessage arrives. The player is hidden and frozen while a clone
 * effect plays, then moved to the effect's "Right" child, and a non-player copy running its own
 * CloneStateMachine appears at the "Left" child. After CooldownDuration seconds the device plays
 * "off" and waits for the next StartMessage.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Physics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using Road.Services;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Utilities.Attributes;

namespace Road.StateMachines;

public class DuplicatorStateMachine : StateMachine
{
    public readonly Direction MirrorDirection;

    [GameAssetId<PrefabAsset>]
    public readonly Guid CloneCorpse;
    [GameAssetId<PrefabAsset>]
    public readonly Guid CloneEffect;
    
    [Tooltip("The amount of time before the duplicator resets")]
    public readonly float CooldownDuration = 7f;

    public readonly float CloneLifetime = 15f;
    
    protected override bool PersistStateOnSave => false;

    public DuplicatorStateMachine()
    {
        State(On);
    }
    
    IEnumerator<Wait> On()
    {
        yield return Wait.ForMessage<StartMessage>();
        
        yield return Wait.ForSeconds(0.5f);

        yield return GoTo(Duplicate);
    }

    IEnumerator<Wait> Duplicate()
    {
        // A point one grid cell from the duplicator in MirrorDirection.
        Vector2 mirroredLocation = Entity.GetGlobalPosition() + MirrorDirection.ToVector() * Grid.CellSize;

        var player = World.TryGetUniqueEntity<PlayerComponent>();
        // Without a unique player entity, the state ends and never returns to On.
        if (player is null)
            yield break;
        
        //animate
        player.SetAlpha(0f);
        var animation = AssetServices.Create(World, CloneEffect);   
        // The using block releases the freeze as soon as the effect entity reports that its
        // animation has finished.
        using (var disableControl = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            animation.SetPosition(player.GetGlobalPosition());
            
            EntityServices.PlaySpriteAnimationOnce(animation, "clone_h");
            yield return Wait.ForMessage<AnimationCompleteMessage>(animation);
        }
        
        //animate done
        player.SetAlpha(1f);
        
        var leftEmptySprite = animation.TryFetchChild("Left");
        var rightEmptySprite = animation.TryFetchChild("Right");
        // Both children are needed to place the player and the clone, so if either is missing the
        // state ends before any clone is made.
        if (leftEmptySprite is null || rightEmptySprite is null)
            yield break;
        
        player.SetGlobalPosition(rightEmptySprite.GetGlobalPosition());
        
        var clone = PlayerServices.CreatePlayer(World);
        // The clone is built like a player but loses its player component, so only the original
        // keeps it.
        clone.RemovePlayer();
        
        clone.SetStateMachine(new StateMachineComponent<CloneStateMachine>(new CloneStateMachine(MirrorDirection, CloneLifetime)));
        
        clone.SetGlobalPosition(mirroredLocation);
        
        clone.SetPlayerClone();
        clone.SetHasCorpse(CloneCorpse);

        // This final position replaces the mirrored location set above.
        clone.SetGlobalPosition(leftEmptySprite.GetGlobalPosition());

        animation.Destroy();

        yield return Wait.ForSeconds(CooldownDuration);
        
        //udpate sprite animations
        EntityServices.PlaySpriteAnimation(Entity, "off");
        
        yield return GoTo(On);
    }
}
