/*
 * Runs an in-game computer as a coroutine state machine. Boot either jumps straight to Desktop
 * when the computer was already checked on the current save day, or plays a timed load animation
 * drawn by DrawBoot first. Desktop runs once per frame: it moves a cursor kept inside the virtual
 * screen, and then either updates open windows or, with none open, lets UpdateDesktop cycle
 * through and launch software. The window and software lists are shared between that loop and
 * DrawDesktop, which renders them into an off-screen mask. StartBusy sets the Busy flag, which
 * stops UpdateDesktop and DrawDesktop, and an InteractMessage clears it.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Interactions;
using Road.Services;
using Road.StateMachines.Computer;
using System.Collections.Immutable;
using System.Numerics;
using Road.Core.Input;
using Localization = Murder.Assets.Localization;

namespace Road.StateMachines;

[EventMessages("turn_on")]
public partial class ComputerStateMachine : StateMachine
{

    /// <summary>
    /// Size in pixels of the virtual screen: the mask, the cursor clamp, the taskbar and the
    /// full-screen LevelUp window all take their size from it.
    /// </summary>
    public static readonly Point SCREEN_SIZE = new Point(330, 290);
    
    /// <summary>
    /// Where the mask is drawn; it is subtracted from the world cursor position so the cursor is in
    /// screen-local pixels. DrawBoot uses the same values as literals.
    /// </summary>
    public static readonly Point SCREEN_POSITION = new Point(152, 28);

    public readonly ImmutableArray<ComputerSoftwareInfo> StartingSoftware = ImmutableArray<ComputerSoftwareInfo>.Empty;

    /// <summary>
    /// While true, UpdateDesktop ignores input and DrawDesktop draws nothing; open windows still
    /// update.
    /// </summary>
    [Serialize, HideInEditor]
    public bool Busy = false;

    /// <summary>
    /// Open windows in the order they were opened; Desktop updates them last to first and
    /// DrawDesktop draws them first to last.
    /// </summary>
    private readonly List<Window> _windows = [];

    /// <summary>
    /// Desktop icons, indexed by _selectedSoftware and rebuilt through PopulateSoftwareList after
    /// closes, updates and an InteractMessage.
    /// </summary>
    private readonly List<RuntimeSoftware> _software = [];
    
    private Mask2D? _screen;
    
    /// <summary>
    /// Created on first use, filled with palette colour 1 and disposed in OnDestroyed.
    /// </summary>
    private Mask2D Screen => _screen ??= new Mask2D(SCREEN_SIZE.X, SCREEN_SIZE.Y, Palette.Colors[1]);
    
    public AssetRef<SpriteAsset> BootScreen;
    
    public AssetRef<SpriteAsset> Cursor;
    
    public AssetRef<SpriteAsset> WindowSprite;
    
    public AssetRef<SpriteAsset> WindowSelectedSprite;

    /// <summary>
    /// Animation name for the boot sprite; Boot changes it from "load" to "intro" once the load
    /// loop ends.
    /// </summary>
    private string _animation = "load";

    private int _selectedSoftware = 0;

    /// <summary>
    /// Boot progress from 0 to 20; DrawBoot draws nothing at 0 and shows _loadTime/20 of the boot
    /// sprite's height.
    /// </summary>
    private int _loadTime = 0;

    /// <summary>
    /// Unscaled time the intro animation began, also used to time the welcome text.
    /// </summary>
    private float _animationStartTime = 0;

    private Point _cursorPosition = Point.Zero;

    /// <summary>
    /// When set, shutting down always leads to the demo main menu, ignoring the window's target
    /// world and the last saved world.
    /// </summary>
    [Serialize]
    private readonly bool _shutDownToMainMenu = false;
    
    /// <summary>
    /// Lets only the first Shutdown result act, and stops desktop drawing during the fade-out.
    /// </summary>
    [Serialize, HideInEditor]
    public bool _shuttingDown = false;

    /// <summary>
    /// Viewport scale copied in every DrawDesktop; the raw cursor position is divided by it before
    /// the world conversion.
    /// </summary>
    private Vector2 _screenScale = new(1, 1);

    public ComputerStateMachine()
    {
        // Boot is the first state.
        State(Boot);
    }

    private readonly HashSet<Guid> _softwareSetCache = new();
    
    private IEnumerator<Wait> Boot()
    {
        var save = SaveServices.GetOrCreateSave();
        
        // Once per day check this, otherwise do the bootup again
        if (SaveServices.GetGameplayInt("LastDayCheckedComputer") == save.Time.Day)
        {
            Entity.SetCustomDraw(DrawDesktop);
            PopulateSoftwareList();
            SaveServices.FetchLatestEmails(World);
            // Switching state here ends Boot, so the day stamp below is written only on the first
            // boot of a day.
            yield return GoTo(Desktop);
        }
        // A later Boot on the same save day takes the shortcut above.
        SaveServices.SetGameplayValue("LastDayCheckedComputer", save.Time.Day);

        var _ = LibraryServices.GetUiSoundDatabase().ComputerSounds;

        Entity.SetCustomDraw(DrawBoot);

        yield return Wait.ForSeconds(1f);

        // Sprite animation
        Entity.SendAnimationEventMessage("turn_on");
        // 21 steps, from 0 to 20. Each waits the product of two random values in 0.1–0.35, so 0.01
        // to about 0.12 seconds, and the whole load takes roughly 0.2 to 2.6 seconds.
        for (int i = 0; i <= 20; i++)
        {
            _loadTime = i;
            yield return Wait.ForSeconds(Game.Random.NextFloat(0.1f, 0.350f) * Game.Random.NextFloat(0.1f, 0.350f));
        }
        // Also starts the 1.3-second window in which DrawBoot shows the welcome text.
        _animation = "intro";
        _animationStartTime = Game.NowUnscaled;

        // 2.5 seconds in total pass before the desktop replaces the boot screen.
        yield return Wait.ForSeconds(1.5f);
        yield return Wait.ForSeconds(1f);

        Entity.SetCustomDraw(DrawDesktop);
        SaveServices.FetchLatestEmails(World);
        PopulateSoftwareList();
        yield return GoTo(Desktop);
    }

    private IEnumerator<Wait> Desktop()
    {
        // Ambience and snapshot start on entry. StartBusy and shutdown stop them, and BackFromBusy
        // restarts them.
        var sounds = LibraryServices.GetUiSoundDatabase().ComputerSounds;
        SoundServices.PlayMusic(sounds.Ambience);
        SoundServices.PlaySnapshot(sounds.Snapshot);
        
        while (true)
        {

            // Move cursor
            _cursorPosition = (((MonoWorld)World).Camera.ScreenToWorldPosition(Game.Input.CursorPosition / _screenScale) - SCREEN_POSITION).Point();
            // Keeps the cursor in 0..SIZE-2 on each axis: an X of 400 becomes 328 and -5 becomes
            // 0.
            _cursorPosition = new Point(Math.Clamp(_cursorPosition.X, 0, SCREEN_SIZE.X - 2), Math.Clamp(_cursorPosition.Y, 0, SCREEN_SIZE.Y - 2));
            

            if (_windows.Count > 0)
            {
                // Walking backwards lets RemoveAt(i) drop a window without shifting the windows
                // not yet visited.
                for (int i = _windows.Count - 1; i >= 0; i--)
                    {
                        WindowResult result = _windows[i].Update(World, Game.DeltaTime, _cursorPosition);

                        switch (result.Action)
                        {
                            case WindowAction.Busy:
                                // The window goes away and the desktop pauses until an
                                // InteractMessage calls BackFromBusy.
                                _windows.RemoveAt(i);
                                StartBusy();
                                break;

                            case WindowAction.Close:
                                _windows.RemoveAt(i);
                                // Closing any window stops the mortgage music, which is started
                                // when Mortgage opens.
                                SoundServices.Stop(LibraryServices.GetSoundDatabase().Music.Mort, false);
                                SoundServices.Play(sounds.ProgramClose);
                                PopulateSoftwareList();
                                break;

                            case WindowAction.Talk when result.Situation is SituationComponent situation:
                                // The loop is suspended until the dialogue routine finishes, and
                                // then carries on with the remaining windows of this frame.
                                yield return Wait.ForRoutine(RoadTalkToInteraction.Talk(World, situation));
                                break;

                            case WindowAction.Update: PopulateSoftwareList(); break;

                            case WindowAction.Shutdown when !_shuttingDown:
                                _shuttingDown = true;
                                Entity.SendAnimationEventMessage("off");
                                if (result.UseGlitch)
                                {
                                    Entity.SetFadeScreenAsGlitch();
                                }
                                EffectsServices.FadeIn(World, 0.5f, Palette.Colors[1]);
                                yield return Wait.ForSeconds(0.5f);

                                var save = SaveServices.GetOrCreateSave();
                                // Main menu if _shutDownToMainMenu is set, otherwise the result's
                                // world, otherwise the save's last world.
                                Guid? whereToGo = _shutDownToMainMenu ? LibraryServices.GetRoadLibrary().DemoAssets.MainMenu
                                    : result.GoToWorld ?? save.GetLastWorld();

                                if (!whereToGo.HasValue)
                                {
                                    GameLogger.Error("How there is no last world from here?");
                                    // With no destination the whole Desktop routine ends while the
                                    // screen stays faded.
                                    yield break;
                                }
                                LevelServices.SwitchSceneAfterSeconds(World, whereToGo.Value, delaySeconds: 0.35f);
                                SoundServices.Stop(sounds.Ambience, fadeOut: true);
                                SoundServices.Stop(sounds.Snapshot);
                                // After the loop's decrement i becomes -1, so no other window
                                // updates once the shutdown is started.
                                i = 0;
                                break;
                        }
                    }
            }
            else
            {
                // Selection input is read only while no window is open.
                UpdateDesktop(sounds);
            }

            yield return Wait.NextFrame;
        }
    }

    private (bool HasEmailNotification, int? EmailsToRead) DoesSoftwareHaveNotification(Software software)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        switch (software)
        {
            case Software.Email:
                int numberOfUnreadEmails = save.EmailsReceivedWithDate.Count - save.EmailsRead.Count;
                return (numberOfUnreadEmails != 0, numberOfUnreadEmails);

            case Software.None:
            case Software.Warning:
            case Software.Shutdown:
                return (false, null);

            default:
                return (!save.SoftwareAlreadyOpened.Contains(software), null);
        }
    }

    /// <summary>
    /// Records the software as opened in the save even when the window is null, as Barduc passes
    /// it, so only the record is made.
    /// </summary>
    private void Open(Software software, Window? window)
    {
        SaveServices.GetOrCreateSave().SoftwareAlreadyOpened.Add(software);
        if (window is not null)
            _windows.Add(window);
    }

    private bool UpdateDesktop(ComputerSounds sounds)
    {
        if (Busy)
        {
            return false;
        }

        var musics = LibraryServices.GetSoundDatabase().Music;
        
        bool didOpenSomething = false;
        
        int old = _selectedSoftware;
        // Vertical UI presses move the selection, which then wraps within 0..Count-1. With 4
        // entries, pressing up at 0 gives -1, which wraps to 3.
        _selectedSoftware += Game.Input.GetAxis(InputAxis.Ui).PressedValue.Y;
        _selectedSoftware = Calculator.WrapAround(_selectedSoftware, 0, _software.Count - 1);

        if (old != _selectedSoftware)
        {
            SoundServices.Play(sounds.Hover);
        }

        // Consuming the press keeps it from being read again this frame.
        if (Game.Input.PressedAndConsume(InputButtons.Submit))
        {
            didOpenSomething = true;

            RuntimeSoftware s = _software[_selectedSoftware];
            SoftwareAsset softwareAsset = s.Asset;
            Software software = softwareAsset.Software;

            // Disabled entries behave as None: they play the select sound and count toward the
            // annoyed bark.
            if (!s.Enabled)
            {
                software = Software.None;
            }

            Rectangle win = softwareAsset.WindowSize;
            switch (software)
            {
                case Software.None:
                    didOpenSomething = false;
                    break;

                case Software.Warning:
                    Open(softwareAsset.Software, new OutOfOrderWindow(win, WindowSelectedSprite.Guid, sounds));
                    break;

                case Software.Email:
                    Open(softwareAsset.Software, new EmailWindow((IntRectangle)win, WindowSelectedSprite.Guid, sounds));
                    break;

                case Software.Mortgage:
                    // For both Japanese language ids the window moves up 20 pixels and grows 22
                    // taller.
                    if (Game.Data.CurrentLocalization.Id == Localization.LanguageId.Ja || 
                        Game.Data.CurrentLocalization.Id == Localization.LanguageId.Jb)
                    {
                        win.Y -= 20;
                        win.Height += 22;
                    }
                    Open(softwareAsset.Software, new MortgageWindow((IntRectangle)win, WindowSelectedSprite.Guid, sounds) { Resources = softwareAsset.Resources });
                    RoadSoundServices.Music(musics.Mort);
                    PlayerServices.BarkComplainMortgage(World);
                    break;

                case Software.Shutdown:
                    Open(softwareAsset.Software, new ShutDownWindow(win, WindowSelectedSprite.Guid, sounds));
                    break;

                case Software.InstallCD:
                    Open(softwareAsset.Software, new InstallWindow(win, WindowSelectedSprite.Guid, sounds));
                    DoPlayerBarkOnCd();
                    break;

                case Software.LevelUp:
                    // The asset's window size is ignored and the window fills the whole screen.
                    Open(softwareAsset.Software, new LevelUpWindow(new IntRectangle(0, 0, SCREEN_SIZE.X, SCREEN_SIZE.Y), WindowSelectedSprite.Guid, sounds) { Resources = softwareAsset.Resources });
                    break;

                case Software.Simulation:
                    if (Game.Data.CurrentLocalization.Id == Localization.LanguageId.Ja)
                    {
                        win.Width += 10;
                    }
                    Open(softwareAsset.Software, new SimulationWindow(win, WindowSelectedSprite.Guid, sounds));
                    break;

                case Software.Barduc:
                    RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
                    // If the entity is created, it gets this computer's id as its target and the
                    // computer goes Busy; no window is added either way.
                    if (AssetServices.TryCreate(World, library.Barduc) is Entity barducEntity)
                    {
                        barducEntity.SetIdTarget(Entity.EntityId);
                        StartBusy();
                    }
                    Open(softwareAsset.Software, null);
                    break;

                default:
                    didOpenSomething = false;
                    break;
            }

            // A failed open plays the select sound and counts toward DoPlayerBarkOnTriedSelect.
            if (didOpenSomething)
            {
                SoundServices.Play(sounds.ProgramOpen);
            }
            else
            {
                SoundServices.Play(sounds.Select);
                DoPlayerBarkOnTriedSelect();
            }
        }

        return didOpenSomething;
    }

    private int _amountTimesTried;

    private bool _playedAnnoyedBark;

    /// <summary>
    /// The first three failed tries only increase the count to 3. The fourth plays "relief" once,
    /// and later tries go back to counting.
    /// </summary>
    private void DoPlayerBarkOnTriedSelect()
    {
        if (_amountTimesTried > 2 && !_playedAnnoyedBark)
        {
            PlayerServices.PlayPlayerEvent(World, "relief");
            _playedAnnoyedBark = true;
        }
        else
        {
            _amountTimesTried++;
        }
        
    }
    
    private bool _playedCdBark;

    /// <summary>
    /// Fires once per state machine, 0.75 seconds after the CD installer opens.
    /// </summary>
    private void DoPlayerBarkOnCd()
    {
        if (!_playedCdBark)
        {
            CoroutineServices.FireAfter(World, 0.75f, () =>
            {
                PlayerServices.PlayPlayerEvent(World, "curious");
            });
            _playedCdBark = true;
        }
    }

    private void DrawDesktop(RenderContext render)
    {
        // Nothing is drawn while shutting down or busy, so the mask is not shown in those frames.
        if (_shuttingDown || Busy)
            return;
        _screenScale = render.Viewport.Scale;

        bool hasSpecialWindow = false;

        Batch2D batch = Screen.Begin();
        for (int i = 0; i < _software.Count; i++)
        {
            _software[i].Draw(batch, i == _selectedSoftware);
        }

        if (_windows.Count == 0)
        {
            for (int i = 0; i < _software.Count; i++)
            {
                RuntimeSoftware s = _software[i];
                if (i == _selectedSoftware)
                {
                    // The cursor sits at the icon plus (32,16), swinging ±2 pixels on both axes at
                    // about 1.6 cycles per second (10 radians per second).
                    RenderServices.DrawSprite(batch, Cursor.Guid, s.IconPosition + new Point(32, 16) + new Point(2) * MathF.Sin(Game.NowUnscaled * 10f), new DrawInfo(0.01f), AnimationInfo.Default);
                }
            }
        }
        else
        {
            foreach (var window in _windows)
            {
                window.Draw(batch);
                // Rebinds the mask's render target after each window draws, so later windows and
                // the taskbar still draw into the screen.
                Game.GraphicsDevice.SetRenderTarget(Screen.RenderTarget);
                // Any full-screen window hides the taskbar and date.
                if (window.Fullscreen)
                {
                    hasSpecialWindow = true;
                }
            }
        }

        if (!hasSpecialWindow)
        {
            UiSkinAsset ui = LibraryServices.GetUiSkin();

            int height = 14;
            
            // Taskbar
            RenderServices.Draw9Slice(batch, ui.RectRoundedSmall, new IntRectangle(0, SCREEN_SIZE.Y - height, SCREEN_SIZE.X, height), new DrawInfo(0.9f));

            // Date
            RoadSaveData save = SaveServices.GetOrCreateSave();
            // Shows year 77 until story progression leaves 0. The month is shown plus one, so day
            // 5 of month 0 reads "5/1/77".
            int yearToDisplay = save.GameplayBlackboard.StoryProgression == 0 ? 77 : save.Time.Year;
            string dateString = $"{save.Time.DayOfMonth}/{save.Time.Month + 1}/{yearToDisplay}";
            Vector2 datePos = new Vector2(SCREEN_SIZE.X - 4, SCREEN_SIZE.Y - height + 3);
            // Origin (1,0) right-aligns the date 4 pixels from the edge. The returned size sets
            // the backing slice with 2 pixels of padding on each side.
            Vector2 dateSize = RenderServices.DrawText(batch, 11, dateString, datePos, new DrawInfo(0.8f) { Color = Palette.Colors[4], Origin = new Vector2(1, 0), CultureInvariant = true });
            RenderServices.Draw9Slice(batch, ui.RectRoundedSmall, new Rectangle(datePos.X - dateSize.X - 2, datePos.Y - 1, dateSize.X + 4, dateSize.Y + 2), new DrawInfo(0.87f) { Color = Palette.Colors[3] });

            // Text
            RenderServices.DrawText(batch, 11, (string)RoadGame.Resources.Computer.LunaOSTaskBar, new Vector2(4, SCREEN_SIZE.Y - height + 4), new DrawInfo(0.8f) { Color = Palette.Colors[1], CultureInvariant = true });
        }

        Screen.End(render.GameUiBatch, SCREEN_POSITION, new DrawInfo(0.5f));

    }
    
    private void DrawBoot(RenderContext render)
    {
        if (_loadTime <= 0)
        {
            return;
        }

        ComputerResources resources = RoadGame.Resources.Computer;

        Batch2D batch = Screen.Begin();
        // _loadTime 10 gives scale 0.5, so the clip shows the top 145 of 290 pixels.
        float scale = _loadTime / 20f;

        // Draw the boot screen
        RenderServices.DrawSprite(batch, BootScreen.Guid, new Vector2(0f, 0f), new DrawInfo(0.2f) { Clip = new Rectangle(0, 0, 330, 290 * scale) }, new AnimationInfo(_animation, _animationStartTime) { Loop = false });
        // The text needs _loadTime of 19 or more, and must fall within 1.3 seconds of the recorded
        // animation start.
        if (scale > 0.9f && Game.NowUnscaled - _animationStartTime < 1.3f)
        {
            RenderServices.DrawText(batch, 11, ((string)resources.WelcomeToTheWeb).ToUpper(), new Vector2(160, 253), new DrawInfo(0.1f) { Color = Palette.Colors[4], Origin = new Vector2(0.5f, 0) });
        }

        Screen.End(render.GameUiBatch, new Vector2(152, 28), new DrawInfo(0.5f));
    }

    public override void OnDestroyed()
    {
        // The mask exists only if something was drawn, so it may be null here.
        _screen?.Dispose();
    }

    private void StartBusy()
    {
        var sounds = LibraryServices.GetUiSoundDatabase().ComputerSounds;
        SoundServices.Stop(sounds.Ambience, fadeOut: true);
        SoundServices.Stop(sounds.Snapshot);
        Busy = true;
    }

    private void BackFromBusy()
    {
        var sounds = LibraryServices.GetUiSoundDatabase().ComputerSounds;
        SoundServices.PlayMusic(sounds.Ambience);
        SoundServices.PlaySnapshot(sounds.Snapshot);
        Busy = false;
    }

    protected override void OnMessage(IMessage message)
    {
        // Any InteractMessage ends the busy state and rebuilds the icon list, whether or not the
        // computer was busy.
        if (message is InteractMessage)
        {
            BackFromBusy();
            PopulateSoftwareList();
        }
    }
}
