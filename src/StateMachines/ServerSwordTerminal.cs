/*
 * Runs a terminal cutscene and the terminal's later interaction as a coroutine state machine, in
 * which each state yields Wait values and hands off with GoTo. Idle reads two serialized flags to
 * pick the next state, or waits for the player to enter the "approach" trigger. FirstTimeTurnOn
 * plays the first sequence, installs DrawTerminal1 and then DrawTerminal2 as the entity's custom
 * draw, sets _teleported, persists the world and switches scene. WaitToGoBack later restores the
 * player, draws DrawBlank and then DrawTerminal3, advances the save and ends in InteractNormally,
 * which loops once per interaction. The draw callbacks share _computerStart as their clock and use
 * _blinked and _lastLength so that event messages are sent only when something changes.
 */
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Core;
using Road.Core.Graphics;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System.ComponentModel.DataAnnotations;
using System.Numerics;
using System.Runtime.InteropServices;
using Bang;
using Murder.Assets;
using Murder.Assets.Graphics;
using Bang.Entities;
using Helpers = Murder.Helpers;
using Utilities = Murder.Utilities;

namespace Road.StateMachines;

/// <summary>
/// These are the event message names the entity sends through SendAnimationEventMessage: "online"
/// when the terminal display starts, and the other two from the draw callbacks.
/// </summary>
[EventMessages("terminal_blink", "terminal_letter", "online")]
public class ServerSwordTerminal : CutsceneStateMachine
{
    /// <summary>
    /// The running coroutine is not saved, so progress across saves is carried by the serialized
    /// _turnedOn and _teleported flags that Idle reads.
    /// </summary>
    protected override bool PersistStateOnSave => false;
    #region Entity Exposed Props
    /// <summary>
    /// This sprite provides the "appear", "sword-appear", "idle" and "sword-idle" animations that
    /// DrawTerminal2 draws as two sprites side by side.
    /// </summary>
    [ShowInEditor, Serialize, GameAssetId<SpriteAsset>]
    private readonly Guid _bigComputerPortrait;

    /// <summary>
    /// DrawTerminal1 and DrawTerminal3 draw this title at (40, 50), but only during the visible
    /// half of the blink.
    /// </summary>
    [Serialize]
    private readonly LocalizedString _terminalTitle = new();

    /// <summary>
    /// DrawTerminal1 types out the text lines of this situation, and _terminalMessages sets the
    /// timing and color of each line by its index.
    /// </summary>
    [Serialize]
    private readonly SituationComponent _terminalLogs = new();

    /// <summary>
    /// This plays the same role for DrawTerminal3, paired with _terminalMessagesOnWayBack.
    /// </summary>
    [Serialize]
    private readonly SituationComponent _terminalLogsOnWayBack = new();

    /// <summary>
    /// Set when the player first enters the approach trigger, so every later pass through Idle
    /// skips the first cutscene.
    /// </summary>
    [Serialize, HideInEditor]
    private bool _turnedOn = false;

    /// <summary>
    /// Set shortly before PersistWorld in FirstTimeTurnOn, so the persisted world sends Idle to
    /// WaitToGoBack. WaitToGoBack clears it at its end.
    /// </summary>
    [Serialize, HideInEditor]
    private bool _teleported = false;

    [Serialize, GameAssetId<TodoAsset>]
    private readonly Guid _findDevice = Guid.Empty;

    /// <summary>
    /// Animation asset passed to the "teleport_n" and "teleport_back" player overloads.
    /// </summary>
    [Serialize, GameAssetId<SpriteAsset>]
    private readonly Guid _fionaTeleportFx = Guid.Empty;

    /// <summary>
    /// World loaded by SwitchScene at the end of FirstTimeTurnOn.
    /// </summary>
    [Serialize, GameAssetId<WorldAsset>]
    private readonly Guid _targetWorld = Guid.Empty;
    #endregion

    public ServerSwordTerminal() : base()
    {
        // Idle is the entry state, and it immediately redirects if either flag is already set.
        State(Idle);
    }

