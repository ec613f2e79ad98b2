/*
 * Runs the on-screen menu for a dialogue choice. The reactive callbacks load the title and options
 * and reset timing state. Update turns input into selection moves and a press-and-hold
 * confirmation, and Draw renders the title, boxes, cursor and hold bar from the same fields.
 * Coordination runs through shared timestamps in unscaled game time. _addedOn gates input and
 * drives the entry tween, _heldSince drives the hold fill, and _acceptedOn drives the exit tween,
 * after which the picked option is sent as a message. Update reads no input until OnAdded has set
 * _addedOn.
 */
using Road.Core.Input;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Services.Info;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Immutable;
using System.Numerics;
using Color = Murder.Core.Graphics.Color;
using LibraryServices = Road.Services.LibraryServices;
using SaveServices = Road.Services.SaveServices;
using MenuServices = Road.Services.MenuServices;

namespace Road.Systems.Ui
{
    [Filter(typeof(ChoiceComponent))]
    [Watch(typeof(ChoiceComponent))]
    [DoNotPause]
    public class ChoiceUiSystem : IUpdateSystem, IMurderRenderSystem, IReactiveSystem
    {
        /// <summary>
        /// Holds the option list, the current selection and its last-move time; OnAdded replaces it
        /// whole for each new choice.
        /// </summary>
        protected MenuInfo _menuInfo = new();

        /// <summary>
        /// Set on add so that a button still held from the previous dialogue cannot move or confirm
        /// the menu; it is cleared only when forward is released after the exit tween duration has
        /// passed since the add.
        /// </summary>
        private bool _safetyBlock = false;

        public void Update(Context context)
        {
            // _addedOn is -1 before any choice is added and after the last one is removed, so no
            // input is read then.
            if (!context.HasAnyEntity || _addedOn == -1)
            {
                return;
            }

            if (context.World.TryGetUniqueMessagePrompt() is not null)
            {
                // There is a message prompt open, we should not be messing with the controls 
                return;
            }

            // Ignores input for the first 0.2 seconds after the menu appears, and for good once a
            // choice has been accepted.
            bool canSelect = Game.NowUnscaled - _addedOn > 0.2f;

            if (_acceptedOn >= 0)
            {
                canSelect = false;
            }

            _menuInfo.AcceptPressInputFeedback = canSelect;

            bool hasNoBlockingEntities = context.World.TryGetUniqueEntityBlockDialogueAdvanceOrCancel() == null;

            var uiSounds = LibraryServices.GetUiSoundDatabase();
            // Cancel does nothing to a choice beyond a failure sound, so the menu cannot be
            // dismissed.
            if (canSelect && hasNoBlockingEntities && Game.Input.Pressed(InputButtons.Cancel))
            {
                SoundServices.Play(uiSounds.DialogueSounds.ClickFailed);
            }

            // A new hold starts only on a fresh forward press after a release, recording the
            // highlighted option and the start time; the persisted hold sound plays until it is
            // stopped below.
            if (_menuInfo.HasOptions && _stoppedPressing && canSelect && hasNoBlockingEntities && !_safetyBlock && RoadInputServices.PressedForward())
            {
                _choice = _menuInfo.Selection;
                _heldSince = Game.NowUnscaled;
                _stoppedPressing = false;

                SoundServices.Play(uiSounds.DialogueSounds.SelectChoiceHold, default, SoundProperties.Persist);
            }

            // Releasing forward re-arms the next press and lifts the safety block, but not before
            // 0.22 seconds after the menu appeared.
            if (!RoadInputServices.DownForward() && Game.NowUnscaled - _addedOn > _exitTweenDuration)
            {
                _safetyBlock = false;
                _stoppedPressing = true;
            }

            if (!_safetyBlock)
            {
                if (_acceptedOn == -1)
                {
                    // Check if we pressed the accept button
                    if (RoadInputServices.DownForward())
                    {
                        // Holding past _maxHoldTime confirms the choice; a hold started at 10.0 is
                        // accepted on the first frame after 10.6.
                        if (_heldSince > 0 && Game.NowUnscaled - _heldSince > _maxHoldTime)
                        {
                            _acceptedOn = Game.NowUnscaled;

                            SoundServices.Stop(uiSounds.DialogueSounds.SelectChoiceHold);
                            SoundServices.Play(uiSounds.DialogueSounds.SelectChoiceDone);

                            HapticsServices.Vibrate(.4f, 0, 0.15f);
                        }
                        // Pulses haptics at most every 0.1 seconds, scaled by how far the hold has
                        // progressed, so the rumble strength grows from 0 to 0.2 over the hold.
                        if (_heldSince != -1 && _lastHaptics + 0.1f < Game.NowUnscaled)
                        {
                            float heldPower = Calculator.ClampTime(Game.NowUnscaled - _heldSince, _maxHoldTime);

                            HapticsServices.Vibrate(0.2f * heldPower, 0, 0.1f);
                            _lastHaptics = Game.NowUnscaled;
                        }
                    }
                    else if (_acceptedOn == -1)
                    {
                        // Releasing before the hold completes cancels it, which also stops the
                        // hold sound further down.
                        _heldSince = -1;
                    }
                }

                var verticalAxis = Game.Input.GetAxis(InputAxis.Ui);
                if (_acceptedOn == -1 && verticalAxis.Pressed)
                {
                    // Steps the selection by the axis' Y value and clamps at the ends instead of
                    // wrapping; pressing down on the last of 3 options keeps index 2.
                    int nextSelection = _menuInfo.Selection + verticalAxis.IntValue.Y;
                    nextSelection = Math.Clamp(nextSelection, 0, _menuInfo.Length - 1);

                    // Moving cancels any hold in progress, so a confirmation always applies to the
                    // option held from the start.
                    _heldSince = -1;
                    _menuInfo.Select(nextSelection);
                    _choice = _menuInfo.Selection;
                }
            }
            if (_heldSince == -1)
            {
                SoundServices.Stop(uiSounds.DialogueSounds.SelectChoiceHold);
            }

            // The pick is sent only after the exit tween has fully played, and again on later
            // frames while this holds; a negative _choice sends the boolean form instead of an
            // index.
            if (_acceptedOn > 0 && _acceptedOn + _exitTweenDuration < Game.NowUnscaled)
            {
                if (_choice >= 0)
                {
                    context.Entity.SendPickChoiceMessage(_choice);
                }
                else
                {
                    context.Entity.SendPickChoiceMessage(true);

                }
            }
        }

