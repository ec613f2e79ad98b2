/*
 * Runs the cutscene that ends a sword fight and leaves a world. OnStart places the player at the
 * "start" anchor facing up. Breakdown freezes the player and disables the sword, then turns the
 * player toward it, plays dialogue and a fall animation, and layers palette, noise, glitch and
 * flash effects. It then fades out, records the entrance and queues the move to TargetWorld.
 * DebugOnly sets up the player and starts the sword, waits for the sword's fatal damage and then
 * goes to Breakdown, while OnMessage tracks attack attempts and resets the sword when a death
 * message arrives.
 */
using Bang.StateMachines;
using Murder.Messages;
using Murder;
using Bang.Entities;
using Murder.Utilities;
using System.Numerics;
using static Road.Services.RoadEffectServices;
using static Murder.Services.RenderServices;
using Bang;
using Bang.Systems;
using Bang.Components;
using Murder.Attributes;
using Bang.Contexts;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Services;
using Road.Assets;
using System.Collections.Immutable;
using Road.Core;
using Bang.Components;
using Road.Services;
using Murder.Utilities.Attributes;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using static Road.Services.LibraryServices;
using Murder.Helpers;
using Murder.Assets;
using Murder.Assets.Graphics;
using Road.Messages;
using Road.Core.Graphics;

namespace Road.StateMachines;

public class DigitalSnowFightStateMachine : CutsceneStateMachine
{
    bool _attacked = false;

    /// <summary>
    /// Goes up by one for each AttemptedToAttackMessage and drops back to zero when an
    /// OnDeathMessage is handled.
    /// </summary>
    int _evadedSuccessfully = 0;

    [GameAssetId<SpriteAsset>] public readonly Guid SwordFx;
    [GameAssetId<SpriteAsset>] public readonly Guid SwordFlash;

    /// <summary>
    /// Holds the Game.Now time at which the flash began; Draw measures elapsed time from it for
    /// both the fade and the animation start.
    /// </summary>
    float _startedFlash;

    public readonly SituationComponent _bailSucceed = new();
    public readonly SituationComponent _bailFailed = new();

    /// <summary>
    /// Used three times in Breakdown: as the fade target, as the destination of the tracked
    /// entrance, and as the world queued for transition.
    /// </summary>
    [GameAssetId<WorldAsset>, Serialize] public readonly Guid TargetWorld = Guid.Empty;

    /// <summary>
    /// The same id is passed as both the source and the destination entrance when the transition is
    /// tracked.
    /// </summary>
    public readonly string EntranceId = "terminal";

    public DigitalSnowFightStateMachine()
    {
        State(Arrive);
    }

    protected override void OnStart()
    {
        base.OnStart();

        Entity player = World.GetUniqueEntityPlayer();
        player.SetPosition(FetchRequiredAnchor("start"));
        player.SetFacing(Direction.Up);
    }

    public IEnumerator<Wait> Arrive()
    {
        yield break;
    }

    public IEnumerator<Wait> Breakdown()
    {
        Entity player = World.GetUniqueEntityPlayer();
        Entity sword = FetchRequiredTarget("sword");

        Entity camera = World.GetUniqueEntityCameraFollow();

        var sounds = Road.Services.LibraryServices.GetSoundDatabase();

        Entity? computer = Entity.TryFetchChild("computer");

        // The using declarations keep the player frozen and the cinematic border shown until the
        // routine ends and they are disposed.
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var __ = new CinematicBorder(World);

        yield return Wait.ForFrames(1);

        // Stop the sword from being able to do anything.
        sword.SetAgentPause();
        sword.PlayAnimationOverload(["death", "death_idle"], AnimationOverloadProperties.Loop | AnimationOverloadProperties.PauseUntilComplete);


        Murder.Services.SoundServices.Stop(sounds.Music.TrainingDash);


        // This vector points from the player to the sword; it sets the player's facing and also
        // picks the fall animation below.
        Vector2 faceSword = sword.GetGlobalPosition() - player.GetGlobalPosition();

        Direction from = DirectionHelper.FromVector(faceSword);

        player.SetFacing(from);
        camera.SetCameraFollow(true);
        camera.SetIdTarget(sword.EntityId);

        yield return Wait.ForSeconds(2);

        StartZoom(World, 1, 1.15f, 15);

        yield return Wait.ForSeconds(2);

        Entity.SetOverrideSpeakerDefaultPortrait("tense", "Hurt");
        yield return Wait.ForRoutine(Talk(_dialogs[5]));

        yield return Wait.ForSeconds(0.2f);

        // Warn the computer that this fight started.
        computer?.SendStartMessage();
        computer?.SetAutomaticNextDialogue();

        // Play the fall animation.
        ImmutableArray<string> anims = ImmutableArray<string>.Empty;
        AnimationOverloadProperties props = AnimationOverloadProperties.PauseUntilComplete;
        // Only three of the four directions have a case. If the sword is below the player, anims
        // stays empty and no fall animation plays. For example, with the sword 10 units left
        // (faceSword = (-10, 0)) the result is Left, which plays the side fall mirrored.
        switch (DirectionHelper.FromVectorWith4Directions(faceSword))
        {
            case Direction.Up:
                anims = ["fall_back", "fallen"];
                break;
            case Direction.Right:
                anims = ["fall_e", "fallen_e"];
                break;
            case Direction.Left:
                anims = ["fall_e", "fallen_e"];
                props |= AnimationOverloadProperties.FLIP_HORIZONTAL;
                break;
        }

        if (!anims.IsEmpty)
        {
            Guid bank = Road.Services.LibraryServices.TryGetAnimation(PlayerAnimation.FallSide);
            player.PlayAnimationOverload(anims, props, 0, bank);
        }

        yield return Wait.ForSeconds(0.2f);

        // Add the graphical glitches.
        var render = RoadRenderServices.TryGetRoadRenderContext();

        // Two layers, 300 and 301, apply the same palette: one to the main target and one to the
        // mask.
        render.AddPaletteLayer(300, new PaletteLayer("Creepy",
                new SinglePalette("palette_digital"),
                PaletteTarget.Main, 0.1f));

        render.AddPaletteLayer(301, new PaletteLayer("Creepy Mask",
                        new SinglePalette("palette_digital"),
                        PaletteTarget.Mask, 0.1f));

        // Equip the power of digital fx.
        sword.SetDisableDropShadow();
        sword.PlayAnimationOverload("pain_loop",
            AnimationOverloadProperties.Loop | AnimationOverloadProperties.PauseUntilComplete, 0, SwordFx);

        // Noise is turned on and then off after 0.05 seconds, giving a single short burst.
        SetNoise(render, true);
        yield return Wait.ForSeconds(0.05f);
        SetNoise(render, false);

        yield return Wait.ForSeconds(0.2f);
        Entity.SetDoNotAllowToSkipDialogue();
        Entity.SetOverrideSpeakerDefaultPortrait("afraid", "Hurt");
        yield return Wait.ForSeconds(0.75f);

        yield return Wait.ForRoutine(Talk(_dialogs[6]));

        // The start time is stored before the custom draw is installed, so the flash's first frame
        // is measured from this moment.
        _startedFlash = Game.Now;
        RoadEffectServices.SetGlitch(render, glitch: 0.55f);
        Entity.SetCustomDraw(Draw);

        yield return Wait.ForSeconds(0.1f);

        StartZoomFromCurrent(World, 1.5f, 0.5f);

        RoadEffectServices.SetGlitch(render, 0.6f);

        computer?.SendStartMessage();

        // The 0.2 second wait that follows matches the fade length, so saving and the transition
        // happen once the fade has run.
        FadeInForSceneTransition(World, 0.2f, TargetWorld);

        yield return Wait.ForSeconds(0.2f);

        Road.Services.SaveServices.TrackNextWorldEntrance(World.Guid(), EntranceId, TargetWorld, EntranceId);
        // The entrance and this gameplay value are written before the world transition is queued.
        Road.Services.SaveServices.SetGameplayValue("IsInsideSimulation", false);

        Murder.Services.SoundServices.Stop(SoundLayer.Ambience);
        Murder.Services.SoundServices.Stop(SoundLayer.Sfx);

        Game.Instance.QueueWorldTransition(TargetWorld);
    }