    /// <summary>
    /// Records whether the current visible blink phase has already sent "terminal_blink", so the
    /// message goes out once per phase instead of once per frame.
    /// </summary>
    private bool _blinked = false;
    /// <summary>
    /// Total number of revealed characters from the previous frame. DrawTerminal1 and DrawTerminal3
    /// both use it to detect typing progress.
    /// </summary>
    private int _lastLength = 0;
    /// <summary>
    /// Set to Game.Now whenever a new terminal draw begins. Each draw callback measures its elapsed
    /// time from this value.
    /// </summary>
    private float _computerStart = -1;
    /// <summary>
    /// Each entry gives a palette color index and a start delay in seconds after _computerStart for
    /// the text line at the same index. For example, the third text line uses color 10 and starts
    /// typing at 3.5 s.
    /// </summary>
    private readonly ComputerTerminalMessage[] _terminalMessages = [
        new(9, 1f),
        new(9, 3f),
        new(10, 3.5f),
        new(9, 6f),
        new(5, 8f),
        new(12, 11f),
        new(12, 11.5f),
        new(12, 12f),
    ];

    /// <summary>
    /// These four entries time the way-back log, whose lines start between 4 s and 6.5 s.
    /// </summary>
    private readonly ComputerTerminalMessage[] _terminalMessagesOnWayBack = [
        new(5, 4f),
        new(5, 4.4f),
        new(5, 5f),
        new(6, 6.5f),
    ];

