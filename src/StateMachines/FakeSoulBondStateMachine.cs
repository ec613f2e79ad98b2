/*
 * Shows a modal popup that tells the player a bond was formed and presents one buff over a dimmed
 * screen: its icon, upper-cased name, description, a status line and a button. On start the entity
 * is moved above the player. The single Do state waits for two animation completions, registers
 * Draw as the entity's custom draw, then polls input until forward is pressed. Do and Draw share
 * _startedAt and _endedAt: Draw turns them into slide-in and slide-out progress every frame, and a
 * zero _endedAt marks the popup as still open.
 */
using Road.Assets;
using Road.Messages;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.Numerics;
using System.Text;
using static System.Text.Encoding;
using Road.Components;
using Road.Services;
using Murder.Core.Ai;
using Road.StateMachines;

namespace Road.StateMachines;

[RuntimeOnly]
public class FakeSoulBondStateMachine : StateMachine
{
    private float _startedAt;
    private float _endedAt;

    [GameAssetId<BuffAsset>]
    private readonly Guid _buff = Guid.Empty;
    public FakeSoulBondStateMachine() : base()
    {
        State(Do);
    }

    /// <summary>
    /// Chains to the default constructor so the Do state is registered before the buff is stored.
    /// </summary>
    public FakeSoulBondStateMachine(Guid buff) : this()
    {
        _buff = buff;
    }

