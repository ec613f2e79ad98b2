/*
 * Runs the in-game install screen for a software CD the player owns. The constructor picks the
 * first owned CD item whose software asset loads and keeps its item guid, software and name.
 * UpdateImpl moves through three stages: waiting for a click, a timed install measured from the
 * unscaled clock, and a finished state that grants the software, removes the CD and then closes on
 * a second click. DrawImpl reads the same fields to draw either a missing-CD message, a
 * confirmation prompt, or a progress bar with a cycling file name.
 */
using System.Collections.Immutable;
using Bang;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using System.Runtime.InteropServices;
using System.Numerics;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines.Computer;

public class InstallWindow : Window
{
    /// <summary>
    /// Guid of the CD item in the save; it stays null when no owned CD has a loadable software
    /// asset, and both draw and update then do nothing else.
    /// </summary>
    private readonly Guid? _cdGuid = null;
    /// <summary>
    /// Software asset granted on completion; it is set together with _cdGuid in the constructor.
    /// </summary>
    private readonly SoftwareAsset? _target = null;
    /// <summary>
    /// Makes the grant-and-remove step run once, so later frames past the duration wait for the
    /// closing click instead.
    /// </summary>
    private bool _installed = false;
    /// <summary>
    /// Negative means the install has not started; otherwise it holds the Game.NowUnscaled time of
    /// the starting click.
    /// </summary>
    private float _installing = -1;

    private readonly string _name = string.Empty;

    /// <summary>
    /// Names shown one at a time while copying, picked by progress; this list has 40 entries.
    /// </summary>
    private readonly ImmutableArray<string> _installationFiles = [
        "bankdata.cab",
        "camera_check.inf",
        "crypto_bank001.dat",
        "crypto_bank002.dat",
        "truck_names.txt",
        "rootkit.dll",
        "config.sys",
        "personal_info_scraper.run",
        "questionable_activity.log",
        "financial_leak.dat",
        "credit_score.manip",
        "hidden_service.ini",
        "customer_data.pak",
        "install_utility.sh",
        "cred_mining.bat",
        "privacy_eula.void",
        "system_hooks.ahk",
        "keylogger.cfg",
        "packet_sniffer.cap",
        "encrypted.vault",
        "shell_script.scr",
        "backdoor_entry.jar",
        "telemetry.data",
        "customer_analytics.json",
        "fee_schedule.xml",
        "account_verification.py",
        "network_probe.nmap",
        "darknet_resources.list",
        "service_daemon.pl",
        "transaction_cache.tmp",
        "client_comms.so",
        "port_scanner.run",
        "silent_install.iss",
        "monitoring_agent.svc",
        "malwarebytes.db",
        "exploit_kit.elf",
        "vulnerable_ports.list",
        "suspicious_activity.sar",
        "deep_packet_inspection.pcap",
        "rate_adjustment_formula.xls",
    ];

    /// <summary>
    /// Used instead of the default list when the target is LevelUp or Simulation software; it has
    /// 37 entries, so the same ratio can pick a different index.
    /// </summary>
    private readonly ImmutableArray<string> _installationFilesCross = [
        "bankdata.cab",
        "camera_check.inf",
        "crypto_bank001.dat",
        "crypto_bank002.dat",
        "truck_names.txt",
        "rootkit.dll",
        "config.sys",
        "personal_info_scraper.run",
        "questionable_activity.log",
        "financial_leak.dat",
        "backdoor.manip",  
        "hidden_service.ini", 
        "corporate_spyware.pak",   
        "install_utility.sh", 
        "soul_harvest.bat",  
        "privacy_eula.void",  
        "luna_kits.ahk",   
        "keylogger.cfg",  
        "packet_sniffer.cap",  
        "encrypted.vault", 
        "shell_script.scr",  
        "backdoor_backup.jar",  
        "telemetry.data",  
        "pinball.json",  
        "fee_schedule.xml",  
        "account_verification.py", 
        "network_probe.nmap", 
        "cross_corp.list",  
        "service_daemon.pl",  
        "transaction_cache.tmp",  
        "montgomery.so",  
        "port_scanner.run", 
        "silent_install.iss",  
        "badge_scanner.svc", 
        "cross_spyware_backup.db",  
        "ai_agent.elf",  
        "port_scanner.list",
    ];