    /// <summary>
    /// _teleported is checked first because _turnedOn is also still true after the teleport.
    /// </summary>
    private IEnumerator<Wait> Idle()
    {
        if (_teleported)
        {
            yield return GoTo(WaitToGoBack);
        }

        if (_turnedOn)
        {
            yield return GoTo(InteractNormally);
        }

        // Polls once per frame until the player is inside the approach trigger.
        var trigger = FetchRequiredTarget("approach");
        while (!trigger.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        // Set before the sequence starts, so a later run of Idle never replays it.
        _turnedOn = true;
        yield return GoTo(FirstTimeTurnOn);
    }

    private IEnumerator<Wait> FirstTimeTurnOn()
    {
        // The "Cutscene" target holds the "Camera" and "Player" anchors, and WaitToGoBack later
        // reads its "Back" anchor and "door" target.
        var animAnchors = FetchRequiredTarget("Cutscene");

        var display = FetchRequiredChild("Display");
        var sword = FetchRequiredTarget("Sword");

        Vector2 cameraPos = FetchRequiredAnchor(animAnchors, "Camera");
        Vector2 playerPosition = FetchRequiredAnchor(animAnchors, "Player");

        var camera = World.GetUniqueEntityCameraFollow();
        var player = World.GetUniqueEntityPlayer();

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Without a road render context, the sequence ends here, before the player is frozen or
        // anything is shown.
        var render = RoadRenderServices.TryGetRoadRenderContext();
        if (render is null)
        {
            yield break;
        }

        // The nested using blocks limit the player freeze and the cinematic border to this
        // sequence.
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            using (CinematicBorder border = new(World))
            {
                Entity.RemoveHighlightSprite();
                // Move the camera.
                camera.SetCameraFollow(cameraPos.Point());
                yield return Wait.ForSeconds(0.5f);

                // Plays "turn_on" and then "idle", and waits for this entity to report that the
                // animation is complete.
                EntityServices.PlaySpriteAnimation(Entity, "turn_on", "idle");
                yield return Wait.ForMessage<AnimationCompleteMessage>();
                yield return Wait.ForSeconds(0.25f);

                // Have fiona look and flip around curiously.
                EntityServices.TurnFaceTowards(player, sword, 0.2f);
                yield return Wait.ForSeconds(0.25f);

                player.SendAnimationEventMessage("curious");
                yield return Wait.ForSeconds(0.5f);

                // Play animation of fiona walking towards the spot and pressing against the glass
                player.SetOverrideAgentSpeed(52f);
                player.SetMoveTo(playerPosition);
                while (player.IsMoving())
                {
                    yield return Wait.NextFrame;
                }
                player.SetFacing(Helpers.Direction.Up);
                yield return Wait.ForSeconds(0.5f);

                EntityServices.PlaySpriteAnimationOnce(Entity, "display_start");
                yield return Wait.ForMessage<AnimationCompleteMessage>();
                EntityServices.PlaySpriteAnimation(Entity, "display_loop");
                EntityServices.PlaySpriteAnimation(display, "1");

                // Suddenly, the sword appears next to her!
                sword.Activate();
                EntityServices.PlaySpriteAnimation(sword, "appear", "idle");

                player.SetVerticalPosition(0,-100);
                // Subtracting (0, -15) adds 15 to y, so the player eases over 0.5 s with ExpoOut
                // to a point 15 units below the walk target.
                player.SetMoveToPerfect(playerPosition - new Vector2(0,-15), .5f, Utilities.EaseKind.ExpoOut);
                yield return Wait.ForSeconds(.12f);
                Guid fallGuid = LibraryServices.TryGetAnimation(PlayerAnimation.FallSide);
                // The fall-side animation asset plays "fall_back" and then "fallen", replacing any
                // previous overload.
                EntityServices.PlayAnimationOverload(player, ImmutableCollectionsMarshal.AsImmutableArray(["fall_back", "fallen"]), AnimationOverloadProperties.OverridePrevious, 0, fallGuid);
                player.SendAnimationEventMessage("ouch");
                yield return Wait.ForSeconds(1.5f);

                ToDoServices.CompleteTodo(World, _findDevice, true);

                yield return Wait.ForSeconds(1.5f);

                // Fiona thinks out loud, she deduces what's going on in her head.
                Entity.SetOverrideSpeakerDefaultPortrait("dissociate");
                yield return Wait.ForSeconds(.4f);
                // This sequence uses dialog indexes 1 and 2, InteractNormally uses 3 and
                // WaitToGoBack uses 4.
                yield return Wait.ForRoutine(Talk(_dialogs[1]));
                yield return Wait.ForSeconds(0.5f);

                // She gets up and contemplates the fact she even knows these.
                EntityServices.PlayAnimationOverload(player, "stand_up", AnimationOverloadProperties.OverridePrevious, 0, fallGuid);
                yield return Wait.ForSeconds(0.5f);
                
                Entity.SetOverrideSpeakerDefaultPortrait("afraid");
                yield return Wait.ForRoutine(Talk(_dialogs[2]));
                yield return Wait.ForSeconds(1f);

                Entity.RemoveOverrideSpeakerDefaultPortrait();
                // Now, the sword disappears.
                EntityServices.PlaySpriteAnimationOnce(sword, "disappear");
                // Waits for the sword's own completion message, so the sword is deactivated only
                // after "disappear" finishes.
                yield return Wait.ForMessage<AnimationCompleteMessage>(sword);
                sword.Deactivate();
                yield return Wait.ForSeconds(0.25f);
                EntityServices.PlaySpriteAnimation(display, "none");
                EntityServices.PlaySpriteAnimation(Entity, "teleport-fiona", "teleporting");
                yield return Wait.ForSeconds(0.5f);

                player.SendAnimationEventMessage("glass-bang-wait");
                EntityServices.PlayAnimationOverload(player, "teleport_n", AnimationOverloadProperties.OverridePrevious, 0, _fionaTeleportFx);
                yield return Wait.ForMessage<AnimationCompleteMessage>(player);
                // Once the teleport animation has finished, an alpha of 0 hides the player for the
                // rest of the sequence.
                player.SetAlpha(0);
                SaveServices.SetSoundValue("SwordCorrupted", false);
                // Records the player's current position for this world in the save.
                SaveServices.GetOrCreateSave().TrackWorldPosition(World.Guid(), player.GetGlobalPosition().ToPoint());

                // glitch drops by DeltaTime each frame, so the value sent to SetGlitch rises from
                // 0 toward 1 over about one second. For example, about 0.25 s in, the value is
                // about 0.25.
                float glitch = 1f;
                while (glitch > 0)
                {
                    RoadEffectServices.SetGlitch(render, (1f - glitch).Clamp01());
                    glitch -= 1f * Game.DeltaTime;
                    yield return Wait.NextFrame;
                }
            }

            // A second border block, created with show: false, covers the terminal part of the
            // sequence.
            using (CinematicBorder hideBorder = new(World, show: false))
            {
                SoundServices.Stop(SoundLayer.UI, fadeOut: true);

                RoadLibraryAsset todoList = LibraryServices.GetRoadLibrary();
                // If the player has the moths-calling buff, the first moth quest calendar event is
                // delayed by 1 and the fail buff is added.
                if (save.HasBuff(todoList.Buffs.MothsCalling))
                {
                    save.DelayOneTimeCalendarEvent(World, todoList.Calendar.MothQuest1, 1);
                    save.AddBuff(World, player, todoList.Buffs.MothsCallingFail, true);
                }

                Entity.SendAnimationEventMessage("online");
                // DrawTerminal1's last line starts at 12 s, so the 13 s wait lets the whole log
                // finish typing.
                Entity.SetCustomDraw(DrawTerminal1);
                _computerStart = Game.Now;

                yield return Wait.ForSeconds(13f);

                RoadEffectServices.SetNoise(render, true, true);
                yield return Wait.ForSeconds(.05f);

                var render2 = RoadRenderServices.TryGetRoadRenderContext();
                // Palette layers 300 and 301 are added here, and WaitToGoBack adds and later
                // removes the same ids.
                render2.AddPaletteLayer(300, new PaletteLayer("computer", new SinglePalette("palette_digital"), PaletteTarget.Main, .4f));
                render2.AddPaletteLayer(301, new PaletteLayer("computer mask", new SinglePalette("palette_cozy_green"), PaletteTarget.Mask, .2f));

                // Resets the clock so that DrawTerminal2's phases start from zero.
                _computerStart = Game.Now;
                Entity.SetCustomDraw(DrawTerminal2);
                yield return Wait.ForSeconds(3.7f);

                // Set before PersistWorld so that the persisted world resumes in WaitToGoBack.
                _teleported = true;
                SoundServices.Stop(SoundLayer.Music, fadeOut: true);

                // Save data to disk
                SaveServices.PersistWorld(World);
                yield return Wait.ForSeconds(.1f);

                RoadEffectServices.SetNoise(render, true, true);
                yield return Wait.ForSeconds(.05f);
                RoadEffectServices.SetNoise(render, false, false);

                // Teleport Fiona to another world
                LevelServices.SwitchScene(_targetWorld);

                // Keeps this state from going further while the scene switch takes over.
                while (true)
                {
                    yield return Wait.NextFrame;
                }
            }
        }
    }

