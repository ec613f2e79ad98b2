/*
 * Runs a scripted training-area sequence as a chain of coroutine states linked by GoTo. OnStart
 * resets save and sound values and places the player hidden at the "Start" anchor with full health
 * and stamina. Part2 waits for the player to interact with a trigger, introduces the sword, then
 * hands off to Part2Wave, which spawns three timed waves of skull enemies. Part2Wave restarts from
 * the first wave whenever OnMessage recorded a death during a wave, and the spawn count it keeps
 * also decides, in AfterSkullAppeared, whether skulls still give XP. Part3 switches the area to
 * corrupted visuals and, after another trigger, runs a glitching dialogue and the DrawTerminal
 * overlay before restoring visuals and moving to the target world.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Components.Characters;
using Road.Core;
using Road.Core.Graphics;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using Road.Systems.Ui;
using System.Collections.Immutable;
using System.Numerics;
using System.Text;
using Vector2 = System.Numerics.Vector2;

namespace Road.StateMachines;

[EventMessages("breakdown")]
public partial class DigitalWorldEntranceStateMachine : CutsceneStateMachine
{
    /// <summary>
    /// Set by OnMessage when an OnDeathMessage arrives and cleared at the start of every Part2Wave
    /// pass; checked after each wave to decide whether to start the waves over.
    /// </summary>
    private bool _died;
    /// <summary>
    /// Counts entries into Part2Wave, retries included; from the second entry on,
    /// AfterSkullAppeared sets spawned skulls' XP to zero.
    /// </summary>
    [Serialize, HideInEditor] private int _timesSpawnedSkulls = 0;
    /// <summary>
    /// Built lazily by the first DrawTerminal call and reused on later frames, so the long string
    /// is only assembled once.
    /// </summary>
    private string? _sorryString;

    [Serialize, GameAssetId<PrefabAsset>]    
    protected readonly Guid _skullPrefab = Guid.Empty;
    
    [Serialize, GameAssetId<PrefabAsset>]    
    private readonly Guid _swordFxPrefab = Guid.Empty;

    [Serialize] protected readonly SituationComponent _firstPartSwordInteraction = new();
    
    [Serialize] protected readonly ImmutableArray<SituationComponent> _swordHelpDialogues = [];
    [Serialize] protected readonly ImmutableArray<SituationComponent> _swordCrisisDialogues = [];
    [Serialize] protected readonly ImmutableArray<SituationComponent> _swordHelpPart2Dialogues = [];
    
    [Serialize] protected readonly LocalizedString _imSorry = new();
    [Serialize, GameAssetId<WorldAsset>] private readonly Guid _targetWorld = Guid.Empty;
    /// <summary>
    /// -1 means the terminal overlay has not started yet; DrawTerminal replaces it with the time of
    /// its first call.
    /// </summary>
    private float _startedGlitch = -1f;
    
    public DigitalWorldEntranceStateMachine()
    {
        State(Arrive);
    }

    /// <summary>
    /// Runs before any state coroutine, so the player is already hidden and placed when the first
    /// state begins.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        
        SaveServices.SetGameplayValue("FionaClothes", 3);
        SaveServices.SetSoundValue("SwordCorrupted", false);
        
        SaveServices.SetQuestValue("SwordQuestProgress", 2);
        
        SaveServices.SetSoundValue("Unrealism", true);
        SaveServices.SetSoundValue("VirtualClothes", 1);

        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Nothing in this block runs when no unique player entity exists, but the save values
        // above are still written.
        if (World.TryGetUniqueEntityPlayer() is Entity e) 
        {
            PlayerServices.InitializePlayer(World, e, NpcInitializeFlags.None);
            e.SetGlobalPosition(FetchRequiredAnchor("Start"));
            e.SetFacing(Direction.Up);
            // The player stays invisible until Part2 or Part3 calls RemoveAlpha.
            e.SetAlpha(0);
            
            // Health and stamina are refilled to their modified maximums, so the waves always
            // start from full resources.
            save.SetPlayerHealth(World, save.MaxHealthWithModifier);
            save.SetStamina(World, save.MaxStaminaWithModifiers, StaminaAlertStyle.NoAlert);
        }
    }

    public IEnumerator<Wait> Part2() 
    {
        Entity player = World.GetUniqueEntityPlayer();
        player.RemoveAlpha();

        Entity trigger2 = FetchRequiredTarget("trigger2");
        yield return Wait.ForMessage<InteractMessage>(trigger2);

        Entity camera = World.GetUniqueEntityCameraFollow();
        Entity sword = FetchRequiredTarget("sword");
        // Both scopes end when the using block exits, so everything between freezing and the final
        // camera move runs with the player frozen and cinematic borders shown.
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.ForcePlayerCollider))
        using (new CinematicBorder(World))
        {
            // Doors receive close messages here and are only opened again in Part3 through
            // UnlockAllDoors.
            LockAllDoors();

            yield return Wait.ForSeconds(0.4f);
            player.SetVerticalPosition(0f, -75f, true);

            yield return Wait.ForSeconds(0.5f);

            // Fang appears
            sword.Activate();
            sword.SetPosition(FetchRequiredAnchor("fang-p2"));
            sword.PlaySpriteAnimation("appear", "idle");
            player.TurnFaceTowards(sword, 0.25f);
            
            // The camera follows the sword while it appears and speaks, then switches to the fixed
            // "camera2b" anchor after the sword vanishes.
            camera.SetCameraFollow(true, sword);
            
            yield return Wait.ForMessage<AnimationCompleteMessage>(sword);
            
            // Indexes the array directly, so _swordHelpPart2Dialogues must hold at least one
            // entry; Part3 later needs a second.
            yield return Wait.ForRoutine(Talk(_swordHelpPart2Dialogues[0]));


            yield return Wait.ForSeconds(0.5f);
            // The sword is deactivated and replaced by a short-lived effect entity, so the sword
            // entity itself is left inactive.
            CreateSwordDisappearing(sword);

            yield return Wait.ForSeconds(1.5f);

            camera.SetCameraFollow(FetchRequiredAnchor("camera2b").ToPoint());
            yield return Wait.ForSeconds(1f);
        }

        yield return Wait.ForSeconds(1f);

        yield return GoTo(Part2Wave);
    }

    public IEnumerator<Wait> Part2Wave() 
    {
        _timesSpawnedSkulls++;
        _died = false;
        Entity sword = FetchRequiredTarget("sword");
        Entity computer = FetchRequiredChild("waves");

        // The "waves" child is reset on every pass, including retries, and then started once per
        // wave.
        computer.SendResetMessage();
        yield return Wait.ForSeconds(1f);
        SaveServices.SetSoundValue("MusicArrangement", 4);

        computer.SendStartMessage();
        yield return Wait.ForSeconds(1f);

        // First wave, just around the player
        Entity e1 = AssetServices.Create(World, _skullPrefab);
        e1.SetGlobalPosition(FetchRequiredAnchor("en1"));
        AfterSkullAppeared(e1);
        yield return Wait.ForSeconds(0.15f);
        Entity e3 = AssetServices.Create(World, _skullPrefab);
        e3.SetGlobalPosition(FetchRequiredAnchor("en5"));
        AfterSkullAppeared(e3);

        // Loops while any skull of the wave still exists; the wave only counts as finished when
        // every one is destroyed.
        while (!e1.IsDestroyed || !e3.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }
        // A death anywhere in the wave sends control back to the start of Part2Wave, which replays
        // the first wave with a higher spawn count.
        if (_died)
        {
            yield return GoTo(Part2Wave);
        }
        yield return Wait.ForSeconds(2f);

        // Second wave
        SaveServices.SetSoundValue("MusicArrangement", 5);
        computer.SendStartMessage();
        
        yield return Wait.ForSeconds(1f);

        e1 = AssetServices.Create(World, _skullPrefab);
        e1.SetGlobalPosition(FetchRequiredAnchor("en1"));
        AfterSkullAppeared(e1);

        yield return Wait.ForSeconds(0.15f);
        
        Entity e2 = AssetServices.Create(World, _skullPrefab);
        e2.SetGlobalPosition(FetchRequiredAnchor("en2"));
        AfterSkullAppeared(e2);

        yield return Wait.ForSeconds(0.2f);
        
        e3 = AssetServices.Create(World, _skullPrefab);
        e3.SetGlobalPosition(FetchRequiredAnchor("en5"));
        AfterSkullAppeared(e3);

        // Same completion rule as the first wave, now over three skulls.
        while (!e1.IsDestroyed || !e2.IsDestroyed || !e3.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }
        
        if (_died)
        {
            yield return GoTo(Part2Wave);
        }

        // Third wave
        yield return Wait.ForSeconds(2f);
        SaveServices.SetSoundValue("MusicArrangement", 6);
        computer.SendStartMessage();
        
        yield return Wait.ForSeconds(1f);

        e1 = AssetServices.Create(World, _skullPrefab);
        e1.SetGlobalPosition(FetchRequiredAnchor("en4"));
        AfterSkullAppeared(e1);

        yield return Wait.ForSeconds(0.15f);
        
        e2 = AssetServices.Create(World, _skullPrefab);
        e2.SetGlobalPosition(FetchRequiredAnchor("en3"));
        AfterSkullAppeared(e2);

        yield return Wait.ForSeconds(0.2f);
        
        e3 = AssetServices.Create(World, _skullPrefab);
        e3.SetGlobalPosition(FetchRequiredAnchor("en1"));
        AfterSkullAppeared(e3);
        
        // The last three skulls of this wave are created on the same frame, without the short
        // delays used for the earlier ones.
        Entity e4 = AssetServices.Create(World, _skullPrefab);
        e4.SetGlobalPosition(FetchRequiredAnchor("en5"));
        AfterSkullAppeared(e4);
        
        Entity e5 = AssetServices.Create(World, _skullPrefab);
        e5.SetGlobalPosition(FetchRequiredAnchor("en2"));
        AfterSkullAppeared(e5);

        // Passing this check with _died still false is the only way on to Part3.
        while (!e1.IsDestroyed || !e2.IsDestroyed || !e3.IsDestroyed || !e4.IsDestroyed || !e5.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }
        
        if (_died)
        {
            yield return GoTo(Part2Wave);
        }

        yield return Wait.ForSeconds(.1f);

        yield return GoTo(Part3);
    }

    public IEnumerator<Wait> Part3()
    {
        Entity camera = World.GetUniqueEntityCameraFollow();
        Entity sword = FetchRequiredTarget("sword");
        Entity player = World.GetUniqueEntityPlayer();
        player.RemoveAlpha();
        SoundServices.Stop(LibraryServices.GetSoundDatabase().Music.TrainingSword);
        // The null-forgiving cast assumes the active scene uses a RoadRenderContext; any other
        // context throws here.
        RoadRenderContext render = (RoadRenderContext)Game.Instance.ActiveScene?.RenderContext!;
        RoadEffectServices.SetNoise(render, true, true);
        Entity.SetImmediatelyApplyEffects();
        RoadEffectServices.SetGlitch(render, 0.1f);
        camera.SetCameraFollow(true);
        
        // Activates every entity with TrainingCorruptedComponent, including ones that start
        // deactivated.
        Corrupt(true);

        UnlockAllDoors();
        // Clears leftovers from the waves before the corrupted scene is shown.
        DisappearAllParticles();
        DisappearAllCorpses();

        sword.Activate();
        sword.PlaySpriteAnimation("pain_loop");
        sword.SetPosition(FetchRequiredAnchor("final"));
        player.SetPosition(FetchRequiredAnchor("camera2b"));
        player.StopMoving();

        player.SetFacing(Direction.Up);
        // Layer id 250 must match the RemovePaletteLayer call later in this method, or the digital
        // palette stays applied.
        render.AddPaletteLayer(250, new PaletteLayer("Digital Weird", new SinglePalette("palette_digital_2"), PaletteTarget.Main, 0.1f));
        yield return Wait.ForSeconds(0.1f);
        // Noise and glitch are shown for only 0.1 seconds to mask the scene change, then cleared.
        RoadEffectServices.SetNoise(render, false, false);
        RoadEffectServices.SetGlitch(render, 0f);

        Entity trigger3 = FetchRequiredTarget("trigger3");
        
        yield return Wait.ForMessage<InteractMessage>(trigger3);
        
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.ForcePlayerCollider))
        using (new CinematicBorder(World))
        {
            camera.SetCameraFollow(true, CameraStyle.DeadZone);
            camera.SetIdTarget(sword.EntityId);
            
            RoadEffectServices.SetGlitch(0.15f);
            RoadEffectServices.StartZoomFromCurrent(World, 1.15f, 10f);

            yield return Wait.ForSeconds(3f);

            // Needs _swordCrisisDialogues to hold at least two entries. Glitch strength rises with
            // each dialogue advance: 0.2, then 0.35, 0.45 and 0.6 after the third
            // NextDialogMessage.
            Entity talking = StartTalkOn(_swordCrisisDialogues[1]);
            RoadEffectServices.SetGlitch(0.2f);
            yield return Wait.ForMessage<NextDialogMessage>(talking);
            yield return Wait.NextFrame;
            RoadEffectServices.SetGlitch(0.35f);
            yield return Wait.ForMessage<NextDialogMessage>(talking);
            yield return Wait.NextFrame;
            RoadEffectServices.SetGlitch(0.45f);
            yield return Wait.ForMessage<NextDialogMessage>(talking);
            yield return Wait.NextFrame;
            RoadEffectServices.SetGlitch(0.6f);
            // The dialogue counts as finished once the talking entity has no state machine left.
            while (talking.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }

            RoadEffectServices.SetNoise(render, true, true);
            // The dialogue UI stays off while the terminal overlay draws and is turned back on
            // after the two-second zoom.
            World.DeactivateSystem<DialogueUiSystem>();
            yield return Wait.ForSeconds(0.05f);
            RoadEffectServices.SetNoise(render, false, false);

            Entity error = FetchRequiredChild("error");
            error.SendStartMessage();

            // The "breakdown" sound comes from the event declared in EventMessages on this class;
            // it plays persistently on the sword and is stopped below with the sword's entity id.
            var breakdownSound = SoundServices.TryGetSoundForEvent(Entity, "breakdown");
            if (breakdownSound != null) SoundServices.Play(breakdownSound.Value, sword, SoundLayer.Ambience, SoundProperties.Persist);
            
            SoundEventId fangSorry = PlayerServices.FindSwordEvent("words/imsorryimsorry-loop").GetValueOrDefault();
            // From here until RemoveCustomDraw, DrawTerminal is called as this entity's custom
            // draw.
            Entity.SetCustomDraw(DrawTerminal);

            RoadEffectServices.StartZoomFromCurrent(World, 2f, 6f);
            yield return Wait.ForSeconds(2f);
            
            World.ActivateSystem<DialogueUiSystem>();
            if (breakdownSound != null) SoundServices.Stop(breakdownSound.Value, false, sword.EntityId);
            SoundServices.Stop(fangSorry);

            camera.SetCameraFollow(true);
            RoadEffectServices.SetNoise(render, true, true);
            Entity.SetImmediatelyApplyEffects();

            error.Deactivate();
            

            Entity.RemoveCustomDraw();

            // Deactivates the corrupted entities activated earlier, returning the area to its
            // normal look.
            Corrupt(false);
            sword.Deactivate();
            // Removes the palette layer added under id 250.
            render.RemovePaletteLayer(250, 0.1f);
            RoadEffectServices.StartZoomFromCurrent(World, 1f, 0.05f);
            RoadEffectServices.SetGlitch(render, 0f);
            yield return Wait.ForSeconds(0.15f);
            RoadEffectServices.SetNoise(render, false, false);

            sword.Activate();
            sword.PlaySpriteAnimation("bzzt");
            yield return Wait.ForSeconds(1f);
            sword.PlaySpriteAnimation("idle");

            yield return Wait.ForSeconds(1f);

            yield return Wait.ForRoutine(Talk(_swordHelpPart2Dialogues[1]));
            
            SaveServices.SetSoundValue("Unrealism", false);
            SaveServices.SetSoundValue("VirtualClothes", 0);
            
            sword.PlaySpriteAnimationOnce("disappear");
            // The player's disappear animation is awaited with no timeout, while the sword's wait
            // below gives up after 3 seconds.
            player.PlayAnimationOverload("disappear", AnimationOverloadProperties.IgnoreProgress);
            
            yield return Wait.ForMessage<AnimationCompleteMessage>(player);
            player.SetAlpha(0f);
            yield return Wait.ForMessage<AnimationCompleteMessage>(sword, 3f);

            // Saves the player's position in this world before leaving it.
            SaveServices.GetOrCreateSave().TrackWorldPosition(World.Guid(), player.GetGlobalPosition().ToPoint());
            
            // The fade takes 0.9 seconds and the scene switch happens after 1 second; the world is
            // persisted at 0.95 seconds, between the two.
            RoadEffectServices.FadeInForSceneTransition(World, 0.9f, _targetWorld);
            LevelServices.SwitchSceneAfterSeconds(World, _targetWorld, 1f);
            yield return Wait.ForSeconds(0.95f);

            SaveServices.PersistWorld(World);
            yield return Wait.ForSeconds(0.1f);
        }
}

    #region Helpers

    /// <summary>
    /// Deactivates the sword and spawns the effect prefab at its position, copying the sword's
    /// event listener when it has one so the effect uses the same listener; the effect plays
    /// "disappear" once and destroys itself when the animation completes.
    /// </summary>
    private void CreateSwordDisappearing(Entity sword) 
    {
        sword.Deactivate();

        Entity fang = AssetServices.Create(World, _swordFxPrefab);
        if (sword.TryGetEventListener() is EventListenerComponent evtComponent)
        {
            fang.SetEventListener(evtComponent);
        }
        fang.SetPosition(sword.GetPosition());
        fang.PlaySpriteAnimationOnce("disappear");
        fang.SetDestroyOnAnimationComplete();
    }

    /// <summary>
    /// Plays the appear animation, marks the skull to be killed on death, and rewrites its drop
    /// component: items are always emptied, and XP is zeroed from the second Part2Wave pass on.
    /// Skulls without a DropOnDeathComponent are left without one.
    /// </summary>
    private void AfterSkullAppeared(Entity e)
    {
        e.PlayAnimationOverload("appear", AnimationOverloadProperties.IgnoreProgress);
        e.SetKillOnDeath();

        if (e.TryGetDropOnDeath() is DropOnDeathComponent dropOnDeath)
        {
            if (dropOnDeath.Items.Length > 0)
            {
                dropOnDeath = dropOnDeath with
                {
                    Items = []
                };
            }
            
            if (_timesSpawnedSkulls >= 2)
            {
                dropOnDeath = dropOnDeath with
                {
                    Xp = 0
                };
            }

            e.SetDropOnDeath(dropOnDeath);
        }

    }

    /// <summary>
    /// Sends a close message to each entity with IsDoorComponent that the query returns.
    /// </summary>
    private void LockAllDoors()
    {
        var doors = World.GetEntitiesWith(typeof(IsDoorComponent));
        foreach (var door in doors)
        {
            door.SendCloseMessage();
        }
    }

    /// <summary>
    /// Sends an opened message to each entity with IsDoorComponent that the query returns, undoing
    /// LockAllDoors.
    /// </summary>
    private void UnlockAllDoors()
    {
        var doors = World.GetEntitiesWith(typeof(IsDoorComponent));
        foreach (var door in doors)
        {
            door.SendOpenedMessage();
        }
    }

    /// <summary>
    /// Destroys every entity returned for DoNotPersistEntityOnSaveComponent, so anything with that
    /// component is removed, not only particles.
    /// </summary>
    private void DisappearAllParticles()
    {
        var particles = World.GetEntitiesWith(typeof(DoNotPersistEntityOnSaveComponent));
        foreach (var particle in particles)
        {
            particle.Destroy();
        }
    }

    private void DisappearAllCorpses()
    {
        var corpses = World.GetEntitiesWith(typeof(CorpseComponent));
        foreach (var corpse in corpses)
        {
            corpse.Destroy();
        }
    }

    /// <summary>
    /// Queries deactivated entities too, because the corrupted entities must be switched on from an
    /// inactive state.
    /// </summary>
    private void Corrupt(bool enable)
    {
        var texts = World.GetActivatedAndDeactivatedEntitiesWith(typeof(TrainingCorruptedComponent));
        foreach (var text in texts)
        {
            if (enable) text.Activate();
            else text.Deactivate();
        }
    }

    /// <summary>
    /// Draws the repeated apology text over the UI batch, revealing more characters as time passes;
    /// it does nothing on a render context that is not a RoadRenderContext.
    /// </summary>
    private void DrawTerminal(RenderContext render)
    {
        if (render is not RoadRenderContext roadRender) return;
        
        float timeGlitched = Game.Now - _startedGlitch;
        var magnitude = float.Clamp(timeGlitched / 3, 0, 1);
        
        // Both the start time and the cached string are set together here on the first call.
        if (_startedGlitch == -1f || _sorryString is null)
        {
            _startedGlitch = Game.Now;

            string word = _imSorry;
            // The text starts with a glitch tag and repeats the localized word 250 times.
            StringBuilder sorry = new StringBuilder("<glitch=.5/>");

            for (int i = 0; i < 250; i++)
            {
                sorry.Append($"{word}");
            }

            _sorryString = sorry.ToString();
        }

        RoadEffectServices.SetGlitch(roadRender, 0.6f);
        // Reveal starts at 400 characters and grows by 140 per second; for example, 2 seconds
        // after the start it shows 680.
        int characters = (int)(timeGlitched * 140) + 400;
        
        // The count is capped at the string length plus one.
        if (characters > _sorryString.Length + 1) characters = _sorryString.Length + 1;
        
        RenderServices.DrawText(render.UiBatch, 11, _sorryString, new Vector2(0, roadRender.Camera.Height / 2f - 50), roadRender.Camera.Width, characters, new DrawInfo(Palette.Colors[12], 0.09f));
    }

    #endregion

    /// <summary>
    /// Base handling runs first, then any OnDeathMessage marks the current wave as failed for
    /// Part2Wave.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is OnDeathMessage)
        {
            _died = true;
        }
    }
}