    protected override void OnStart()
    {
        base.OnStart();
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player is not null)
        {
            Vector2 playerPosition = player.GetPosition().ToVector2();
            // Places the popup 41 units above the player's position; with no player the entity
            // keeps its own position.
            Entity.SetPosition(playerPosition + new Vector2(0, -41));
        }
    }

    public IEnumerator<Wait> Do()
    {
        // The first wait lasts until the entity's current sprite animation finishes, then there is
        // a half-second pause before it fades out.
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        yield return Wait.ForSeconds(0.5f);
        Entity.PlaySpriteAnimationOnce("fade_out");
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        SaveServices.GetOrCreateSave();
        UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();
        SoundServices.Play(sounds.GenericOpen);
        // Set before the custom draw is installed, so Draw's intro progress starts at 0 on its
        // first frame.
        _startedAt = Game.NowUnscaled;

        Entity.SetCustomDraw(Draw);
        // The quarter-second pause stops a forward press made while the popup appears from closing
        // it at once.
        yield return Wait.ForSeconds(0.25f);
        // Checks once per frame; the press that ends the loop is consumed when it is detected.
        while (!RoadInputServices.PressedForwardAndConsume())
        {
            yield return Wait.NextFrame;
        }
        SoundServices.Play(sounds.GenericClose);
        // A nonzero _endedAt starts Draw's 0.25 s exit animation and switches the button to its
        // off animation. The matching 0.25 s wait lets that animation play before the entity is
        // destroyed.
        _endedAt = Game.NowUnscaled;
        yield return Wait.ForSeconds(0.25f);
        Entity.Destroy();
    }

    public void Draw(RenderContext render)
    {
        UiSkinAsset skin = LibraryServices.GetUiSkin();
        int height = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        // Intro progress runs from 0 to 1 over 0.5 s after opening, so 0.25 s in gives 0.5. Text
        // colors below are multiplied by it, which makes them fade in.
        float startAnimation = Calculator.ClampTime(Game.NowUnscaled - _startedAt, 0.5f);
        RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, Color.Black * 0.3f, 1);

        float endAnimation = 0;
        // _endedAt stays 0 while the popup is open, so exit progress stays 0 until Do records the
        // close time.
        if (_endedAt != 0)
        {
            endAnimation = Calculator.ClampTime(Game.NowUnscaled - _endedAt, 0.25f);
        }

        Point size = new(210, 90);
        // The window is centred on the camera and 17 units above centre. It rises 7 more as the
        // intro eases in and drops up to 30 as the exit eases in. E.g. with a 320x180 camera, full
        // intro and no exit, X = 160 - 105 = 55 and Y = 90 - 45 - 17 - 7 = 21.
        IntRectangle window = new(render.Camera.Width / 2f - size.X / 2f, render.Camera.Height / 2f - size.Y / 2f - 17 - 7 * Ease.BackOut(startAnimation) + 30 * Ease.BackIn(endAnimation), size.X, size.Y);

        RenderServices.DrawSprite(render.UiBatch, skin.SoulboundUi.Title, new Vector2(window.Center.X, window.Top - 7 - 5 * Ease.BackOut(startAnimation)), new DrawInfo(0.009f) { Outline = Core.Palette.Colors[3], Origin = new Vector2(0.5f, 0) });
        Vector2 position = window.TopLeft + new Vector2(window.Width / 2f, 6 - 10 * Ease.BackOut(startAnimation));

        string title = RoadGame.Resources.Soulbond.FakeBondedWithFriend;

        Point titleSize = RenderServices.DrawText(render.UiBatch,
            12,
            title,
            position + new Vector2(0, -18),
            new DrawInfo(0.008f)
            {
                Origin = new Vector2(0.5f, 0),
                Color = Core.Palette.Colors[4],
                Outline = Core.Palette.Colors[1],
                Shadow = Core.Palette.Colors[2],
            });
        // The title box is sized from the measured title text. Fonts taller than 8 pixels get a
        // box that starts higher and has more padding.
        RenderServices.Draw9Slice(render.UiBatch, skin.SoulboundUi.TitleBox, new Rectangle(position + new Vector2(0, height > 8 ? -26 : -23), titleSize + new Vector2(20, height > 8 ? 20 : 12)), new DrawInfo(0.4f) { Origin = new Vector2(0.5f, 0) });

        position += new Vector2(0, titleSize.Y + 14);

        // small box 25x25
        RenderServices.Draw9Slice(render.UiBatch, skin.SoulboundUi.SmallBox, new Rectangle(position - new Vector2(0, 2), new Vector2(25, 25)), new DrawInfo(0.4f) { Origin = new Vector2(0.5f, 0) });

        // When the buff can't be found, drawing stops here on each frame after logging. The
        // background, text and button below are then skipped.
        BuffAsset? unlockedAbility = Game.Data.TryGetAsset<BuffAsset>(_buff);
        if (unlockedAbility is null)
        {
            GameLogger.Error("Unable to find unlocked ability?");
            return;
        }
                
        RenderServices.DrawPortrait(render.UiBatch, unlockedAbility.BuffIcon, position + new Vector2(0, 11.5f), new DrawInfo(0.01f) { Origin = new Vector2(0, 0), Outline = Core.Palette.Colors[2] });


        string title2 = unlockedAbility.LocalizedBuffName;
        titleSize = RenderServices.DrawText(render.UiBatch,
            11,
            title2.ToUpperInvariant(),
            position + new Vector2(0, height > 8 ? 28 : 29),
            new DrawInfo(0.4f)
            {
                Origin = new Vector2(0.5f, 0),
                Color = Core.Palette.Colors[7],
                Outline = Core.Palette.Colors[1]
            });

        // Highlight strip behind the buff name, as tall as the name's measured height plus 4.
        RenderServices.DrawRectangle(render.UiBatch, new Murder.Core.Geometry.Rectangle(window.X + 23, position.Y + 26, window.Width - 45, titleSize.Y + 4), Core.Palette.Colors[4], 0.46f);

        position += new Vector2(0, titleSize.Y + 12);

        // Write the ability's description
        titleSize = RenderServices.DrawText(render.UiBatch,
            11,
            unlockedAbility.LocalizedBuffDescription ?? string.Empty,
            position + new Vector2(0, 21),
            150,
            new DrawInfo(0.4f)
            {
                Origin = new Vector2(0.5f, 0),
                Color = Core.Palette.Colors[5],
                Outline = Core.Palette.Colors[2]
            });

        // Moves past the description, whose height depends on how many lines it wraps into at
        // width 150.
        position += new Vector2(0, titleSize.Y + (height > 8 ? 26 : 24));

        // The window grows by the description's height, and below by the status line's height.
        // This lets the background drawn afterwards enclose text of any length.
        window.Height += titleSize.Y;

        RenderServices.DrawRectangle(render.UiBatch, new Murder.Core.Geometry.Rectangle(window.X + 23, position.Y - 1, window.Width - 45, 10), Core.Palette.Colors[4], 0.36f);
        // Pulse value: 0.5 + 0.5·sin(2t) swings between 0 and 1 about every 3.14 s. The two
        // quint-in eases keep it near 0 except close to the peak.
        float timer = Ease.QuintIn(0.5f + MathF.Sin(Game.NowUnscaled * 2.0f) * 0.5f);
        // off is 0, 1 or 2 and picks palette colors 4 to 6. At the peak, timer is 1 and off is 2.
        int off = Calculator.RoundToInt(2 * Ease.QuintIn(timer));
        SaveServices.GetOrCreateSave();
        string text = RoadGame.Resources.Popups.EquippedAlready;
        Point titleSizeY = RenderServices.DrawText(render.UiBatch,
            11,
            text,
            position + new Vector2(0, height > 8 ? 1 : 4),
            new DrawInfo(0.25f)
            {
                Origin = new Vector2(0.5f, 0),
                Color = Core.Palette.Colors[4 + off] * startAnimation,
                Outline = Core.Palette.Colors[2] * startAnimation
            }
        );

        window.Height += titleSizeY.Y + (height > 8 ? 1 : 0);

        // The background is drawn only after window.Height has grown by the measured text.
        RenderServices.Draw9Slice(render.UiBatch, skin.SoulboundUi.Background, window, new DrawInfo(0.5f));

        const int buttonSize = 80;
        // The button is centred on the window's bottom edge, 6 units above it.
        Vector2 buttonPosition = window.BottomLeft + new Vector2(window.Width / 2f, -6);
        // The button shows its on animation while the popup is open and its off animation once
        // _endedAt is set.
        RenderServices.Draw9Slice(render.UiBatch, skin.Button,
            Rectangle.CenterRectangle(buttonPosition, buttonSize, 20),
            new DrawInfo(0.4f),
            new AnimationInfo(_endedAt == 0f ? "on" : "off"));

        RenderServices.DrawText(render.UiBatch,
            11,
            RoadGame.Resources.Soulbond.GotIt,
            buttonPosition + new Vector2(0, height > 8 ? -7 : -4),
            buttonSize,
            new DrawInfo(0.25f)
            {
                Origin = new Vector2(0.5f, 0),
                Color = Core.Palette.Colors[5] * startAnimation,
                Shadow = Core.Palette.Colors[2] * startAnimation,
            });
    }
}