    /// <summary>
    /// This state runs when the world is entered with _teleported set. It re-creates the visual
    /// state left by the teleport: player position, alpha, facing and the palette layers.
    /// </summary>
    private IEnumerator<Wait> WaitToGoBack()
    {
        var camera = World.GetUniqueEntityCameraFollow();
        camera.SetCameraFollow(true, CameraStyle.Perfect);
        var player = World.GetUniqueEntityPlayer();

        var animAnchors = FetchRequiredTarget("Cutscene");

        Vector2 playerPosition = FetchRequiredAnchor(animAnchors, "Back");
        player.SetGlobalPosition(playerPosition);
        player.RemoveAlpha();
        player.SetFacing(Helpers.Direction.Down);

        var render = RoadRenderServices.TryGetRoadRenderContext();
        render.AddPaletteLayer(300, new PaletteLayer("computer", new SinglePalette("palette_digital"), PaletteTarget.Main, .4f));
        render.AddPaletteLayer(301, new PaletteLayer("computer mask", new SinglePalette("palette_cozy_green"), PaletteTarget.Mask, .2f));

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            using (CinematicBorder border = new(World))
            {
                player.SetDisableDropShadow();

                Entity.SetCustomDraw(DrawBlank);
                yield return Wait.ForSeconds(1f);


                // The sword sound is played only when FindSwordEvent returns an event.
                if (PlayerServices.FindSwordEvent("words/justletmeout-ask") is { } validEvent)
                {
                    SoundServices.Play(validEvent, player);
                }

                yield return Wait.ForSeconds(3f);

                Entity.SetCustomDraw(DrawTerminal3);
                // Restarts the clock for DrawTerminal3, whose glitch window at 7 s falls inside
                // the 8 s wait.
                _computerStart = Game.Now;

                yield return Wait.ForSeconds(8f);

                RoadEffectServices.SetNoise(render, true, true);
                yield return Wait.ForSeconds(.05f);
                RoadEffectServices.SetNoise(render, false, false);

                Entity.RemoveCustomDraw();

                EntityServices.PlaySpriteAnimation(Entity, "off");

                // Advance the save
                var save = SaveServices.GetOrCreateSave();

                // The save is switched to its temporary buffs and inventory, advanced to midnight,
                // and left with stamina at 22% of the modified maximum. For example, a maximum of
                // 100 leaves 22.
                save.SwitchToTemporaryBuffs(World, true);
                save.SwitchToTemporaryInventory(World, true);

                save.AdvanceToMidnight(World);
                save.SetStamina(World, save.MaxStaminaWithModifiers * 0.22f, StaminaAlertStyle.NoAlert);

                EntityServices.PlayAnimationOverload(player, "teleport_back", AnimationOverloadProperties.OverridePrevious, 0, _fionaTeleportFx);
                yield return Wait.ForSeconds(1.9f);

                player.RemoveDisableDropShadow();
                // The palette layers are removed only after the teleport-back animation has played
                // for 1.9 s.
                render.RemovePaletteLayer(300);
                render.RemovePaletteLayer(301);

                yield return Wait.ForMessage<AnimationCompleteMessage>(player, 9f);
                yield return Wait.ForSeconds(.5f);
                player.SetFacing(Helpers.Direction.DownRight);

                yield return Wait.ForSeconds(.5f);

                Guid tiredGuid = LibraryServices.TryGetAnimation(PlayerAnimation.Tired);
                // Plays "tired_start" and then "tired_loop" from the tired animation asset,
                // replacing the previous overload.
                EntityServices.PlayAnimationOverload(player, ["tired_start", "tired_loop"], AnimationOverloadProperties.OverridePrevious, 0, tiredGuid);
                yield return Wait.ForMessage<AnimationCompleteMessage>(player, 5f);

                // Show post-login dialog
                yield return Wait.ForSeconds(1.2f);
                yield return Wait.ForRoutine(Talk(_dialogs[4]));
                yield return Wait.ForSeconds(1.5f);

                EntityServices.PlayAnimationOverload(player, "tired_end", AnimationOverloadProperties.OverridePrevious, 0, tiredGuid);
                yield return Wait.ForMessage<AnimationCompleteMessage>(player, 5f);
                
                yield return Wait.ForSeconds(.5f);

                // Open the door.
                var door = FetchRequiredTarget(animAnchors, "door");
                // Opens the door found under the "Cutscene" target, which ends the locked part of
                // the sequence.
                door.SendOpenMessage();
            }
        }

