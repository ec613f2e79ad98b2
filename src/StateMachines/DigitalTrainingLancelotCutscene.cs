/*
 * Runs a scripted training cutscene as a coroutine state machine, where each state is an iterator
 * that yields waits and hands off with GoTo. It starts in WaitUntilTrigger, and an interaction
 * with the trigger entity leads to TriggerLancelot, which walks the sword NPC into place and moves
 * on to FangFight. In FangFight the camera follows the NPC through a jump, a swap to a
 * transformation entity and screen effects before WalkToFang. FightEnemies is a timed wave that
 * spawns shadow prefabs through ChooseAnchor and SpawnEnemyAt, then also goes to FangFight. Scene
 * targets and anchors are looked up by name when each state needs them.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;
using Road.Systems.Damage;
using Road.Systems.Player;

namespace Road.StateMachines;

[EventMessages("strike", "wind-gust", "fiona-wait", "fiona-jump")]
public partial class DigitalTrainingLancelotCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Prefab asset instantiated for every shadow in SpawnEnemyAt.
    /// </summary>
    [GameAssetId<PrefabAsset>]
    public readonly Guid ShadowEnemy = Guid.Empty;

    /// <summary>
    /// Health child entities of spawned shadows, appended by SpawnEnemyAt after their health is
    /// set.
    /// </summary>
    private readonly List<Entity> _shadows = new();

    /// <summary>
    /// Cap on FightEnemies' spawn counter; since that counter starts at 4, at most 36 shadows can
    /// spawn in one wave.
    /// </summary>
    private const int MaxShadows = 40;
    /// <summary>
    /// Minimum gap between spawns; within the 4.5 second wave this allows about five spawns, far
    /// below MaxShadows.
    /// </summary>
    private const float TimeBetweenEnemySpawns = 0.75f;

    public DigitalTrainingLancelotCutscene() : base()
    {
        // First state; nothing else runs until the trigger receives an interaction.
        State(WaitUntilTrigger);
    }

    private IEnumerator<Wait> WaitUntilTrigger()
    {
        Entity trigger = FetchRequiredTarget("trigger2", nameof(WaitUntilTrigger));
        // The cutscene stays idle until an InteractMessage reaches the trigger entity.
        yield return Wait.ForMessage<InteractMessage>(trigger);
        yield return GoTo(TriggerLancelot);
    }
    
    private IEnumerator<Wait> TriggerLancelot()
    {
        // The player stays stopped and the cinematic border shown while this state's scope is
        // alive.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var downborder = new CinematicBorder(World);

        Entity lancelot = Services.NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.None);

        // Lancelot neither reacts to hits nor offers interaction during the walk, while its damage
        // child is switched on.
        lancelot.TryFetchChild("ReactOnHit")?.Deactivate();
        lancelot.TryFetchChild("Interaction")?.Deactivate();
        
        lancelot.SetOverrideAgentSpeed(100);
        
        lancelot.TryFetchChild("OverpoweredDamage")?.Activate();
        
        // Teleporting to lancelot1 first makes the walk to lancelot2 start from the same place
        // every time.
        lancelot.SetPosition(FetchRequiredAnchor("lancelot1", nameof(TriggerLancelot)));
        lancelot.SetMoveTo(FetchRequiredAnchor("lancelot2", nameof(TriggerLancelot)));

        // The move is not awaited; the next state begins after 2.25 seconds whether or not
        // Lancelot has arrived.
        yield return Wait.ForSeconds(2.25f);
                        
        yield return GoTo(FangFight);
    }

    /// <summary>
    /// Waits for Lancelot's current animation to complete, then removes the head's alpha component.
    /// </summary>
    private static IEnumerator<Wait> AppearLancelot(Entity lancelot, Entity head)
    {
        yield return Wait.ForMessage<AnimationCompleteMessage>(lancelot);

        head.RemoveAlpha();
    }

    private IEnumerator<Wait> TriggerTransformation()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var downborder = new CinematicBorder(World);

        Entity lancelot = FetchRequiredTarget("lancelot-transform", nameof(TriggerTransformation));
        Entity lanhead = FetchRequiredTarget("lancelot-head", nameof(TriggerTransformation));
        Entity player = World.GetUniqueEntityPlayer()!;

        // Speeds the world to 1.2 and completes the region's fade-in at once so the new scale
        // applies immediately.
        TimeScaleRegion region = Game.Instance.CreateTimeScaleRegion(1.20f);
        region.CompleteFadeInDuration();

        World.ActivateSystem<RecoverPlayerHealthSystem>();

        FetchRequiredTarget("wind", nameof(TriggerTransformation)).RemoveDisableParticleSystem();

        lancelot.SendAnimationEventMessage("strike");

        SpriteAsset anim = Game.Data.GetAsset<SpriteAsset>(lancelot.GetSprite().AnimationGuid);
        // The wait ends 0.65 s before the death clip finishes; a 2 s clip gives a 1.35 s wait.
        float length = anim.Animations["death"].AnimationDuration - 0.65f;

        DiskSoundServices.TriggerDiskSound(DiskKind.Disk4, length - 0.5f);

        yield return Wait.ForSeconds(length);

        // After the strike the head is hidden and the body parked at the bushes anchor while the
        // player walks to their mark.
        lanhead.Deactivate();

        lancelot.SetPosition(FetchRequiredAnchor("fiona-bushes", nameof(TriggerTransformation)));

        player.SetMoveTo(FetchRequiredAnchor("fiona-lancelot", nameof(TriggerTransformation)));
    }

    private IEnumerator<Wait> FightEnemies()
    {
        World.ActivateSystem<RecoverPlayerHealthSystem>();

        // The camera is pinned to the camera4 anchor for the whole wave.
        World.GetUniqueEntityCameraFollow().SetCameraFollow(FetchRequiredAnchor("camera4", nameof(FightEnemies)).ToPoint());

        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Ensures the Panic buff is added only once, on the first frame health is 3 or lower.
        bool panicked = false;

        float startedAt = Game.Now;
        float spawnedLastAt = Game.Now;
        int enemiesSpawned = 4;
        while (true)
        {
            if (save.Health <= 3 && !panicked)
            {
                Entity player = World.GetUniqueEntityPlayer();
                save.AddBuff(World, player, library.Buffs.Panic.Guid, true);
                panicked = true;
            }

            // The wave ends 4.5 seconds after it began, regardless of how many shadows are alive.
            if (startedAt + 4.5f < Game.Now)
            {
                break;
            }

            // Strict comparison means the first spawn comes just over 0.75 s after the wave
            // starts.
            if (enemiesSpawned < MaxShadows && spawnedLastAt + TimeBetweenEnemySpawns < Game.Now)
            {
                string anchor = ChooseAnchor();
                SpawnEnemyAt(anchor);
                spawnedLastAt = Game.Now;
                enemiesSpawned++;
            }

            yield return Wait.NextFrame;
        }

        yield return GoTo(FangFight);
    }

    private IEnumerator<Wait> FangFight()
    {
        FetchRequiredTarget("lancelot-collider2", nameof(FangFight)).Deactivate();

        // Lancelot is fetched and set up again here rather than reused from TriggerLancelot, so
        // this state also works when entered from FightEnemies.
        Entity lancelot = Services.NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual, NpcInitializeFlags.None);

        lancelot.TryFetchChild("ReactOnHit")?.Deactivate();
        lancelot.TryFetchChild("Interaction")?.Deactivate();

        lancelot.SetOverrideAgentSpeed(100);

        lancelot.TryFetchChild("OverpoweredDamage")?.Activate();

        lancelot.SetPosition(FetchRequiredAnchor("fang1", nameof(FangFight)));
        lancelot.SetMoveTo(FetchRequiredAnchor("fang2", nameof(FangFight)));

        yield return Wait.ForSeconds(2.25f);

        using (FreezeForCutscene freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (CinematicBorder border = new CinematicBorder(World))
        {
            // Slight speed-up for the run; the scale drops to 0.8 for the jump wind-up and returns
            // to 1 once the jump is under way.
            Game.Instance.TimeScale = 1.1f;

            World.ActivateSystem<DamageColliderSystem>();

            Entity camera = World.GetUniqueEntityCameraFollow();
            camera.SetCameraFollow(true);
            camera.SetIdTarget(lancelot.EntityId);

            lancelot.SendAnimationEventMessage("words/no-urgent");

            // Polls each frame so the rest of the sequence starts only once Lancelot has stopped
            // at fang2.
            while (RoadEntityServices.IsMoving(lancelot))
            {
                yield return Wait.NextFrame;
            }

            Entity player = World.GetUniqueEntityPlayer();
            player.SetFacing(Direction.Right);

            lancelot.TryFetchChild("OverpoweredDamage")?.Deactivate();

            Game.Instance.TimeScale = 0.8f;

            lancelot.SendAnimationEventMessage("words/die-urgent");
            lancelot.SetDisableDropShadow();

            // jump_prepare plays once; its AnimationCompleteMessage gates the relocation to fang3.
            EntityServices.PlayAnimationOverload(lancelot, "jump_prepare", AnimationOverloadProperties.IgnoreFacing, 0, null);

            yield return Wait.ForMessage<AnimationCompleteMessage>(lancelot);

            lancelot.SetPosition(FetchRequiredAnchor("fang3", nameof(FangFight)));
            EntityServices.PlayAnimationOverload(lancelot, "jump_motion_e", AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreFacing, 300, null);

            yield return Wait.ForSeconds(0.05f);

            EntityServices.PlayAnimationOverload(lancelot, "jump_e", AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreFacing, 300, null);
            // The jump is a 3 second QuartInOut move to fang3b, but only 1 second passes before
            // Lancelot is deactivated below.
            lancelot.SetMoveToPerfect(FetchRequiredAnchor("fang3b", nameof(FangFight)), 3f, EaseKind.QuartInOut);

            Game.Instance.TimeScale = 1f;

            yield return Wait.ForSeconds(1f);

            // Noise covers the 0.15 s swap from the NPC to the transformation entity and is then
            // replaced by a 0.2 glitch.
            RoadEffectServices.SetNoise(true);

            Entity transform = FetchRequiredTarget("lancelot-transform", nameof(FangFight));
            FetchRequiredTarget("lancelot-head", nameof(FangFight)).Deactivate();

            lancelot.Deactivate();

            // Sent from the cutscene's own entity; strike is one of the event names declared on
            // the class.
            Entity.SendAnimationEventMessage("strike");
            EntityServices.PlaySpriteAnimation(transform, "death");

            player.SetPosition(FetchRequiredAnchor("player", nameof(FangFight)));

            yield return Wait.ForSeconds(0.15f);

            RoadEffectServices.SetNoise(false);
            RoadEffectServices.SetGlitch(0.2f);

            FetchRequiredTarget("wind", nameof(FangFight)).RemoveDisableParticleSystem();

            camera.RemoveIdTarget();
            // Follow target goes back to lancelot, which is deactivated by this point.
            camera.SetCameraFollow(true, lancelot);
        }

        yield return GoTo(WalkToFang);
    }

    /// <summary>
    /// Never finishes, so whoever runs it has to stop it. The Remap input is 1 when the player's x
    /// reaches goalDistance and 0 when it is maxDistance short of it, e.g. goal 200, max 100, x 150
    /// gives 0.5, mapped onto the 1 to 1.2 range.
    /// </summary>
    private static IEnumerator<Wait> ZoomAsItGetCloser(World world, Entity player, float goalDistance, float maxDistance)
    {
        RoadRenderContext render = RoadRenderServices.GetRoadRenderContextForCutscene();

        // Starting at zero makes the first frame shake.
        float nextScreenShakeAt = 0f;
        // The cast requires the world to be a MonoWorld.
        Camera2D camera = ((MonoWorld)world).Camera;

        while (true)
        {
            float x = player.GetPosition().X;
            float zoom = Calculator.Remap(1f - (goalDistance - x) / maxDistance, 1f, 1.2f);

            if (nextScreenShakeAt < Game.Now)
            {
                // Shakes come at random intervals of 2 to 4 seconds.
                nextScreenShakeAt = Game.Now + Game.Random.NextFloat(2f, 4f);
                camera.Shake(0.5f, 0.15f);
            }

            // World and UI zoom are kept equal every frame.
            render.Zoom = zoom;
            render.UiZoom = zoom;

            yield return Wait.NextFrame;
        }
    }

    private string ChooseAnchor()
    {
        // Anchor names are numbers drawn from this range; anchors 13 to 16 at its top get special
        // handling in SpawnEnemyAt.
        return Game.Random.Next(4, 17).ToString();
    }

    private void SpawnEnemyAt(string anchor)
    {
        Entity entity = AssetServices.Create(World, ShadowEnemy);
        entity.SetPosition(FetchRequiredAnchor(anchor, nameof(SpawnEnemyAt)));

        // Shadows at anchors 13 to 16 face down-left and lose their collider.
        if (anchor == "13" || anchor == "14" || anchor == "15" || anchor == "16")
        {
            entity.SetFacing(Direction.DownLeft);
            entity.RemoveCollider();
        }

        entity.RemoveDropOnDeath();

        // A shadow without a Health child still spawns but keeps its prefab health and is not
        // tracked in _shadows.
        Entity? health = entity.TryFetchChild("Health");
        if (health is not null)
        {
            HealthComponent hc = health.GetHealth();
            // Max and current are both set to 25, so every shadow starts at full health.
            hc.MaxHealth = 25;
            hc.Health = 25;
            health.SetHealth(hc);
            _shadows.Add(health);
        }
    }

    private void SendFionaWait()
    {
        // Sends the fiona-wait event from the cutscene's own entity.
        Entity.SendAnimationEventMessage("fiona-wait");
    }
}