        public void Draw(RenderContext render, Context context)
        {
            if (!context.HasAnyEntity || !_menuInfo.HasOptions)
            {
                return;
            }

            if (context.World.TryGetUniqueMessagePrompt() is not null)
            {
                return;
            }

            // Hold bar fill is the elapsed hold over 0.6 seconds, clamped to 0..1 and eased, so at
            // half the time it already shows more than half.
            float heldPower = _heldSince >= 0 ? Ease.QuadOut(Calculator.ClampTime(_heldSince, Game.NowUnscaled, _maxHoldTime)) : 0;
            // _previousDelta keeps the highest fill reached, so on release the bar eases down from
            // there instead of snapping to 0.
            if (heldPower > _previousDelta)
            {
                _previousDelta = heldPower;
            }
            else if (_heldSince <= 0)
            {
                // Let go, bring it down
                heldPower = _previousDelta = Calculator.LerpSmooth(_previousDelta, 0, Game.DeltaTime, 0.15f);
            }
            if (_acceptedOn > 0)
            {
                // After acceptance the hold start is pinned to an early time, which keeps the
                // computed fill at its maximum during the exit tween and keeps Update's -1 check
                // from stopping sounds.
                _heldSince = 1;
            }

            // easeDelta goes from 0 to 1 over the first half second after the menu appears, then
            // from 1 back to 0 across the exit tween; the menu slides by up to 20 pixels with it.
            float easeDelta = Calculator.ClampTime(_addedOn, Game.NowUnscaled, 0.5f);
            if (_acceptedOn >= 0)
            {
                easeDelta = 1 - Calculator.ClampTime(_acceptedOn, Game.NowUnscaled, _exitTweenDuration);
            }

            var skin = LibraryServices.GetUiSkin();
            float largestOption = _menuInfo.LargestOptionText;

            var center = render.Camera.Size / 2;

            int verticalOffset;
            // In a full cutscene the menu sits 80 pixels higher and the screen is not dimmed;
            // otherwise both batches are dimmed, and the menu rises 32 pixels when a dialogue line
            // is also shown.
            if (context.World.TryGetUniqueFullCutsceneShown() is not null) // We are in a beat cutscene
            {
                verticalOffset = -80;
            }
            else
            {
                RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.Bounds.Expand(12), Road.Core.Palette.Colors[1] * 0.7f, 0.95f);
                RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Road.Core.Palette.Colors[1] * 0.7f, 0.65f);

