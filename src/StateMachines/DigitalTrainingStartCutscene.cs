/*
 * Runs a scripted training encounter as a coroutine state machine, where each state yields waits
 * and hands off with GoTo. SecondPart hides the NPC found by NpcId.Sword until the player
 * interacts with a trigger. It then freezes the player, walks them to an anchor, locks every door,
 * plays a dialogue and makes the NPC vanish. SpawnSkulls runs three enemy waves, and OnMessage
 * flags any death in the shared _died field. A wave that ends with that flag set restarts
 * SpawnSkulls from the top; clearing all three waves reopens the doors and moves to SpawnHookshot.
 */
using System;
using System.Collections.Generic;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Characters;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

public partial class DigitalTrainingStartCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Set by OnMessage on an OnDeathMessage, cleared at each entry to SpawnSkulls and checked
    /// after every wave.
    /// </summary>
    private bool _died;

    /// <summary>
    /// Serialized count of SpawnSkulls entries: the first run makes it 1 and any retry makes it 2
    /// or more, which AfterSkullAppeared uses to strip XP.
    /// </summary>
    [Bang.Serialize]
    [HideInEditor]
    private int _timesSpawnedSkulls;

    /// <summary>
    /// Prefab instantiated for every skull in all three waves.
    /// </summary>
    [Bang.Serialize, GameAssetId<PrefabAsset>]
    protected readonly Guid _skullPrefab = Guid.Empty;
    
    public DigitalTrainingStartCutscene() : base()
    {
        State(FirstPart);
    }

    IEnumerator<Wait> SecondPart()
    {
        var fang = NpcServices.FindEntityWithNpcId(World, NpcId.Sword);
        if (fang == null)
        {
            OnInvalidTarget("fang");
            yield break;
        }

        // The NPC is parked at the waves anchor and deactivated so it stays hidden until the
        // trigger is used.
        fang.SetPosition(FetchRequiredAnchor("waves", nameof(SecondPart)));
        fang.Deactivate();

        var target = FetchRequiredTarget("trigger2", nameof(SecondPart));
        yield return Wait.ForMessage<InteractMessage>(target);

        var player = World.GetUniqueEntityPlayer();
        var camera = World.GetUniqueEntityCameraFollow();
        
        // Both the freeze and the borders end when this block exits, before the wait for the
        // disappear animation.
        using (var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            fang.Activate();
            
            fang.PlaySpriteAnimation("appear", "idle");
            // Interaction and health children are disabled so the NPC can't be talked to or hurt
            // mid-scene; they come back after it disappears.
            fang.TryFetchChild("Interaction")?.Deactivate();
            fang.TryFetchChild("Health")?.Deactivate();

            var pos = FetchRequiredAnchor("fiona", nameof(SecondPart));
            player.SetMoveTo(pos);

            // Polls once per frame until the move-to ends, so the camera and dialogue start only
            // once the player has arrived.
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            
            camera.SetIdTarget(fang.EntityId);
            
            // Doors close before the fight and reopen only after the third wave.
            LockAllDoors();
            
            yield return Wait.ForSeconds(1.5f);
            yield return Wait.ForRoutine(Talk(_dialogs[4]));
            
            camera.RemoveIdTarget();
            fang.PlaySpriteAnimationOnce("disappear");
        }
        
        // This wait sits outside the using block, so the player is already free while the NPC's
        // disappear animation finishes.
        yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
        
        fang.TryFetchChild("Interaction")?.Activate();
        fang.TryFetchChild("Health")?.Activate();
        fang.Deactivate();
        
        yield return GoTo(SpawnSkulls);
    }
    
    IEnumerator<Wait> SpawnSkulls()
    {
        _timesSpawnedSkulls++;
        _died = false;
        
        var waves = FetchRequiredChild("Waves", nameof(SpawnSkulls));
        // Waves is reset here so a retry starts its sequence fresh before the first start message.
        waves.SendResetMessage();     
        
        yield return Wait.ForSeconds(1f);
        waves.SendStartMessage(); 
        yield return Wait.ForSeconds(1f);
        
        var e1 = AssetServices.Create(World, _skullPrefab);
        e1.SetGlobalPosition(FetchRequiredAnchor("en1", nameof(SpawnSkulls)));
        AfterSkullAppeared(e1);
        
        yield return Wait.ForSeconds(.15f);
        RoadSoundServices.Music(null, -1, 3, true);

        var e3 = AssetServices.Create(World, _skullPrefab);
        e3.SetGlobalPosition(FetchRequiredAnchor("en5", nameof(SpawnSkulls)));
        AfterSkullAppeared(e3);

        // Exits only once both skulls are destroyed, whether killed or otherwise removed.
        while (!e1.IsDestroyed || !e3.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }

        // GoTo restarts the state from the top, so dying in wave 1 replays wave 1 with the counter
        // at 2 and _died cleared.
        if (_died)
        {
            yield return GoTo(SpawnSkulls);
        }
        

        // wave 2
        yield return Wait.ForSeconds(2f);
        waves.SendStartMessage();  
        yield return Wait.ForSeconds(1f);
        
        e1 = AssetServices.Create(World, _skullPrefab);
        e1.SetGlobalPosition(FetchRequiredAnchor("en1", nameof(SpawnSkulls)));
        AfterSkullAppeared(e1);
        
        yield return Wait.ForSeconds(.15f);
        
        var e2 = AssetServices.Create(World, _skullPrefab);
        e2.SetGlobalPosition(FetchRequiredAnchor("en2", nameof(SpawnSkulls)));
        AfterSkullAppeared(e2);
        
        yield return Wait.ForSeconds(.2f);
        
        e3 = AssetServices.Create(World, _skullPrefab);
        e3.SetGlobalPosition(FetchRequiredAnchor("en5", nameof(SpawnSkulls)));
        AfterSkullAppeared(e3);
        
        while (!e1.IsDestroyed || !e2.IsDestroyed || !e3.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }

        // A death here also replays from wave 1, not wave 2.
        if (_died)
        {
            yield return GoTo(SpawnSkulls);
        }

        // wave 3
        yield return Wait.ForSeconds(2f);
        waves.SendStartMessage();  
        yield return Wait.ForSeconds(1f);
        
        e1 = AssetServices.Create(World, _skullPrefab);
        e1.SetGlobalPosition(FetchRequiredAnchor("en4", nameof(SpawnSkulls)));
        AfterSkullAppeared(e1);
        
        yield return Wait.ForSeconds(.15f);
        
        e2 = AssetServices.Create(World, _skullPrefab);
        e2.SetGlobalPosition(FetchRequiredAnchor("en3", nameof(SpawnSkulls)));
        AfterSkullAppeared(e2);
        
        yield return Wait.ForSeconds(.2f);

        e3 = AssetServices.Create(World, _skullPrefab);
        e3.SetGlobalPosition(FetchRequiredAnchor("en1", nameof(SpawnSkulls)));
        AfterSkullAppeared(e3);
        
        var e4 = AssetServices.Create(World, _skullPrefab);
        e4.SetGlobalPosition(FetchRequiredAnchor("en5", nameof(SpawnSkulls)));
        AfterSkullAppeared(e4);
        
        var e5 = AssetServices.Create(World, _skullPrefab);
        e5.SetGlobalPosition(FetchRequiredAnchor("en2", nameof(SpawnSkulls)));
        AfterSkullAppeared(e5);

        // Third wave spawns five skulls, three of them at once with no delay between.
        while (!e1.IsDestroyed || !e2.IsDestroyed || !e3.IsDestroyed || !e4.IsDestroyed || !e5.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }

        if (_died)
        {
            yield return GoTo(SpawnSkulls);
        }
        
        yield return Wait.ForSeconds(1f);
        waves.SendStartMessage();  
        yield return Wait.ForSeconds(1f);
        
        // Doors reopen only on a run where no death was flagged in any wave.
        UnlockAllDoors();
        
        RoadSoundServices.Music(null, -1, 0, true);
        
        yield return GoTo(SpawnHookshot);
    }

    IEnumerator<Wait> SpawnHookshot()
    {
        var fang = NpcServices.FindEntityWithNpcId(World, NpcId.Sword);
        if (fang != null)
        {
            fang.RemoveSkipOverridingDialogue();
        }
        
        var hook = FetchRequiredTarget("hookshot", nameof(SpawnHookshot));
        hook.Activate();

        // Wait.Stop ends the state machine after the target is shown.
        yield return Wait.Stop;
    }

    protected override void OnMessage(IMessage message)
    {
        // The base handler runs first; this override only adds the death flag.
        base.OnMessage(message);

        if (message is OnDeathMessage)
        {
            _died = true;
        }
    }

    private void LockAllDoors()
    {
        var doors = World.GetEntitiesWith(typeof(IsDoorComponent));
        foreach (var e in doors)
        {
            e.SendCloseMessage();
        }
    }
    
    private void UnlockAllDoors()
    {
        var doors = World.GetEntitiesWith(typeof(IsDoorComponent));
        foreach (var e in doors)
        {
            e.SendOpenMessage();
        }
    }

    private void AfterSkullAppeared(Entity e)
    {
        // Each skull plays its flipped appear animation and is set to be removed on death.
        e.PlayAnimationOverload("appear", AnimationOverloadProperties.Flipped );;
        e.SetKillOnDeath();
        
        // On the second and later runs each skull's drop keeps its other fields but gets Xp 0
        // through a record with-copy; skulls without a drop component are left unchanged.
        if (_timesSpawnedSkulls >= 2)
        {
            DropOnDeathComponent? dropOnDeath = e.TryGetDropOnDeath();
            if (dropOnDeath != null)
            {
                var dropOnDeathValue = dropOnDeath.GetValueOrDefault();
                e.SetDropOnDeath(dropOnDeathValue with { Xp = 0 });
            }
        }
        
        // Training marking is applied last, after the drop is adjusted.
        e.SetTraining();
    }
}
