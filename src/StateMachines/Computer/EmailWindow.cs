/*
 * Shows the player's received emails as a scrolling list beside the selected email's sender, age,
 * subject, body and an optional hold-to-claim button. UpdateImpl reads input each frame and calls
 * ShowEmail whenever the menu selection moves, which caches the selected asset, body text and
 * button label in fields. Opening an email marks it read, running its AfterRead interactions.
 * DrawImpl renders from those cached fields and the save, and it also recomputes _maxScroll, which
 * UpdateImpl uses to clamp the body scroll. Both methods index save.EmailsReceivedWithDate by the
 * menu selection, and the menu's size comes from that list's count at construction.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Interactions.Items;
using Road.Services;
using System;
using System.Collections.Immutable;
using System.Numerics;

#nullable enable
namespace Road.StateMachines.Computer
{
    public class EmailWindow : Window
    {
        public EmailWindow(IntRectangle rectangle, Guid windowSkin, ComputerSounds sounds) : base(rectangle, windowSkin, sounds)
        {
            Title = RoadGame.Resources.Computer.EmailTitle;

            var save = SaveServices.GetOrCreateSave();
            // The menu is sized from the number of received emails at the moment the window is
            // built, so each selection index maps to one entry of EmailsReceivedWithDate.
            _menu = new(save.EmailsReceivedWithDate.Count)
            {
                Sounds = new()
                {
                    SelectionChange = Sounds.Hover,
                    MenuSubmit = Sounds.Select,
                }
            };
            // Seven rows fit the list area, and DrawImpl shifts the rows by _menu.SmoothScroll to
            // follow the selection.
            _menu.VisibleItems = 7;
            // UpdateImpl handles Cancel in two stages: the first press leaves an opened body, and
            // a press from the list closes the window.
            _closeOnCancel = false;
        }

        /// <summary>
        /// Returns true only when the selected id is newly added to EmailsRead. It returns false
        /// when the counts show everything read, when the selection is out of range, or when Add
        /// reports the id was already present.
        /// </summary>
        private bool AddEmailAsRead(World world, RoadSaveData save)
        {
            // This shortcut treats equal counts as meaning every email is read, without comparing
            // ids.
            if (save.EmailsRead.Count == save.EmailsReceivedWithDate.Count)
            {
                return false; // All read, do nothing.
            }

            if (_menu.Selection < 0 || _menu.Selection >= save.EmailsReceivedWithDate.Count)
            {
                GameLogger.Error($"How are we accessing an email at {_menu.Selection}? We only have {save.EmailsReceivedWithDate.Count} emails.");
                return false;
            }

            var id = save.EmailsReceivedWithDate[_menu.Selection].Id;
            var loadedEmail = Game.Data.TryGetAsset<EmailAsset>(id);
            // AfterRead runs only when the asset loads, the id is still unread, and AfterRead
            // holds a value. An id whose asset fails to load is still recorded as read by the Add
            // below.
            if (loadedEmail is not null && !save.EmailsRead.Contains(id) && loadedEmail.AfterRead is ImmutableArray<IInteractiveComponent> components)
            {
                // A single entity, created on first need and marked not to be saved, is reused for
                // every AfterRead interaction and every button action in this window.
                _actionEntity ??= world.AddEntity(new DoNotPersistEntityOnSaveComponent());

                foreach (var component in components)
                {
                    // The AfterRead interactions run before the read state is recorded, and only
                    // when the id is not yet in EmailsRead.
                    component.Interact(world, _actionEntity, null);
                }
            }

            // A true result here is what lets UpdateImpl enable the claim button for this email.
            return save.EmailsRead.Add(id);
        }

        /// <summary>
        /// Its Selection is the index into save.EmailsReceivedWithDate that every other member
        /// relies on.
        /// </summary>
        private MenuInfo _menu = new();

        /// <summary>
        /// Both masks are created on the first draw at the sizes computed then, reused on later
        /// frames and released in Dispose.
        /// </summary>
        private Mask2D? _emailBodyMask;
        private Mask2D? _mailListMask;

        /// <summary>
        /// Both fields are set by ShowEmail for _selectedEmail, and both are null when the
        /// selection is out of range.
        /// </summary>
        private EmailAsset? _selectedEmailAsset;
        private EmailReceivedInfo? _selectedInfo;

        private bool _initialized;
        /// <summary>
        /// Starting at -1 with _initialized false makes the first update always call ShowEmail.
        /// </summary>
        private int _selectedEmail = -1;

        private string _description = string.Empty;

        /// <summary>
        /// True while the body has focus. Scrolling and the claim button respond only then.
        /// </summary>
        private bool _emailSelected;
        /// <summary>
        /// _scroll is in pixels and kept within 0 to _maxScroll. DrawImpl recomputes _maxScroll
        /// from the measured body text height.
        /// </summary>
        private float _scroll;
        private float _maxScroll;

        /// <summary>
        /// Seconds of continuous Submit, capped at 1. It is null when not holding, and it is drawn
        /// as the filled fraction of the button.
        /// </summary>
        private float? _holding = null;
        private string? _button = null;
        /// <summary>
        /// Becomes true only when an email with a button is read for the first time in this window.
        /// It is cleared once the button fires or the selection changes, so an email already read
        /// earlier shows its button as disabled.
        /// </summary>
        private bool _canPressButton = false;

        private Entity? _actionEntity = null;

        /// <summary>
        /// The list has the focus until an email is opened with Submit (which reads it); then the body
        /// scrolls with the menu axis and a claim button is held with Submit. Cancel leaves the body,
        /// and from the list closes the window.
        /// </summary>
        protected override WindowResult UpdateImpl(World world, float deltaTime)
        {
            var save = SaveServices.GetOrCreateSave();
            // The check runs every frame, so a selection moved by VerticalMenu in one frame is
            // shown on the next.
            if (!_initialized || _selectedEmail != _menu.Selection)
            {
                _initialized = true;
                ShowEmail(save);
            }

            if (!_emailSelected)
            {
                if (Game.Input.Pressed(MurderInputButtons.Cancel))
                {
                    return new(WindowAction.Close);
                }

                // Opening needs a loaded asset for the selection. Reopening an already read email
                // gives the body focus but returns no Update, and the button stays disabled.
                if (Game.Input.VerticalMenu(ref _menu) && _selectedEmailAsset is not null)
                {
                    _emailSelected = true;
                    // An email read for the first time can claim its button; the desktop updates its count.
                    if (AddEmailAsRead(world, save))
                    {
                        _canPressButton = _button is not null;
                        return new(WindowAction.Update);
                    }
                }

                return new();
            }

            if (Game.Input.Pressed(MurderInputButtons.Cancel))
            {
                // Leaving the body drops any hold progress but keeps _scroll and _canPressButton.
                // Only ShowEmail resets them.
                _emailSelected = false;
                _holding = null;
                return new();
            }

            // At full axis the body scrolls 60 pixels per second. For example, axis 1 with
            // deltaTime 0.25 adds 15, and the sum is then clamped to 0..._maxScroll.
            _scroll = Math.Clamp(_scroll + Game.Input.GetAxis(Road.Core.Input.InputAxis.Ui).Value.Y * 60 * deltaTime, 0, _maxScroll);

            if (_canPressButton && Game.Input.Down(MurderInputButtons.Submit))
            {
                // About one second of continuous Submit reaches 1 and fires the button. Releasing
                // Submit falls to the else branch and discards the progress.
                _holding = Math.Min(1, (_holding ?? 0) + deltaTime);
                if (_holding >= 1 && _selectedEmailAsset?.EmailButton is EmailButton emailButton)
                {
                    SoundServices.Play(Sounds.Select);
                    _actionEntity ??= world.AddEntity(new DoNotPersistEntityOnSaveComponent());
                    // A button without actions still plays the sound, disables itself and swaps
                    // its label.
                    foreach (var action in emailButton.Actions ?? [])
                    {
                        action.Interact(world, _actionEntity, null);
                    }

                    // Clearing the flag makes the button fire once per first read. Any later hold
                    // stays ignored until ShowEmail runs again, and ShowEmail also leaves it
                    // false.
                    _canPressButton = false;
                    _holding = null;
                    // The label changes only if ButtonAfterPressed is set; otherwise the old label
                    // stays, drawn as disabled.
                    _button = emailButton.ButtonAfterPressed is LocalizedString after ? after : _button;
                }
            }
            else
            {
                _holding = null;
            }

            return new();
        }

        /// <summary>
        /// Resets the scroll and hold state for the new selection, then caches the asset, the body
        /// text and the button label that DrawImpl reads every frame.
        /// </summary>
        private void ShowEmail(RoadSaveData save)
        {
            _selectedEmail = _menu.Selection;
            _scroll = 0;
            _holding = null;
            _canPressButton = false;
            // A selection of -1 or one past the list yields null info and asset. That hides the
            // right pane in DrawImpl and stops UpdateImpl from opening the email.
            bool valid = _selectedEmail >= 0 && _selectedEmail < save.EmailsReceivedWithDate.Count;
            _selectedInfo = valid ? save.EmailsReceivedWithDate[_selectedEmail] : null;
            _selectedEmailAsset = valid ? Game.Data.TryGetAsset<EmailAsset>(_selectedInfo!.Value.Id) : null;
            // The body's dialogue lines are fetched once here and joined with newlines into one
            // string.
            _description = _selectedEmailAsset is null ? string.Empty : DialogueServices.FetchAllLinesSeparatedBy(null, null, _selectedEmailAsset.Body, "\n");
            _button = _selectedEmailAsset is null ? null : HoldToClaimButtonText(_selectedEmailAsset);
        }

        public override void Dispose()
        {
            _emailBodyMask?.Dispose();
            _mailListMask?.Dispose();

            base.Dispose();
        }

        protected override void DrawImpl(Batch2D windowBatch)
        {
            // Every DrawText call in this method passes this same first argument.
            const int StreetPass = 11;

            var res = RoadGame.Resources.Computer;
            const int emailListWidth = 120;

            var skin = LibraryServices.GetUiSkin();

            var save = SaveServices.GetOrCreateSave();

            int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
            // A font taller than 8 pixels gets 4 pixels of extra label spacing and no icon offset;
            // a font of 8 or less gets no extra spacing and a 1-pixel offset. With the taller
            // font, subjects are cut after 8 characters instead of 21.
            int buttonLabelSpacing = fontHeight > 8 ? 4 : 0;
            int iconYOffset = fontHeight <= 8 ? 1 : 0;

            // The inbox header strip is 9 pixels high for the small font and 13 for the tall one.
            int emailHeight = 9 + buttonLabelSpacing;
            int subjectTitleMax = fontHeight > 8 ? 8 : 21;
            int senderTitleMax = 21;

            windowBatch.DrawText(StreetPass, res.Inbox, new Vector2(5, iconYOffset), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));

            windowBatch.Draw9Slice(
                skin.MinRounded,
                new Rectangle(0, 0, emailListWidth, emailHeight),
                new DrawInfo(Palette.Colors[PaletteColor.DarkPurple], 0.9f));

            // With no emails, an empty-inbox message is drawn in place of the list.
            if (save.EmailsReceivedWithDate.Count == 0)
            {
                windowBatch.DrawText(StreetPass, res.NoEmailsForYou, new Vector2(emailListWidth / 2, 20), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f) { Origin = new(0.5f, 0) });

                var offset = new Point(0, 12);
                windowBatch.Draw9Slice(
                    skin.MinRounded,
                    new Rectangle(offset.X, offset.Y, emailListWidth, 20),
                    new DrawInfo(Palette.Colors[PaletteColor.DarkPurpleDark], 0.9f));
            }

            // The list mask spans the list width and the full window height.
            _mailListMask ??= new(emailListWidth, Rectangle.Height);

            var mailListBatch = _mailListMask.Begin();

            for (int i = 0; i < save.EmailsReceivedWithDate.Count; i++)
            {
                var id = save.EmailsReceivedWithDate[i].Id;
                var loadedEmail = Game.Data.TryGetAsset<EmailAsset>(id);

                // Each row is 20 or 22 pixels high plus a 1-pixel gap. With height 20, row 3 at
                // SmoothScroll 1.5 sits at 3*21 - 1.5*21 = 31.5.
                int currentHeight = fontHeight > 8 ? 22 : 20;

                // A row whose asset fails to load leaves an empty slot, because each offset is
                // computed from i.
                if (loadedEmail is not null)
                {
                    const int extraGap = 1;

                    float smoothScroll = _menu.SmoothScroll * (currentHeight + extraGap);
                    var offsetY = new Point(0, i * (currentHeight + extraGap) - smoothScroll);

                    var maxSend = senderTitleMax;
                    string senderName = loadedEmail.LocalizedSender;
                    if (senderName.Length > maxSend)
                    {
                        // Truncation counts characters, so a 25-character sender becomes its first
                        // 21 characters followed by "...".
                        senderName = senderName[..maxSend] + "...";
                    }

                    mailListBatch.DrawText(StreetPass, senderName, new Vector2(5, 2) + offsetY, new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f) { CultureInvariant = true });

                    int yOffset = fontHeight > 8 ? -2 : 0;

                    string subject = loadedEmail.LocalizedSubject;
                    if (subject.Length > subjectTitleMax)
                    {
                        mailListBatch.DrawText(StreetPass, subject[..subjectTitleMax] + "...", new Vector2(5, 11 + yOffset) + offsetY, new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));
                    }
                    else
                    {
                        mailListBatch.DrawText(StreetPass, subject, new Vector2(5, 11 + yOffset) + offsetY, new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));
                    }

                    // The selected row is always DarkBlue. Other rows are DarkPurple when read and
                    // Purple when unread.
                    bool read = save.EmailsRead.Contains(id);

                    mailListBatch.Draw9Slice(
                        skin.MinRounded,
                        new Rectangle(offsetY.X, offsetY.Y, emailListWidth, currentHeight),
                        new DrawInfo(Palette.Colors[i == _menu.Selection ? PaletteColor.DarkBlue : read ? PaletteColor.DarkPurple : PaletteColor.Purple], 0.9f));
                }
            }

            // The list appears 2 pixels below the inbox header strip.
            _mailListMask.End(windowBatch, new(0, emailHeight + 2), new DrawInfo(0.5f));

            var selectedEmail = _selectedEmailAsset;
            if (selectedEmail is not null && _selectedInfo is not null)
            {
                const int yOffsetFirst = 0;
                int yOffset = yOffsetFirst;

                var senderBriefRect = new Rectangle(emailListWidth + 1, 0, Rectangle.Width - emailListWidth - 9, 11 + buttonLabelSpacing);
                windowBatch.Draw9Slice(skin.MinRounded, senderBriefRect, new DrawInfo(Palette.Colors[PaletteColor.DarkBlue], 0.8f));
                windowBatch.DrawText(StreetPass, res.Sender, new Vector2(emailListWidth + 4, 1 + iconYOffset), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));
                windowBatch.DrawText(StreetPass, selectedEmail.LocalizedSender, new Vector2(emailListWidth + 4, 11 + buttonLabelSpacing + 2), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f) { CultureInvariant = true });

                // The day difference is kept non-negative. For example, an email received on day 5
                // and viewed on day 2 gives -3. That becomes 3 at StoryProgression 0, and |-3 +
                // 42| = 39 otherwise.
                int relativeDay = save.Time.Day - _selectedInfo.Value.ReceivedDay;
                if (relativeDay < 0)
                {
                    if (save.GameplayBlackboard.StoryProgression == 0)
                    {
                        relativeDay = Math.Abs(relativeDay);
                    }
                    else
                    {
                        relativeDay = Math.Abs(relativeDay + 42);
                    }
                }

                // A difference of 0 shows Today and 1 shows Yesterday; any other value is
                // formatted into DaysAgo.
                string prefix = relativeDay switch
                {
                    0 => res.Today,
                    1 => res.Yesterday,
                    _ => StringHelper.FormatSafe(res.DaysAgo, relativeDay)
                };

                // Origin (1, 0) right-aligns the age text against the sender box's top-right
                // corner.
                windowBatch.DrawText(StreetPass, prefix, senderBriefRect.TopRight + new Vector2(-1, 1 + iconYOffset), new DrawInfo(Palette.Colors[PaletteColor.DarkPurpleDark], 0.5f) { Origin = new Vector2(1, 0) });

                int extraOffset = fontHeight > 8 ? -1 : 0;

                // The label boxes stack downward. Sender is at 0 and subject at 22, or 26 with the
                // tall font. The body label follows a further 22 or 32 pixels down.
                yOffset += 22 + (fontHeight > 8 ? 4 : 0);
                var subjectBriefRect = new Rectangle(emailListWidth + 1, yOffset, Rectangle.Width - emailListWidth - 9, 11 + buttonLabelSpacing);
                windowBatch.Draw9Slice(skin.MinRounded, subjectBriefRect, new DrawInfo(Palette.Colors[PaletteColor.DarkBlue], 0.8f));
                windowBatch.DrawText(StreetPass, res.Subject, new Vector2(emailListWidth + 4, 1 + iconYOffset + yOffset), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));
                windowBatch.DrawText(StreetPass, selectedEmail.LocalizedSubject, new Vector2(emailListWidth + 4, 11 + 2 + extraOffset + buttonLabelSpacing + yOffset), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));

                yOffset += 20 + (fontHeight > 8 ? 12 : 2);

                var bodyBriefRect = new Rectangle(emailListWidth + 1, yOffset, Rectangle.Width - emailListWidth - 9, 11 + buttonLabelSpacing);
                windowBatch.Draw9Slice(skin.MinRounded, bodyBriefRect, new DrawInfo(Palette.Colors[PaletteColor.DarkBlue], 0.8f));
                windowBatch.DrawText(StreetPass, res.Body, new Vector2(emailListWidth + 4, 1 + iconYOffset + yOffset), new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));

                var bodyRect = new Rectangle(emailListWidth + 1, 0, Rectangle.Width - emailListWidth - 8, Rectangle.Height - 17);
                windowBatch.Draw9Slice(skin.MinRounded, bodyRect, new DrawInfo(Palette.Colors[PaletteColor.DarkPurple], 0.9f));

                IntRectangle descriptionRect = new(emailListWidth + 1, yOffset, Rectangle.Width - emailListWidth - 9, Rectangle.Height - yOffset - 17);
                int extra = fontHeight > 8 ? -4 : 0;

                // The body mask keeps the size computed on the first draw, even if later frames
                // compute a different descriptionRect.
                _emailBodyMask ??= new(descriptionRect.Width, descriptionRect.Height - 13 + extra);

                if (_emailSelected)
                {
                    int selectedEmailBodyExtra = fontHeight > 8 ? 5 : 0;

                    windowBatch.DrawRectangleOutline(descriptionRect, Palette.Colors[PaletteColor.DarkBlue], 1, 0.4f);

                    windowBatch.DrawSprite(skin.ScrollArrow, descriptionRect.TopRight + new Point(-6, 16 + selectedEmailBodyExtra), new DrawInfo(0.3f), new AnimationInfo("up_mini"));
                    windowBatch.DrawSprite(skin.ScrollArrow, descriptionRect.BottomRight + new Point(-6, -6), new DrawInfo(0.3f), new AnimationInfo("down_mini"));

                    windowBatch.DrawRectangleOutline(new Rectangle(descriptionRect.Right - 9, descriptionRect.Top + 19 + selectedEmailBodyExtra, 7, descriptionRect.Height - 28 - selectedEmailBodyExtra), Palette.Colors[PaletteColor.DarkBlue], 1, 0.4f);

                    // With track length T = Height - 28, the thumb is max(10, T*T/(T +
                    // _maxScroll)). For example, T = 60 and _maxScroll = 60 give 30, and the
                    // thumb's top moves in proportion to _scroll/_maxScroll.
                    float height = Math.Max(10, (descriptionRect.Height - 28) * (descriptionRect.Height - 28) / (descriptionRect.Height - 28 + _maxScroll));
                    float top = (descriptionRect.Height - 28 - height - selectedEmailBodyExtra) * (_scroll / _maxScroll);

                    windowBatch.DrawRectangle(new Rectangle(descriptionRect.Right - 8, descriptionRect.Top + 20 + (int)top + selectedEmailBodyExtra, 5, (int)height), Palette.Colors[PaletteColor.DarkBlue], 0.4f);
                }

                var descriptionBatch = _emailBodyMask.Begin();

                // Body
                var textSize = descriptionBatch.DrawText(StreetPass, _description, new(0, -_scroll), Rectangle.Width - 24 - emailListWidth, new DrawInfo(Palette.Colors[PaletteColor.Lightest], 0.5f));

                // While the body lacks focus and its text overflows, a down arrow bobs 2 pixels up
                // and down as a hint.
                if (!_emailSelected && descriptionRect.Height - 13 <= textSize.Y)
                {
                    windowBatch.DrawSprite(skin.ScrollArrow, descriptionRect.BottomRight + new Point(-6, -9 + (float)Math.Sin(Game.NowUnscaled * 10) * 2), new DrawInfo(0.3f), new AnimationInfo("down_mini"));
                }

                if (!string.IsNullOrEmpty(_button))
                {
                    // The button sits 8 pixels below the body text inside the same mask, so it
                    // scrolls with the body. An outline marks it as pressable.
                    var buttonRenderSize = descriptionBatch.DrawText(StreetPass, _button, new Vector2(4, textSize.Y + 8 - _scroll), new DrawInfo(Palette.Colors[_canPressButton ? PaletteColor.DarkBlue : PaletteColor.DarkPurple], 0.5f) { Outline = !_canPressButton ? null : Palette.Colors[PaletteColor.DarkPurple] });

                    // The button box is as wide as the measured body text, not the label.
                    var rect = (IntRectangle)new Rectangle(1, textSize.Y + 6 - _scroll, textSize.X - 2, buttonRenderSize.Y + 3);
                    if (_canPressButton)
                    {
                        descriptionBatch.DrawRectangleOutline(rect, Palette.Colors[PaletteColor.DarkBlue], thickness: 1, depth: 0.6f);
                    }
                    else
                    {
                        descriptionBatch.DrawRectangle(rect, Palette.Colors[PaletteColor.DarkBlue], 0.6f);
                    }

                    // The hold fill grows from the left edge by rect.Width times the progress.
                    if (_holding is float hold)
                    {
                        descriptionBatch.DrawRectangle(new Rectangle(rect.X, rect.Y, rect.Width * hold, rect.Height), Palette.Colors[PaletteColor.DarkBlue], 0.8f);
                    }
                }

                // Update scroll
                if (textSize.Y > descriptionRect.Height)
                {
                    // Scroll range is updated only while the body has focus, so an unfocused
                    // overflowing body keeps the previous range.
                    if (_emailSelected)
                    {
                        // For example, a 200-pixel text in a 120-pixel area gives a range of 120,
                        // with the 40 extra leaving room for the button below the text.
                        _maxScroll = Math.Max(10, textSize.Y - descriptionRect.Height + 40);
                    }
                }
                else
                {
                    // Text that fits still allows 20 pixels of scroll.
                    _maxScroll = 20;
                }

                _emailBodyMask.End(windowBatch, new Vector2(emailListWidth + 4, yOffset + 12 + (fontHeight > 8 ? 4 : 0)), new DrawInfo(0.5f));
                yOffset += 11 + (fontHeight > 8 ? 5 : 2);
            }
        }

        /// <summary>
        /// Returns the button label with each AcquireMoneyInteraction amount among the button's
        /// actions formatted into it. It returns null when the email has no button label, and
        /// DrawImpl then draws no button.
        /// </summary>
        public static string? HoldToClaimButtonText(EmailAsset email)
        {
            // This gave me a SINGLE page of code to automatically get the reward money amount and inject it into the buttons on Emails.
            string? button = email.EmailButton?.Button is LocalizedString localizedButton ? (string)localizedButton : null;
            if (button is null)
            {
                return null;
            }
            if (email.EmailButton?.Actions is ImmutableArray<IInteractiveComponent> components)
            {
                foreach (var interaction in components)
                {
                    // Each matching interaction formats the already formatted label again, so only
                    // the first match fills the placeholder unless the label contains more than
                    // one.
                    if (interaction is InteractiveComponent<AcquireMoneyInteraction> money)
                    {
                        // Yes, I know, I could've cached the value, but hindsight is 20/20.
                        button = button.FormatSafe(money.FetchInteraction().Amount);
                    }
                }
            }
            return button;
        }
    }
}