    /// <summary>
    /// Install length in unscaled seconds; it sets both the progress ratio and when UpdateImpl
    /// completes the install.
    /// </summary>
    private readonly float _installDuration = 3;

    public InstallWindow(Rectangle rectangle, Guid skin, ComputerSounds sounds) :
        base(rectangle, skin, sounds)
    {
        Title = RoadGame.Resources.Computer.InstallTitle;
        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();
        // Stops at the first owned CD whose software asset resolves, so with several owned CDs
        // only one is offered.
        foreach (var (guid, item) in library.CDItems)
        {
            // Check if we have the CD (SaveData.HasItem) then we can add the option (and the guid
            // so we can remove it).
            if (save.HasItem(guid))
            {
                // An owned CD whose asset cannot be found is skipped and the search goes on.
                var software = Game.Data.TryGetAsset<SoftwareAsset>(item.SoftwareGuid);
                if (software != null)
                {
                    _cdGuid = guid;
                    _target = software;
                    _name = item.LocalizedName;
                    break;
                }
            }
        }
    }

    protected override void DrawImpl(Batch2D batch)
    {
        var resources = RoadGame.Resources.Computer;
        RoadFontServices.GetFontHeight((int)RoadFonts.PixelFont);

        // This could happen, in which case we just show a message.
        if (!_cdGuid.HasValue)
        {
            RenderServices.DrawText(batch,
                (int)RoadFonts.PixelFont,
                resources.InstallNoCdDetected,
                Rectangle.Size / 2f,
                new DrawInfo(0.5f)
                {
                    Origin = Vector2Helper.Center,
                    Color = Palette.Colors[MurderColor.Font]
                }
            );
            return;
        }

        // Before the install starts, the prompt is drawn over the banner with the CD name
        // inserted.
        if (_installing < 0)
        {
            var skin = LibraryServices.GetUiSkin();

            RenderServices.DrawSprite(batch,
                skin.ComputerUiSkin.InstallBanner,
                Vector2.Zero,
                new DrawInfo(0.6f)
            );

            // cut off this piece.
            const int offsetLeft = 67;
            // The text area starts 67 pixels in and takes the rest of the width; a 200-wide window
            // gives an area from x 67 that is 133 wide.
            Rectangle area = new((Vector2)new Point(offsetLeft, 0),
                new Vector2(Rectangle.Width - offsetLeft, Rectangle.Height));

            // Wraps the CD name in a color tag so it draws in the palette cyan inside the
            // localized question.
            string text = StringHelper.FormatSafe(resources.InstallAreYouSure, $"<c=#{Palette.Colors[MurderColor.Cyan]}>{_name}</c>");

            RenderServices.DrawText(batch, 
                (int)RoadFonts.PixelFont,
                text,
                area.TopLeft + new Point(1, 5),
                (int)area.Width - 11,
                new DrawInfo(0.5f)
                {
                    Origin = new(0, 0),
                    Color = Palette.Colors[MurderColor.Font]
                }
            );

            RenderServices.DrawText(batch,
                (int)RoadFonts.PixelFont,
                resources.SubmitText,
                area.TopLeft + new Point(1, 45),
                (int)area.Width - 10,
                new DrawInfo(0.5f)
                {
                    Origin = new(0, 0),
                    Color = Palette.Colors[MurderColor.Font]
                }
            );
            
            RenderServices.DrawRectangle(batch, area, Palette.Colors[MurderColor.Green], 0.8f);
        }
        else
        {
            // Elapsed unscaled time since the click, clamped against the install duration, gives
            // the fill ratio for the bar and the file index.
            float ratio = Calculator.ClampTime(Game.NowUnscaled - _installing, _installDuration);
            var skin = LibraryServices.GetUiSkin();
            RenderServices.DrawSprite(batch,
                skin.ComputerUiSkin.InstallBanner,
                Vector2.Zero,
                new DrawInfo(0.6f)
            );

            // cut off this piece.
            const int offsetLeft = 67;
            Rectangle area = new((Vector2)new Point(offsetLeft, 0),
                new Vector2(Rectangle.Width - offsetLeft, Rectangle.Height));

            RenderServices.DrawRectangle(batch, area, Palette.Colors[MurderColor.Green], 0.8f);
            
            RenderServices.Draw9Slice(batch,
                skin.ComputerUiSkin.ProgressBar,
                new Rectangle(area.X, area.Y + area.Height / 2, area.Width - 10, 9),
                new DrawInfo(0.2f));

            var progress = Game.Data.GetAsepriteFrame(skin.ComputerUiSkin.ProgressBlock);

            // The fill starts 2 pixels into the bar, and its width is the bar width times the
            // ratio minus 4; for area width 133 and ratio 0.5 that is 123 × 0.5 − 4 = 57.5.
            RenderServices.DrawRepeating(batch, progress,
                new Rectangle(area.X + 2, area.Y + area.Height / 2, (area.Width - 10) * ratio - 4, 9),
                0.15f);

            // The eject message shows once the clamped ratio reaches 1, which is also when
            // UpdateImpl grants the software.
            if (ratio == 1)
            {
                RenderServices.DrawText(batch,
                    (int)RoadFonts.PixelFont,
                    resources.InstallEjectCd,
                    area.TopLeft + new Point(2, 70),
                    new DrawInfo(0.5f)
                    {
                        Origin = new(0, 1),
                        Color = Palette.Colors[MurderColor.Font]
                    }
                );
            }
            else
            {   
                // The else branch only runs while the ratio is below 1, so ratio × length floors
                // to an index below the length; with the 40-name list, ratio 0.5 gives index 20,
                // "shell_script.scr".
                var files = _installationFiles;
                // The null-conditional keeps this check false when no target exists, though draw
                // only gets here with a CD guid set.
                if (_target?.Software == Software.LevelUp || _target?.Software == Software.Simulation)
                {
                    files = _installationFilesCross;
                }
                // Grab installation files for the effect of installing stuff.
                string file = files[Calculator.FloorToInt(ratio * files.Length)];
                RenderServices.DrawText(batch,
                    (int)RoadFonts.PixelFont,
                    StringHelper.FormatSafe(resources.InstallCopying, "\n\n" + file),
                    area.TopLeft + new Point(2, 70),
                    new DrawInfo(0.5f) {
                        Origin = new(0, 1),
                        Color = Palette.Colors[MurderColor.Font]
                    }
                );
            }
        }
    }