                verticalOffset = context.World.TryGetUniqueEntityLine() is not null ? -32 : 0;
            }
            // First size estimate, used to centre and wrap the title; 3 options give a height of
            // 16 + 36 = 52, centred vertically on screen.
            Vector2 bgSize = new Vector2(Math.Max(200, largestOption + 44), 16 + _menuInfo.Length * 12);
            Point titlePosition = new Point(0, verticalOffset + 20 * Ease.BackIn(1 - easeDelta));
            var menuPosition = new Point(center.X + 1 + titlePosition.X, center.Y - bgSize.Y / 2 + titlePosition.Y);

            Point actualTitleDrawing = RenderServices.DrawText(
                render.UiBatch,
                12,
                _title,
                menuPosition,
                Calculator.RoundToInt(bgSize.X) + 42,
                new DrawInfo(_sort)
                {
                    Color = Road.Core.Palette.Colors[6],
                    Origin = new Vector2(0.5f),
                    Outline = Road.Core.Palette.Colors[2],
                    Shadow = Road.Core.Palette.Colors[2]
                });
            // The title is drawn centred, so adding half its measured height gives its bottom
            // edge, which the options and their box are laid out from.
            float minimumY = menuPosition.Y + actualTitleDrawing.Y / 2;

            var pixelFontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
            // This is some code bullshit just to make it magically look good in the original pixel size version and other version
            int verticalSpace = pixelFontHeight > 8 ? 2 : skin.BasicMenuStyle.ExtraVerticalSpace;

            // The question box wraps the title with 16 pixels on each side and is widened later to
            // fit the option box.
            var boxSize = new Vector2(32, 32) + actualTitleDrawing;
            var actualSkin = skin.BasicMenuStyle with { ExtraVerticalSpace = verticalSpace };
            Point menuOrigin = new Point(center.X, minimumY + (pixelFontHeight > 8 ? 6 : 5));
            DrawMenuInfo info = RenderServices.DrawVerticalMenu(
                render.UiBatch,
                ref menuOrigin,
                ref actualSkin,
                ref _menuInfo,
                _sort);

            // Fades the icon in on the selected option and out on the others over 0.5 seconds
            // after the last successful move; it reads bgSize when called, so it uses the
            // recomputed width below.
            void drawRomanceIcon(int index, Murder.Core.Portrait icon)
            {
                var optionPosition = info.GetOptionPosition(index);

                float forward = Calculator.ClampTime(Game.NowUnscaled - _menuInfo.LastMovedSucessfully, 0.5f);

                if (_menuInfo.Selection != index)
                {
                    forward = 1 - forward;
                }

                RenderServices.DrawPortrait(render.UiBatch, icon, optionPosition + new Vector2(bgSize.X / 2 - 8, 4), new DrawInfo(_sort - 0.1f)
                {
                    Origin = new Vector2(0, 0.5f),
                    Color = Murder.Core.Graphics.Color.White * forward,
                });
            }

            // Recomputed from the widths the menu actually drew; 3 options with the small font
            // gain 3 * 3 = 9 pixels, for a height of 61.
            bgSize = new Vector2(Math.Max(148, info.MaximumSelectionWidth + 44), bgSize.Y);
            bgSize.Y += pixelFontHeight > 8 ?
                (_menuInfo.Length * verticalSpace) + 1 :
                _menuInfo.Length * 3;

            // 48 -> 20 margin between screen edges
            // 44 -> 22 total horizontal spacing
            // 148 -> 128 + 20 * 2, the standard with of a box in this game design

            boxSize.X = Math.Max(boxSize.X, bgSize.X + 48);

            render.UiBatch.Draw9Slice(skin.MessageBoxes.ChoicesQuestion, new Rectangle(menuPosition + new Vector2(0, 8), boxSize), new DrawInfo(_sortBackground)
            {
                Origin = new Vector2(0.5f),
            });

            // Box rendering
            var bgPosition = new Vector2(center.X - bgSize.X / 2, minimumY + 12);
            // The option box starts 12 pixels under the title's bottom edge; the cursor sits 16
            // pixels in from its left edge, bobs by 2 pixels and slides up to 5 more as the hold
            // fills.
            render.UiBatch.Draw9Slice(skin.MessageBoxes.ChoicesChoice, new Rectangle(bgPosition, bgSize), new DrawInfo(_sortBackground));

            // Cursor rendering
            RenderServices.DrawSprite(render.UiBatch, skin.HandCursor, new System.Numerics.Vector2((new Vector2(center.X, center.Y) - (bgSize / 2)).X + 16 + MathF.Sin(Game.NowUnscaled) * 2 + heldPower * 5, info.SelectorEasedPosition.Y - 4), new DrawInfo(_sort));