        // Runs after the freeze and the border have been disposed.
        Entity.RemoveFadeScreenAsGlitch();

        camera.SetCameraFollow(true);
        // Cleared so that Idle goes to InteractNormally from now on.
        _teleported = false;

        yield return Wait.NextFrame;

        yield return GoTo(InteractNormally);
    }

    /// <summary>
    /// When World.HasDialogue returns false for dialog 3, button interaction is disabled and the
    /// highlight is removed. Otherwise interaction is enabled. Either way, the state then waits for
    /// an InteractMessage.
    /// </summary>
    private IEnumerator<Wait> InteractNormally()
    {
        // Skip this dialog if played already.
        if (!World.HasDialogue(Entity, _dialogs[3]))
        {
            Entity.RemoveHighlightSprite();
            Entity.SetDisableInteractOnButtonPress();
        }
        else
        {
            Entity.RemoveDisableInteractOnButtonPress();
        }

        yield return Wait.ForMessage<InteractMessage>();
        // Further presses are blocked and dialogue advances automatically for the length of the
        // talk.
        Entity.SetDisableInteractOnButtonPress();
        Entity.SetAutomaticNextDialogue();
        Entity.RemoveHighlightSprite();

        // Talk
        yield return Wait.ForRoutine(Talk(_dialogs[3]));

        yield return Wait.ForSeconds(1f);

        // Automatic advance is removed and one frame passes before this state re-enters itself to
        // wait for the next interaction.
        Entity.RemoveAutomaticNextDialogue();
        yield return Wait.NextFrame;

        yield return GoTo(InteractNormally);
    }

    /// <summary>
    /// Called every frame while installed. It reads the time since _computerStart and flashes the
    /// background to color 10 in two 0.1 s windows (3.9–4 s and 9–9.1 s).
    /// </summary>
    private void DrawTerminal1(RenderContext render)
    {
        if (render is not RoadRenderContext context)
        {
            return;
        }

        float elapsed = Game.Now - _computerStart;
        if (elapsed is (> 9f and < 9.1f) or (> 3.9f and < 4f))
        {
            RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, new Murder.Core.Graphics.DrawInfo(color: Palette.Colors[10], depth: 0.1f));
        }
        else
        {
            RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, new Murder.Core.Graphics.DrawInfo(color: Palette.Colors[1], depth: 0.1f));
        }

        float glitch = 0;
        // Sets a glitch of 0.25 during 8–8.1 s and 11–11.1 s, and resets it to 0 on every other
        // frame.
        if (elapsed is (>8f and < 8.1f) or (> 11f and < 11.1f))
        {
            glitch = 0.25f;
        }
        RoadEffectServices.SetGlitch(context, glitch);

        // The title is drawn only during the visible phase, and _blinked makes sure
        // "terminal_blink" is sent once on entering that phase.
        if (Calculator.Blink(2f, false))
        {
            if (!_blinked)
            {
                Entity.SendAnimationEventMessage("terminal_blink");
                _blinked = true;
            }
            RenderServices.DrawText(render.UiBatch,
                11, _terminalTitle, new Vector2(40, 50),
                new Murder.Core.Graphics.DrawInfo(color: Palette.Colors[6], depth: 0.09f));
        }
        else
        {
            _blinked = false;
        }

        // Lines are fetched every frame. messageCount counts only text lines, so non-text lines
        // take neither a timing entry nor a row.
        Line[] allLines = World.FetchAllLines(Entity, _terminalLogs);
        int messageCount = 0;

        float y = 68f;

        int totalLength = 0;
        // The revealed count grows at 140 characters per second and stops at the text length plus
        // 2 for the "$ " prefix. For example, 0.05 s after its delay a line shows 7 characters,
        // and a 20-character line reaches its cap of 22 after about 0.16 s.
        void DrawTerminalText(string text, float delta, float y, int color)
        {
            int delta2 = (int)(delta * 140);
            if (delta2 > text.Length + 2)
            {
                delta2 = text.Length + 2;
            }
            totalLength += delta2;

            string prefix = $"<c={Palette.Colors[2]}>$ </c>";
            // After 11 s, an extra glitched copy is drawn in color 12, and its horizontal scale
            // grows by 0.2 per second. For example, at 12 s the x scale is 1.3.
            if (elapsed > 11)
            {
                RenderServices.DrawText(render.UiBatch, 11,
                    "<glitch=.7/>" + prefix + text, new Vector2(40, y), -1, delta2,
                    new Murder.Core.Graphics.DrawInfo(Palette.Colors[12], depth: 0.09f)
                    {
                        Scale = new(1.1f + 0.2f * (elapsed - 11f), 1.1f)
                    });
            }


            // From 8 s onward, the normal copy also carries a glitch tag.
            if (elapsed > 8)
            {
                RenderServices.DrawText(render.UiBatch, 11,
                    "<glitch=.3/>" + prefix + text, new Vector2(40, y), -1, delta2, new Murder.Core.Graphics.DrawInfo(Palette.Colors[color], depth: 0.09f));
            }
            else
            {
                RenderServices.DrawText(render.UiBatch, 11,
                    prefix + text, new Vector2(40, y), -1, delta2, new Murder.Core.Graphics.DrawInfo(Palette.Colors[color], depth: 0.09f));
            }
        }

        foreach (var line in allLines)
        {
            if (line.IsText)
            {
                // The modulo wraps the index, so a ninth text line would reuse the first entry's
                // timing.
                var currentMessage = _terminalMessages[messageCount++ % _terminalMessages.Length];
                if (elapsed > currentMessage.Delay)
                {
                    float deltaElapsed = elapsed - currentMessage.Delay;
                    DrawTerminalText(line.Text, deltaElapsed, y, currentMessage.Color);
                }

                // Rows are 17 units apart starting at y 68, and the row advances even before a
                // line appears, so every line keeps a fixed position.
                y += 17;
            }
        }

        if (totalLength != _lastLength)
        {
            // Force blink to avoid reset by typeing.
            Entity.SendAnimationEventMessage("terminal_letter");
        }
        // The total is stored on every frame, so the message is sent only on frames where the
        // revealed count changes.
        _lastLength = totalLength;
    }

    /// <summary>
    /// Forces full glitch and turns noise off on every frame. It then picks one of three phases by
    /// elapsed time: the appear animations before 1.33 s, a sliding phase up to 3.4 s, and shaking
    /// after that.
    /// </summary>
    private void DrawTerminal2(RenderContext render)
    {
        if (render is not RoadRenderContext context)
        {
            return;
        }
        RoadEffectServices.SetGlitch(context, 1);
        RoadEffectServices.SetNoise(context, false, false);

        float elapsed = Game.Now - _computerStart;
        RenderServices.DrawRectangle(render.UiBatch, render.Camera.Bounds.AtPosition(Vector2.Zero),
            new Murder.Core.Graphics.DrawInfo(color: Palette.Colors[1], depth: 0.1f));

        Vector2 center = render.Camera.Size / 2f;
        const float xOffset = 60;
        if (elapsed < 1.33f)
        {
            // Just apeared!
            RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(-xOffset, 0),
                new Murder.Core.Graphics.DrawInfo(depth: 0.09f), new Murder.Core.Graphics.AnimationInfo("appear", _computerStart)
                {
                    Loop = false,
                    UseScaledTime = true
                });

            RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(xOffset, 0),
                new Murder.Core.Graphics.DrawInfo(depth: 0.09f), new Murder.Core.Graphics.AnimationInfo("sword-appear", _computerStart)
                {
                    Loop = false,
                    UseScaledTime = true
                });
        } else if (elapsed > 3.4f)
        {
            // Shaking
            RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(-MathF.Sin(elapsed * 231f), -MathF.Cos(elapsed * 31f)),
                new Murder.Core.Graphics.DrawInfo(depth: 0.09f)
                {
                    Scale = new(1f + 0.05f * MathF.Sin(elapsed * 5f), 1f + 0.05f * MathF.Cos(elapsed * 3f)),
                }, new Murder.Core.Graphics.AnimationInfo("idle"));

            RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(Game.Random.NextSingle() * 2, Game.Random.NextSingle() * 2),
                new Murder.Core.Graphics.DrawInfo(depth: 0.09f), new Murder.Core.Graphics.AnimationInfo("sword-idle"));

        }
        else
        {
            // Moving apart slowly.
            float undelta = 1f - (elapsed - 2f).ClampTime(1, Utilities.EaseKind.CircOut);

            RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(-xOffset * undelta, 0),
                new Murder.Core.Graphics.DrawInfo(depth: 0.09f), new Murder.Core.Graphics.AnimationInfo("idle"));

            RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(xOffset * undelta, 0),
                new Murder.Core.Graphics.DrawInfo(depth: 0.09f), new Murder.Core.Graphics.AnimationInfo("sword-idle"));
        }
    }

    /// <summary>
    /// Clears the glitch and fills the camera bounds, moved to the origin, with color 1.
    /// </summary>
    private void DrawBlank(RenderContext render)
    {
        if (render is not RoadRenderContext context)
        {
            return;
        }
        RoadEffectServices.SetGlitch(context, 0);

        RenderServices.DrawRectangle(render.UiBatch, render.Camera.Bounds.AtPosition(Vector2.Zero),
            new Murder.Core.Graphics.DrawInfo(color: Palette.Colors[1], depth: 0.1f));
    }

    /// <summary>
    /// Follows the same scheme as DrawTerminal1 but uses the way-back log and timings. It has a
    /// single glitch window at 7–7.1 s, adds the glitch tag after 7 s, and has no background flash
    /// or scaled copy.
    /// </summary>
    private void DrawTerminal3(RenderContext render)
    {
        if (render is not RoadRenderContext context)
        {
            return;
        }

        float glitch = 0;

        float elapsed = Game.Now - _computerStart;
        if (elapsed is (>7f and < 7.1f))
        {
            glitch = 0.25f;
        }
        RoadEffectServices.SetGlitch(context, glitch);

        RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, new DrawInfo(color: Palette.Colors[1], depth: 0.1f));

        if (Calculator.Blink(2f, false))
        {
            if (!_blinked)
            {
                Entity.SendAnimationEventMessage("terminal_blink");
                _blinked = true;
            }
            RenderServices.DrawText(render.UiBatch,
                11, _terminalTitle, new Vector2(40, 50),
                new DrawInfo(color: Palette.Colors[6], depth: 0.09f));
        }
        else
        {
            _blinked = false;
        }

        Line[] allLines = World.FetchAllLines(Entity, _terminalLogsOnWayBack);
        int messageCount = 0;

        float y = 68f;

        int totalLength = 0;
        void DrawTerminalText(string text, float delta, float y, int color)
        {
            int delta2 = (int)(delta * 140);
            if (delta2 > text.Length + 2)
            {
                delta2 = text.Length + 2;
            }

            totalLength += delta2;

            string prefix = $"<c={Palette.Colors[2]}>$ </c>";
            if (elapsed > 7)
            {
                RenderServices.DrawText(render.UiBatch, 11,
                    "<glitch=.3/>" + prefix + text, new Vector2(40, y), -1, delta2, new DrawInfo(Palette.Colors[color], depth: 0.09f));
            }
            else
            {
                RenderServices.DrawText(render.UiBatch, 11,
                    prefix + text, new Vector2(40, y), -1, delta2, new DrawInfo(Palette.Colors[color], depth: 0.09f));
            }
        }

        foreach (var line in allLines)
        {
            if (line.IsText)
            {
                var currentMessage = _terminalMessagesOnWayBack[messageCount++ % _terminalMessagesOnWayBack.Length];
                if (elapsed > currentMessage.Delay)
                {
                    float deltaElapsed = elapsed - currentMessage.Delay;
                    DrawTerminalText(line.Text, deltaElapsed, y, currentMessage.Color);
                }

                y += 17;
            }
        }

        // _lastLength is shared with DrawTerminal1, so the first frame after switching callbacks
        // compares against the last total from the previous terminal.
        if (totalLength != _lastLength)
        {
            Entity.SendAnimationEventMessage("terminal_letter");
        }

        _lastLength = totalLength;
    }
}