    public IEnumerator<Wait> DebugOnly()
    {
        Entity player = World.GetUniqueEntityPlayer();
        Road.Services.SaveServices.SetGameplayValue("FionaClothes", 1);
        Road.Services.PlayerServices.InitializePlayer(World, player);



        Entity sword = FetchRequiredTarget("sword");
        sword.SendStartMessage();
        sword.SendStartMessage();
        sword.SendStartMessage();
        yield return Wait.ForMessage<FatalDamageMessage>(sword);

        yield return GoTo(Breakdown);
    }

    /// <summary>
    /// Draws the white flash sprite over the camera position on the UI batch, but only when the
    /// context is a RoadRenderContext.
    /// </summary>
    void Draw(RenderContext render)
    {
        if (render is not RoadRenderContext roadRenderContext)
        {
            return;
        }

        float alpha = 0.6f;
        float duration = 0.45f;
        // Elapsed time is clamped against 0.45 seconds and eased. At 0.225 seconds this gives
        // CubeOut(0.5) = 0.875, and with the 0.6 alpha the flash is drawn at about 0.525 of full
        // white.
        float opacity = Ease.CubeOut(Calculator.ClampTime(Game.Now - _startedFlash, duration));

        RenderServices.DrawSprite(render.GameUiBatch, SwordFlash, render.Camera.Position, new DrawInfo(0)
        {
            Color = Color.White * opacity * alpha
        },
        new AnimationInfo()
        {
            Start = _startedFlash,
            UseScaledTime = true
        });
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        // The base handler runs first, and then only these two message types are acted on.
        switch (message)
        {
            case AttemptedToAttackMessage _:
                _evadedSuccessfully++;
                _attacked = true;
                break;
            case OnDeathMessage _:
                // On death the sword is reset and the attempt counter returns to zero, so a retry
                // starts fresh.
                Entity sword = FetchRequiredTarget("sword");
                sword.SendResetMessage();
                _evadedSuccessfully = 0;
                break;
        }
    }

}

/// <summary>
/// A minimal cutscene state machine: on start it blocks player death on its entity, and its only
/// state finishes immediately.
/// </summary>
public class DigitalSnowFightRespawnerStateMachine : CutsceneStateMachine
{
    public DigitalSnowFightRespawnerStateMachine()
    {
        State(Watch);
    }

    protected override void OnStart()
    {
        Entity.SetBlockPlayerDeath();
    }

    public IEnumerator<Wait> Watch()
    {
        yield break;
    }
}

/// <summary>
/// Carries a DigitalWindowsProperties value in a message; the explicit parameterless constructor
/// makes new ChangeWindowMessage() run the field initializer, which gives None.
/// </summary>
public readonly struct ChangeWindowMessage : IMessage
{
    public readonly DigitalWindowsProperties Flags = DigitalWindowsProperties.None;

    public ChangeWindowMessage() { }

    public ChangeWindowMessage(DigitalWindowsProperties flags)
    {
        Flags = flags;
    }
}