            // The romance icon goes on option RomanceAt and the other icon on whichever of options
            // 0 and 1 it is not, so this layout covers two options.
            if (context.Entity.TryGetRomanceChoice() is RomanceChoiceComponent romCom)
            {
                drawRomanceIcon(romCom.RomanceAt, skin.MessageBoxes.RomanceOption);
                drawRomanceIcon(romCom.RomanceAt == 0 ? 1 : 0, skin.MessageBoxes.NonRomanceOption);
            }

            // The plain highlight and the fill bar swap 0.05 seconds after acceptance: before that
            // the fill bar shows, and after it only the plain highlight.
            if (_acceptedOn < 0 || Game.NowUnscaled - _acceptedOn > 0.05f)
            {
                RenderServices.Draw9Slice(render.UiBatch, skin.MinRounded, new Rectangle(
                    new Vector2((new Vector2(center.X, center.Y) - (bgSize / 2)).X + 6, info.SelectorPosition.Y - 7),
                    new Vector2(bgSize.X - 13, 12)),
                    new DrawInfo(_sortBackground - 0.02f) { Color = Road.Core.Palette.Colors[3] });
            }

            // The fill bar grows from the option's left edge with heldPower and is bgSize.X - 12
            // pixels wide when full.
            if (_acceptedOn < 0 || Game.NowUnscaled - _acceptedOn < 0.05f)
            {
                RenderServices.Draw9Slice(render.UiBatch, skin.MinRounded, new Rectangle(
                    new Vector2((new Vector2(center.X, center.Y) - (bgSize / 2)).X + 6, info.SelectorPosition.Y - 8),
                    new Vector2((bgSize.X - 12) * heldPower, 14)),
                    new DrawInfo(_sortBackground - 0.01f)
                { Color = Road.Core.Palette.Colors[4] });
            }

        }

        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            RoadInputServices.ConsumeForward(); // Prevents the tap to another dialog

            // When several choice entities are added together, the last one's title and options
            // win; each entity's "Next" child is destroyed.
            foreach (var e in entities)
            {
                Murder.Core.Dialogs.ChoiceLine line = e.GetChoice().Choice;
                _title = line.Title;
                _menuInfo = MenuServices.CreateMenuInfo(line.Choices, 4);

                var next = e.TryFetchChild("Next");
                next?.Destroy();
            }

            var uiSoundDb = LibraryServices.GetUiSoundDatabase();
            SoundServices.Play(uiSoundDb.DialogueSounds.ChooseOption);

            world.ResumeFromCutscene();

            // Pushed here and popped in OnRemoved once no choice entity remains.
            SaveServices.PushScenario(GameUiState.Choice);

            // Resets all per-choice timing; the safety block and a zero peak make each choice
            // start unheld and with an empty bar.
            _acceptedOn = -1;
            _heldSince = -1;
            _addedOn = Game.NowUnscaled;
            _safetyBlock = true;
            _previousDelta = 0;
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            // If another choice entity is still present, the menu stays active and keeps its state
            // and scenario.
            if (world.TryGetUniqueEntityChoice() is not null)
            {
                return;
            }

            SaveServices.PopScenario(GameUiState.Choice);

            // Swallows the confirming press so it does not also advance whatever dialogue comes
            // next; setting _addedOn to -1 then stops Update.
            RoadInputServices.ConsumeForward();
            _addedOn = -1;
            _acceptedOn = -1;
            _heldSince = -1;
        }

        /// <summary>
        /// Unscaled timestamps in which -1 means not added or not accepted.
        /// </summary>
        private float _addedOn = -1;
        private float _acceptedOn = -1;
        /// <summary>
        /// Index sent on confirmation; it stays -1 until a hold starts or the selection moves.
        /// </summary>
        private int _choice = -1;

        /// <summary>
        /// Used both as the exit tween length and as the minimum time before a release lifts the
        /// safety block.
        /// </summary>
        private readonly float _exitTweenDuration = 0.22f;
        private string _title = string.Empty;

        private readonly float _sortBackground = 0.15f;
        private readonly float _sort = 0.1f;

        /// <summary>
        /// -1 while forward is not being held toward a confirmation.
        /// </summary>
        private float _heldSince = -1;
        private float _previousDelta = -1;
        /// <summary>
        /// Forces forward to be released between holds.
        /// </summary>
        private bool _stoppedPressing = true;

        /// <summary>
        /// Starts at the lowest float so the first haptic pulse of a hold fires at once.
        /// </summary>
        private float _lastHaptics = float.MinValue;

        /// <summary>
        /// Seconds forward must stay held to confirm a choice.
        /// </summary>
        private static readonly float _maxHoldTime = 0.6f;
    }
}