    protected override WindowResult UpdateImpl(World world, float deltaTime)
    {
        // With no CD or software, the window returns a default result every frame and never starts
        // an install.
        if (_target is null || _cdGuid is null)
        {
            return new WindowResult();
        }

        if (_installing < 0)
        {
            // A left click anywhere starts the install. The installing sound is played on the
            // ambience layer with the Persist property, so it is stopped explicitly on completion.
            if (Game.Input.Pressed(Murder.Core.Input.MurderInputButtons.LeftClick))
            {
                _installing = Game.NowUnscaled;
                SoundServices.Play(Sounds.Installing, null, SoundLayer.Ambience, SoundProperties.Persist);
                SoundServices.Play(Sounds.Select);
            }
        }
        else if (Game.NowUnscaled - _installing > _installDuration)
        {
            // The first update past the duration writes to the save. It grants the software,
            // removes the CD item from the world, stops the install sound and returns an Update
            // action.
            if (!_installed)
            {
                var save = SaveServices.GetOrCreateSave();
                save.DownloadSoftware(_target.Guid);
                save.RemoveItem(world, _cdGuid!.Value);
                SoundServices.Stop(Sounds.Installing);
                _installed = true;

                return new WindowResult(WindowAction.Update);
            }
            // On click, close
            else if (Game.Input.Pressed(Murder.Core.Input.MurderInputButtons.LeftClick))
            {
                // Clears InstallCD from the opened-software set before closing the window.
                SaveServices.GetOrCreateSave().SoftwareAlreadyOpened.Remove(Software.InstallCD);
                return new WindowResult(WindowAction.Close);
            }
        }
        else
        {
            // While the install is still timing, the inherited _closed flag is reset to false on
            // every frame.
            _closed = false;
        }

        return new WindowResult();
    }
}
