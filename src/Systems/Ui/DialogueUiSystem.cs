/*
 * Runs the on-screen dialogue box for the entity that holds a LineComponent: it sets up each line
 * when it appears, types the text out letter by letter, and draws the box, portraits and reaction
 * icons. OnAdded and OnModified hand each entity to OnLineChanged, which resets the per-line state
 * in _data and picks speakers, portraits, display name, letter speed, letter sound and the text
 * layout. Update then moves _data.CurrentLength forward over unscaled time and sends the
 * next-dialogue message on input or after an automatic timeout. Draw reads the same fields and
 * shows only the letters typed so far. A speaker change on the right is staged in _changingSpeaker
 * and finished by Draw as the switch animation plays; Update stops typing until then. OnRemoved
 * ends the dialogue scenario and clears all state at once when a tween-out is forced.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems.Ui;

[DialogueEditor, DoNotPause]
[Filter(ContextAccessorFilter.AllOf, typeof(LineComponent))]
[Watch(typeof(LineComponent))]
public partial class DialogueUiSystem : IUpdateSystem, IMurderRenderSystem, IReactiveSystem
{
    /// <summary>
    /// Runs every frame on the single line entity, in a fixed order: ease the speaker highlight,
    /// stop for choices, prompts or missing text, turn input into advancing or fast typing, then
    /// reveal at most one letter.
    /// </summary>
    public void Update(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }
        
        // _whoIsSpeaking eases toward _whoIsSpeakingTarget (-1 left, 1 right), and DrawPortrait
        // turns it into each portrait's brightness. This step comes before the early returns, so
        // the highlight keeps moving while a choice or prompt is shown.
        _whoIsSpeaking = Calculator.LerpSmooth(_whoIsSpeaking, _whoIsSpeakingTarget, Game.UnscaledDeltaTime, 0.2f);

        if (context.Entity.HasChoice()) // You are choosing the next line!
        {
            return;
        }

        // A unique message prompt blocks both typing and advancing for as long as it exists.
        if (context.World.TryGetUniqueMessagePrompt() is not null)
        {
            return;
        }

        if (_data.Text is not RuntimeTextData text)
        {
            return;
        }

        UiSoundDatabaseAsset soundDb = LibraryServices.GetUiSoundDatabase();

        // Automatic lines advance by themselves after a timeout. Holding forward can't speed them
        // up.
        bool skipSpeakDueToNextMessage = context.Entity.HasAutomaticNextDialogue();
        bool skippingDialogue = Game.Instance.IsSkippingDeltaTimeOnUpdate;

        // Holding forward for more than 0.25s speeds up typing. It is ignored when skipping was
        // forbidden by an earlier line of this dialogue, or when the line is automatic.
        bool shouldSkipText = !_doNotSkipText && !skipSpeakDueToNextMessage && RoadInputServices.IsHoldingForwardForMoreThan(0.25f);

        // Time an automatic line stays on screen after it is fully typed: 0.06s per letter, at
        // least 1.5s. For example, 10 letters give 0.6s, raised to 1.5s; 50 letters give 3s.
        float timeScaleToTake = Math.Max((text.Length * 0.06f), 1.5f);
        bool reachedEndDueToNextMessage = skipSpeakDueToNextMessage && _data.ReachedEnd && Game.NowUnscaled - _data.TimeWhenReachedEnd > timeScaleToTake;

        // A line whose last character is '-' advances on its own after text.Length × 0.01s past
        // the end, e.g. 0.4s for 40 letters. It then joins the automatic path, but without the
        // click sound (see the reachedEndDueToDash check below).
        bool reachedEndDueToDash = _data.ReachedEnd && _data.Text?.Length > 0 && _data.Text.Value.Text[_data.Text.Value.Length - 1] == '-' && Game.NowUnscaled - _data.TimeWhenReachedEnd > text.Length * 0.01f;
        reachedEndDueToNextMessage |= reachedEndDueToDash;

        Entity? forcePauseMenu = context.World.TryGetUniqueEntityPauseMenuInfo();

        // An open pause menu stops both advancing and the letter sound. The exceptions are a menu
        // entity that allows dialogue to progress, or a forced pause menu that exists.
        bool ignoreDueToPauseMenu = forcePauseMenu is not null && forcePauseMenu.GetPauseMenuInfo().Current == PauseMenuInfoComponent.Style.Open && !forcePauseMenu.HasAllowToProgressDialogue() && context.World.TryGetUniqueForcePauseMenu() is null;

        bool pressed;
        // For automatic lines, pressing forward while moving counts as a press. Failing that, a
        // pending InteractorMessage on the player also counts, unless the interaction in range has
        // a nonzero processing time.
        if (skipSpeakDueToNextMessage)
        {
            pressed = RoadInputServices.PressedForwardWhileMoving();
            if (!pressed)
            {
                if (context.World.TryGetUniqueEntityPlayer() is Entity interactor && interactor.HasMessage<InteractorMessage>())
                {
                    bool isProcessingInteraction = false;
                    if (interactor.TryGetIsInInteractionRange() is IsInInteractionRangeComponent isInRange)
                    {
                        if (context.World.TryGetEntity(isInRange.InteractionId) is Entity interactionEntity)
                        {
                            if (interactionEntity.TryGetInteractOnButtonPress() is InteractOnButtonPressComponent intConComp)
                            {
                                if (intConComp.Info.ProcessingTime > 0)
                                {
                                    isProcessingInteraction = true;
                                }
                            }
                        }
                    }

                    pressed = !isProcessingInteraction;
                }
            }
        }
        else
        {
            pressed = RoadInputServices.PressedForward();
            // The alternate forward button never advances the dialogue. It plays the failed-click
            // sound, and _pressedFail keeps only the time of the first such press.
            if (!pressed && RoadInputServices.PressedAlternateForward())
            {
                SoundServices.Play(soundDb.DialogueSounds.ClickFailed);
                _pressedFail ??= Game.NowUnscaled;
            }
        }

        if (pressed || reachedEndDueToNextMessage || shouldSkipText || skippingDialogue)
        {
            // While the game is skipping delta time, the line is forced to its full length and the
            // next message is sent at once. The timer threshold below drops to 0, so the
            // reached-end branch can also run in this same frame.
            if (skippingDialogue)
            {
                _data.CurrentLength = text.Length;
                _data.ReachedEnd = true;
                _data.TimeWhenReachedEnd = Game.NowUnscaled;
                context.Entity.SendNextDialogMessage();
            }

            // Once the line is fully typed, input advances it, but only after 0.1s has passed
            // since the end. SentClick lives in _data, so the click plays at most once per line.
            if (_data.ReachedEnd)
            {
                float timeSinceEnd = Game.NowUnscaled - _data.TimeWhenReachedEnd;
                float timerThreshold = skippingDialogue ? 0f : 0.1f;
                if (timeSinceEnd > timerThreshold && !ignoreDueToPauseMenu)
                {
                    if (!reachedEndDueToDash)
                    {
                        if (!_data.SentClick)
                        {
                            SoundServices.Play(soundDb.DialogueSounds.Click);
                            _data.SentClick = true;
                        }
                    }

                    context.Entity.SendNextDialogMessage();
                }
            }
            else if (shouldSkipText)
            {
                // Holding forward before the end switches to the quick letter time. With a
                // localization modifier of 1 that is 0.007s instead of 0.023s, about three times
                // faster.
                SoundServices.Play(soundDb.DialogueSounds.Skipped);
                _timePerLetter = _quickTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier();
            }
        }
        else if (_timePerLetter <= _quickTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier())
        {
            _timePerLetter = _defaultTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier();
        }

        if (_data.ReachedEnd)
        {
            return;
        }

        // While a portrait swap is pending, typing and letter sounds are held. Draw clears
        // _changingSpeaker when the switch animation completes.
        if (_changingSpeaker != null)
        {
            return;
        }
        
        // The letter sound repeats on its own interval rather than once per letter. Pauses move
        // _playNextSound to PauseUntil, so the sound stays silent until the pause ends.
        if (_playNextSound < Game.NowUnscaled && !ignoreDueToPauseMenu)
        {
            SoundServices.Play(_targetSound);
            _playNextSound = Game.NowUnscaled + _intervalToNextSound;
        }

        if (_data.IsPaused)
        {
            // The pause is waited out here. When it expires, the timer is set to a full letter
            // time so the next letter appears this frame, and PauseUntil of -1 makes IsPaused
            // false.
            if (Game.NowUnscaled < _data.PauseUntil)
            {
                return;
            }

            // Force it to be faster, this literally sets the pause to 0.
            _data.TimeSinceLastLetterDisplayed = _timePerLetter;
            _data.PauseUntil = -1;
        }
        else
        {
            _data.TimeSinceLastLetterDisplayed += Game.UnscaledDeltaTime;
        }

        // At most one letter appears per frame, and resetting to 0 drops any leftover time. Typing
        // therefore can't go faster than the frame rate, whatever the letter time.
        if (_data.TimeSinceLastLetterDisplayed < _timePerLetter)
        {
            return;
        }
        _data.TimeSinceLastLetterDisplayed = 0;


        // This marks the end once every letter is shown. The increment at the bottom still runs
        // this frame; later calls return at the ReachedEnd check above.
        if (_data.CurrentLength >= text.Length)
        {
            _data.ReachedEnd = true;
            _data.TimeWhenReachedEnd = Game.NowUnscaled;
        }

        // Properties of the current letter can change the typing speed (a nonzero Speed, scaled by
        // the localization modifier) and with it the sound interval. Italic or bold letters set
        // the special-character sound flag.
        if (text.TryGetLetterProperty(_data.CurrentLength) is RuntimeLetterProperties letterProperty)
        {
            if (letterProperty.Speed != 0)
            {
                _timePerLetter = letterProperty.Speed * RoadDialogueServices.LocalizationSpeakerTimeModifier();
                _intervalToNextSound = CalculateIntervalToNextSound();
            }

            bool special = letterProperty.Properties.HasFlag(RuntimeLetterPropertiesFlag.Italic) ||
                letterProperty.Properties.HasFlag(RuntimeLetterPropertiesFlag.Bold);
            SetSoundSpecialCharacter(special);
        }
        else
        {
            SetSoundSpecialCharacter(false);
        }

        // No pause is applied on the last letter. A pause lasts count × (letter time + 0.25 × text
        // speed multiplier); Pause 2 at 0.023s with multiplier 1 gives 2 × 0.273 = 0.546s.
        // SmallPause uses 0.15 instead, and only when Pause is 0.
        if (text.TryGetLetterProperty(_data.CurrentLength) is RuntimeLetterProperties letterPropertyToDetectPause)
        {
            if (_data.CurrentLength != text.Length - 1)
            {
                float textSpeedMultiplier = RoadDialogueServices.GetTextSpeedMultiplier();

                if (letterPropertyToDetectPause.Pause > 0)
                {
                    float extraTime = _timePerLetter + .25f * textSpeedMultiplier;
                    _data.PauseUntil = Game.NowUnscaled + letterPropertyToDetectPause.Pause * extraTime;
                    _playNextSound = _data.PauseUntil;
                }
                else if (letterPropertyToDetectPause.SmallPause > 0)
                {
                    float extraTime = _timePerLetter + .15f * textSpeedMultiplier;
                    _data.PauseUntil = Game.NowUnscaled + letterPropertyToDetectPause.SmallPause * extraTime;
                    _playNextSound = _data.PauseUntil;
                }

                // WaitForSpeaker letters return to the speaker's own letter time, which
                // OnLineChanged set from the speaker asset or the default.
                if (letterPropertyToDetectPause.Properties.HasFlag(RuntimeLetterPropertiesFlag.WaitForSpeaker))
                {
                    _timePerLetter = _speakerTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier();
                    _intervalToNextSound = CalculateIntervalToNextSound();
                }
            }
        }

        _data.CurrentLength++;
    }

    #region ==== RENDERING CODE ====

    /// <summary>
    /// The box is 240×58, centred horizontally and 6px above the bottom edge. For a 320×180 camera
    /// it starts at (40, 116). The portraits are anchored at the box's left and right edges, on the
    /// camera's bottom edge.
    /// </summary>
    public void Draw(RenderContext render, Context context)
    {
        if (!context.HasAnyEntity || _data.Text is not RuntimeTextData text)
        {
            return;
        }

        UiSkinAsset skin = LibraryServices.GetUiSkin();
        var cameraSize = render.Camera.Size;

        // The text box sits at the bottom center, with a portrait at each end.
        Murder.Core.Geometry.Rectangle box = new(cameraSize.X / 2f - _balloonSize.X / 2f, cameraSize.Y - _balloonSize.Y - 6, _balloonSize.X, _balloonSize.Y);
        Vector2 leftSpritePosition = new(box.Left, cameraSize.Y);
        Vector2 rightSpritePosition = new(box.Right, cameraSize.Y);

        // Only the right side has a swap animation, because OnLineChanged builds every
        // ChangingSpeaker with LeftSide false.
        if (GetSpriteAssetForSpeaker(_leftSpeaker, _leftPortraitAnimationId) is SpeakerPortraitInfo left)
        {
            DrawPortrait(render, left, leftSpritePosition, 0.7f, isLeftSpeaker: true);
        }

        // While the right speaker swaps, its old portrait shows only under part of the effect.
        bool drawRight = true;
        if (_changingSpeaker is ChangingSpeaker changing && !changing.LeftSide)
        {
            drawRight = !DrawPortraitChangeSprite(render, skin, rightSpritePosition, 0.7f, changing);
        }

        if (drawRight && _rightSpeaker is Guid right && GetSpriteAssetForSpeaker(right, _rightPortraitAnimationId) is SpeakerPortraitInfo rightInfo)
        {
            DrawPortrait(render, rightInfo, rightSpritePosition, 0.7f, isLeftSpeaker: false);
        }

        DrawReactions(render, skin, leftSpritePosition, rightSpritePosition);

        // A custom box picked by UpdateTextboxAndFont for the active speaker wins; otherwise the
        // skin's default text box is used.
        RenderServices.Draw9Slice(render.UiBatch, _data.CustomSpeakerTextBox ?? skin.DefaultTextBox.Sprite, box, new DrawInfo(0.6f));
        if (!string.IsNullOrEmpty(_currentSpeakerDisplayName))
        {
            RenderServices.DrawText(render.UiBatch, text.Font, _currentSpeakerDisplayName, box.TopLeft + new Vector2(10, -12),
                new DrawInfo(0.55f) { Color = Palette.Colors[4], Outline = Palette.Colors[1] });
        }

        // Only the letters typed so far are shown.
        RenderServices.DrawText(render.UiBatch, text.Font, text.Text, box.TopLeft + new Vector2(12, 10), _width, _data.CurrentLength,
            new DrawInfo(0.55f) { Color = Palette.Colors[1] });
    }

    /// <summary>
    /// Draws the icon for the last line reaction 83px above a portrait and clears _reactionCache
    /// when its animation completes, so each reaction plays once. Charm, Trickster and unknown
    /// kinds go above the player's side; NpcCharm goes above the side that holds the reacting
    /// speaker, counting a pending swap's target.
    /// </summary>
    private void DrawReactions(RenderContext render, UiSkinAsset skin, Vector2 leftSpritePosition, Vector2 rightSpritePosition)
    {
        if (_reactionCache is null)
        {
            return;
        }

        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

        Portrait portrait;
        Vector2 spritePosition;
        var (kind, speaker) = _reactionCache.Value;
        switch (kind)
        {
            case LineReactionKind.Charm:
            default:
                portrait = skin.DialogueIcons.Charm;
                if (_leftSpeaker == library.PlayerSpeaker.Speaker)
                {
                    spritePosition = leftSpritePosition;
                }
                else
                {
                    spritePosition = rightSpritePosition;
                }
                break;


            case LineReactionKind.Trickster:
                portrait = skin.DialogueIcons.Trickster;
                if (_leftSpeaker == library.PlayerSpeaker.Speaker)
                {
                    spritePosition = leftSpritePosition;
                }
                else
                {
                    spritePosition = rightSpritePosition;
                }
                break;

            case LineReactionKind.NpcCharm:
                portrait = skin.DialogueIcons.Heart;
                if (speaker == _rightSpeaker || (_changingSpeaker is not null && !_changingSpeaker.Value.LeftSide && speaker == _changingSpeaker?.TargetSpeaker))
                {
                    spritePosition = rightSpritePosition;
                }
                else if (speaker == _leftSpeaker || (_changingSpeaker is not null && _changingSpeaker.Value.LeftSide && speaker == _changingSpeaker?.TargetSpeaker))
                {
                    spritePosition = leftSpritePosition;
                }
                else
                {
                    // Ignore the heart!
                    _reactionCache = null;
                    return;
                }
                break;
        }

        // The animation starts at _reactionStartTime, set when the line changed, so its timing
        // runs from the line change and not from the first draw.
        var animInfo = new AnimationInfo(portrait.AnimationId)
        {
            Start = _reactionStartTime
        };
        
        var frameInfo = render.UiBatch.DrawSprite(portrait.Sprite, spritePosition + new Vector2(0, -83), new DrawInfo(.15f), animInfo);
        if (frameInfo.Complete)
        {
            _reactionCache = null;
        }
    }

    /// <summary>
    /// Plays the skin's empty portrait "switch" animation once from changing.Start, sorted just
    /// behind the portrait. It returns true, hiding the right portrait, except on internal frames
    /// 7–15, where the old portrait shows through. From frame 16 the right speaker is replaced, but
    /// the new portrait appears only once the animation completes and _changingSpeaker is cleared,
    /// which also lets Update type again.
    /// </summary>
    private bool DrawPortraitChangeSprite(RenderContext render, UiSkinAsset skin, Vector2 spritePosition, float e2Sort, ChangingSpeaker changingSpeakerLeft)
    {
        bool skipLeftSprite = true;

        var switchSprite = render.UiBatch.DrawSprite(skin.EmptyPortrait, spritePosition, new DrawInfo(e2Sort - 0.01f), new AnimationInfo("switch", startTime: changingSpeakerLeft.Start) { Loop = false });
        if (switchSprite.InternalFrame > 6 && switchSprite.InternalFrame < 16)
        {
            skipLeftSprite = false;
        }

        if (switchSprite.InternalFrame >= 16)
        {
            _rightSpeaker = changingSpeakerLeft.TargetSpeaker;
            _rightPortraitAnimationId = changingSpeakerLeft.TargetSpeakerAnimation;
        }
        if (switchSprite.Complete)
        {
            _changingSpeaker = null;
            _rightSpeaker = changingSpeakerLeft.TargetSpeaker;
            _rightPortraitAnimationId = changingSpeakerLeft.TargetSpeakerAnimation;
        }

        return skipLeftSprite;
    }

    /// <summary>
    /// FadeAmount is the brightness given to this portrait when the other side is speaking.
    /// </summary>
    private record SpeakerPortraitInfo(SpriteAsset Asset, string Animation, PortraitProperties Properties, float FadeAmount);

    /// <summary>
    /// Instant portraits loop from time 0. Others play once from the time that side's portrait last
    /// changed, so a new expression restarts its animation. The fade maps _whoIsSpeaking so the
    /// speaking side reaches 1 (white) and the other side FadeAmount; at -1 the left is full and
    /// the right is at FadeAmount.
    /// </summary>
    private void DrawPortrait(RenderContext render, SpeakerPortraitInfo speaker, Vector2 position, float sort, bool isLeftSpeaker)
    {
        var animationInfo = new AnimationInfo(speaker.Animation)
        {
            Loop = speaker.Properties.HasFlag(PortraitProperties.Instant),
            Start = speaker.Properties.HasFlag(PortraitProperties.Instant) ?  0 : isLeftSpeaker ? _modifiedLeftPortrait : _modifiedRightPortrait
        };

        float portraitFade = isLeftSpeaker ? Calculator.Remap(_whoIsSpeaking, 1, -1, speaker.FadeAmount, 1) : Calculator.Remap(_whoIsSpeaking, -1, 1, speaker.FadeAmount, 1);

        var frameInfo = render.UiBatch.DrawSprite(speaker.Asset,
            position,
            new(Color.Lerp(Palette.Colors[2], Color.White, portraitFade), sort),
            animationInfo);

        // The cache from the previous draw lets CheckForEvents find animation events passed since
        // then. A triggered event plays the sound mapped to it in _data.Events, and the cache is
        // replaced on every draw.
        RenderedSpriteCache? lastCache = isLeftSpeaker ? _e1PortraitCache : _e2PortraitCache;

        var triggeredEvent = RenderServices.CheckForEvents(lastCache, speaker.Asset.Guid, animationInfo, frameInfo);

        if (triggeredEvent is not null)
        {
            if (_data.Events is not null)
            {
                if (_data.Events.TryGetValue(triggeredEvent, out SoundEventId soundId))
                {
                    SoundServices.Play(soundId);
                }
            }
        }

        var newCache = new RenderedSpriteCache()
        {
            AnimInfo = animationInfo,
            RenderedSprite = speaker.Asset.Guid,
            LastFrameIndex = frameInfo.InternalFrame,
        };

        if (isLeftSpeaker)
        {
            _e1PortraitCache = newCache;
        }
        else
        {
            _e2PortraitCache = newCache;
        }
    }

    #endregion ==== RENDERING CODE ====

    #region ==== REACTIVE CODE ====

    /// <summary>
    /// Starts a dialogue. It clears every speaker and portrait field so the first line picks new
    /// ones, plays the start sound, sets up each line, and pushes the Dialogue UI scenario that
    /// OnRemoved pops.
    /// </summary>
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        _data = new();

        Cleanup();

        _addedFirstLineTime = Game.NowUnscaled;
        _removedLastLineTime = -1f;
        _doNotSkipText = false;
        // These assignments must come after Cleanup, which resets the same fields.
        _hasCinematicBorders = !RoadGame.RecordingMode && world.TryGetUniqueCinematicBorder()?.ShowBorder == true;

        SoundServices.Play(LibraryServices.GetUiSoundDatabase().DialogueSounds.Initiate);

        bool hasNextDialog = false;
        foreach (Entity entity in entities)
        {
            hasNextDialog |= entity.HasAutomaticNextDialogue();
            OnLineChanged(world, entity);
        }
        SaveServices.PushScenario(GameUiState.Dialogue);
    }

    /// <summary>
    /// Runs when a line changes in place. _data is made fresh so typing state restarts, while
    /// speakers and portraits carry over between lines. Any child named "Next" from the previous
    /// line is destroyed.
    /// </summary>
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        _data = new();
        foreach (Entity entity in entities)
        {
            OnLineChanged(world, entity);
            entity.TryFetchChild("Next")?.Destroy();
        }
    }

    /// <summary>
    /// Returns early while another line entity still exists, so the dialogue goes on. Otherwise it
    /// removes the speaker unless a choice follows, and with a forced tween-out it clears all state
    /// at once instead of only recording the removal time.
    /// </summary>
    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        if (world.TryGetUniqueEntityLine() is not null)
        {
            return;
        }

        bool longerFade = false;
        foreach (Entity entity in entities)
        {
            if (!entity.HasChoice())
            {
                // If there's a choice then the speaker should stay.
                entity.RemoveSpeaker();
            }
            entity.TryFetchChild("Next")?.Destroy();

            longerFade |= entity.TryGetForceTweenOff() is ForceTweenOffComponent comp && comp.Type.HasFlag(TweenType.Out);
        }

        SoundServices.Play(LibraryServices.GetUiSoundDatabase().DialogueSounds.End);

        if (longerFade)
        {
            _removedLastLineTime = -1;
            Cleanup();
        }
        else
        {
            _removedLastLineTime = Game.NowUnscaled;
        }
        SaveServices.PopScenario(GameUiState.Dialogue);
        SaveServices.PopScenario(GameUiState.Choice); // just in case!
    }

    /// <summary>
    /// Resets everything to the start of a dialogue. _leftSpeaker of Guid.Empty tells OnLineChanged
    /// to choose a new left speaker, and a null _rightSpeaker leaves the right slot open. The
    /// special-character sound flag is cleared as well.
    /// </summary>
    private void Cleanup()
    {
        _whoIsSpeaking = 0f;
        _whoIsSpeakingTarget = 0;
        _currentSpeakerDisplayName = null;

        _leftSpeaker = Guid.Empty;
        _rightSpeaker = null;

        _leftPortraitAnimationId = null;
        _rightPortraitAnimationId = null;

        _e1PortraitCache = null;
        _e2PortraitCache = null;

        _timePerLetter = _defaultTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier();
        _speakerTimePerLetter = _defaultTimePerLetter;

        _data = new();
        _removedLastLineTime = -1f;
        _hasCinematicBorders = false;

        _reactionCache = null;
        _doNotSkipText = false;

        _changingSpeaker = null;
        SetSoundSpecialCharacter(false);
    }

    /// <summary>
    /// Sets up one line. It returns false only when the line has no localized text; _data.Text then
    /// stays null and both Update and Draw do nothing for that line.
    /// </summary>
    private bool OnLineChanged(World world, Entity e)
    {
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        // The left speaker is chosen once per dialogue: the entity's speaker, else the player
        // speaker.
        if (_leftSpeaker == Guid.Empty)
        {
            _leftSpeaker = e.TryGetSpeaker()?.Speaker ?? library.PlayerSpeaker.Speaker;
        }
        // Every processed line sets _whoIsSpeakingTarget to ±1, so this is false only for the
        // first line after Cleanup. A right-side override sets it true. The side swap further down
        // is allowed only while it is false.
        bool hasRightSpeaker = _whoIsSpeakingTarget != 0;
        if (_rightSpeaker is null && e.TryGetOverrideSpeaker() is OverrideSpeakerComponent overrideSpeaker)
        {
            if (overrideSpeaker.RightSpeaker)
            {
                _rightSpeaker = overrideSpeaker.Speaker;
                hasRightSpeaker = true;
            }
        }

        UiSoundDatabaseAsset db = LibraryServices.GetUiSoundDatabase();

        // The old ids let the end of this method tell whether a portrait changed and needs its
        // animation restarted.
        _previousLeftAnimationId = _leftPortraitAnimationId;
        _previousRightAnimationId = _rightPortraitAnimationId;

        Line line = e.GetLine().Line;

        Guid? speaker = line.Speaker;
        _lineCache = line;
        _situationCache = e.GetSituation();

        // A line reaction entity is used up here: its component is copied into _reactionCache, the
        // entity is destroyed, and the matching sound plays. DrawReactions times the icon from
        // _reactionStartTime.
        if (world.TryGetUniqueEntityLineReaction() is not null)
        {
            _reactionStartTime = Game.NowUnscaled;

            _reactionCache = world.TryGetUniqueEntityLineReaction()!.GetLineReaction();
            world.TryGetUniqueEntityLineReaction()?.Destroy();

            switch (_reactionCache.Value.Kind)
            {
                case LineReactionKind.Trickster:
                    SoundServices.Play(db.Reactions.Trickster);
                    break;
                case LineReactionKind.Charm:
                    SoundServices.Play(db.Reactions.Charm);
                    break;
                case LineReactionKind.NpcCharm:
                    SoundServices.Play(db.Reactions.Heart);
                    break;
            }
        }

        // The letter sound is the line speaker's sound, or the left speaker's when the line has no
        // speaker; the fallback is used when neither has one.
        var soundEvent = db.FallbackDialogueSound;
        if (db.TryGetLetterSoundForSpeaker(speaker ?? _leftSpeaker) is SoundEventId s)
        {
            soundEvent = s;
        }
        // Only Cleanup and OnAdded clear this flag, so once a line forbids skipping, later lines
        // of the same dialogue can't be fast-forwarded either.
        if (e.HasDoNotAllowToSkipDialogue())
        {
            _doNotSkipText = true;
        }

        _targetSound = soundEvent;
        _playNextSound = Game.NowUnscaled + _intervalToNextSound;

        // A speaker other than the left one goes on the right. If the right slot holds someone
        // else, a swap is staged instead of replacing them at once. Example: left is the player,
        // right is A; a line by B stages a swap, while a line by A changes nothing. A line with no
        // speaker and an empty right slot snaps the highlight to the left.
        if (speaker is not null && _leftSpeaker != speaker)
        {
            if (_rightSpeaker is not null && _rightSpeaker != Guid.Empty && _rightSpeaker != speaker)
            {
                _changingSpeaker = new ChangingSpeaker(Game.NowUnscaled, speaker.Value, line.Portrait!, false);
            }
            else
            {
                _rightSpeaker = speaker;
            }
        }
        else if (_rightSpeaker == null)
        {
            _whoIsSpeaking = -1;
        }

        // A pending swap counts as having a right speaker, so the sides are not toggled during it.
        if (_changingSpeaker is not null)
        {
            SoundServices.Play(db.DialogueSounds.PortraitSwap);
            hasRightSpeaker = true;
        }

        // Only a speaker equal to the left one targets the left side; every other line, including
        // one with no speaker, targets the right. Portrait ids change only when no swap is
        // pending, because the swap carries its own animation.
        if (line.Speaker == _leftSpeaker)
        {
            _whoIsSpeakingTarget = -1;
            if (_changingSpeaker is null)
            {
                _leftPortraitAnimationId = line.Portrait;
            }
        }
        else
        {
            _whoIsSpeakingTarget = 1;
            if (_changingSpeaker is null)
            {
                _rightPortraitAnimationId = line.Portrait;
            }
        }

        bool disableSpeakerName = false;

        // Default portraits only fill empty slots. Settings can hide the name of the active side,
        // which then shows the Unknown resource.
        if (e.TryGetOverrideSpeakerDefaultPortrait() is OverrideSpeakerDefaultPortraitComponent componentThing)
        {
            _leftPortraitAnimationId ??= componentThing.LeftAnimation;
            _rightPortraitAnimationId ??= componentThing.RightAnimation;

            if (_whoIsSpeakingTarget == 1 && componentThing.Settings.HasFlag(SpeakerSettings.HideRightSpeakerName))
            {
                disableSpeakerName = true;
            }
            else if (_whoIsSpeakingTarget == -1 && componentThing.Settings.HasFlag(SpeakerSettings.HideLeftSpeakerName))
            {
                disableSpeakerName = true;
            }
        }

        // Each line starts at the default speed; a speaker asset's own letter time below replaces
        // it.
        _timePerLetter = _defaultTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier();
        _intervalToNextSound = _defaultIntervalToNextSound;

        RoadSaveData? save = SaveServices.TryGetSave();
        // With no right portrait yet, the situation's character is used. Its owner becomes the
        // right speaker, with the character's portrait, if the owner is not the left speaker and
        // the right slot is empty or already holds that owner.
        if (_rightPortraitAnimationId == null)
        {
            if (Game.Data.TryGetAsset<CharacterAsset>(_situationCache.Character) is CharacterAsset character)
            {
                if (_leftSpeaker != character.Owner)
                {
                    if (_rightSpeaker is null || _rightSpeaker == character.Owner)
                    {
                        _rightSpeaker = character.Owner;
                        _rightPortraitAnimationId = character.Portrait;
                    }
                }
            }
        }

        if (_leftPortraitAnimationId == null)
        {
            if (Game.Data.TryGetAsset<SpeakerAsset>(_leftSpeaker) is SpeakerAsset leftSpeaker)
            {
                _leftPortraitAnimationId = leftSpeaker.DefaultPortrait;
            }
        }

        // A portrait is swapped for the best match to the NPC's current clothes, but only when the
        // NPC id, the profile and the clothing all resolve.
        NpcId? leftNpcId = NpcServices.TryMatchNpcId(library, _leftSpeaker);
        NpcProfileAsset? leftProfile = leftNpcId is not null ? NpcServices.TryMatchNpcProfile(library, leftNpcId.Value) : null;
        ClothesKind? leftClothes = leftNpcId is not null ? NpcServices.FetchNpcClothing(world, leftNpcId.Value) : null;

        if (_leftPortraitAnimationId is not null && leftProfile is not null && leftClothes is ClothesKind validLeftClothes)
        {
            if (leftProfile.TryMatchBestPortrait(validLeftClothes, _leftPortraitAnimationId) is PortraitInfo availablePortrait)
            {
                _leftPortraitAnimationId = availablePortrait.Name;
            }
        }

        NpcId? rightNpcId = _rightSpeaker is not null ? NpcServices.TryMatchNpcId(library, _rightSpeaker.Value) : null;
        NpcProfileAsset? rightProfile = rightNpcId is not null ? NpcServices.TryMatchNpcProfile(library, rightNpcId.Value) : null;
        ClothesKind? rightClothes = rightNpcId is not null ? NpcServices.FetchNpcClothing(world, rightNpcId.Value) : null;

        if (_rightPortraitAnimationId is not null && rightProfile is not null && rightClothes is ClothesKind validRightClothes)
        {
            if (rightProfile.TryMatchBestPortrait(validRightClothes, _rightPortraitAnimationId) is PortraitInfo availablePortrait)
            {
                _rightPortraitAnimationId = availablePortrait.Name;
            }
        }

        // Should we switch places?
        if (!hasRightSpeaker && _rightSpeaker is not null &&
            ShouldToggleSpeakers(world, library, leftNpcId, rightNpcId))
        {
            // Swaps sides so the box matches the world, with the left speaker being the one
            // further left in X. The speaking side is then worked out again for the swapped
            // speakers.
            Guid speaker2 = _rightSpeaker.Value;
            _rightSpeaker = _leftSpeaker;
            _leftSpeaker = speaker2;

            string? animationId = _rightPortraitAnimationId;
            _rightPortraitAnimationId = _leftPortraitAnimationId;
            _leftPortraitAnimationId = animationId;

            if (line.Speaker == _leftSpeaker)
            {
                _whoIsSpeakingTarget = -1;
            }
            else
            {
                _whoIsSpeakingTarget = 1;
            }
        }

        // glitch is read from the save for the speaker's UnknownLanguage fact; a nonzero value
        // puts a glitch tag in front of the text.
        float glitch = 0;
        Guid? currentSpeaker = _whoIsSpeakingTarget < 0 ? _leftSpeaker : _rightSpeaker;
        if (currentSpeaker is not null)
        {
            if (Game.Data.TryGetAsset<RoadSpeakerAsset>(currentSpeaker.Value) is RoadSpeakerAsset speakerAsset)
            {
                {
                    RoadSpeakerAsset displayNameSpeakerAsset = speakerAsset;
                    Guid displayNameSpeaker = currentSpeaker.Value;
                    // While a swap is pending, name, speed, sound events and language all come
                    // from the incoming speaker.
                    if (_changingSpeaker is ChangingSpeaker changingSpeakerLeft)
                    {
                        if (Game.Data.TryGetAsset<RoadSpeakerAsset>(changingSpeakerLeft.TargetSpeaker) is RoadSpeakerAsset asset)
                        {
                            displayNameSpeakerAsset = asset;
                            displayNameSpeaker = changingSpeakerLeft.TargetSpeaker;
                            speakerAsset = asset;
                        }
                    }

                    // The name falls back from DisplayName to DisplayNameBeforeKnowing to the
                    // Unknown resource; a hidden name always shows Unknown.
                    _currentSpeakerDisplayName = disableSpeakerName ? RoadGame.Resources.Unknown :
                        displayNameSpeakerAsset.DisplayName ?? speakerAsset.DisplayNameBeforeKnowing ?? RoadGame.Resources.Unknown;

                    // For speakers mapped to an NPC, the talk is recorded in the save. If the
                    // NPC's name is not yet unlocked, the before-knowing name is shown and MeetNpc
                    // is called.
                    if (library.SpeakerGuidToNpcId.TryGetValue(displayNameSpeaker, out NpcId npc))
                    {
                        if (save is not null)
                        {
                            NpcServices.TalkedToNpcOnSlot(save, npc);
                            NpcServices.SaidHiToNpc(save, npc);
                        }

                        if (!disableSpeakerName && save is not null && save.TryGetNpcInfo(world, npc)?.UnlockedName != true)
                        {
                            _currentSpeakerDisplayName = speakerAsset.DisplayNameBeforeKnowing ?? RoadGame.Resources.Unknown;
                            save.MeetNpc(world, npc);
                        }

                        // FaceSpeakerWhileTalking turns the player toward the NPC's entity, unless
                        // the player is sitting or has an animation overload.
                        if (e.HasFaceSpeakerWhileTalking())
                        {
                            Entity? speakerEntity = NpcServices.FindEntityWithNpcId(world, npc);

                            if (speakerEntity is not null)
                            {
                                Entity? player = world.TryGetUniqueEntityPlayer();
                                if (player is not null && !player.HasIsSitting() && !player.HasAnimationOverload())
                                {
                                    Direction direction = DirectionHelper.LookAtEntity(player, speakerEntity!);
                                    EntityServices.TurnFaceTowards(player, direction);
                                }
                            }
                        }
                    }

                    // A nonzero letter time on the speaker asset replaces the speed and becomes
                    // the speed WaitForSpeaker letters return to. For example, 0.046s with
                    // modifier 1 gives a sound interval of 0.15 × min(2, 2) = 0.3s.
                    float timePerLetter = displayNameSpeakerAsset.TimePerLetter.Float;
                    if (timePerLetter != 0)
                    {
                        _speakerTimePerLetter = timePerLetter;
                        _timePerLetter = _speakerTimePerLetter * RoadDialogueServices.LocalizationSpeakerTimeModifier();
                        _intervalToNextSound = CalculateIntervalToNextSound();
                    }

                    string? portraitId = _whoIsSpeakingTarget == -1 ? _leftPortraitAnimationId : _rightPortraitAnimationId;
                    if (portraitId is not null)
                    {
                        // Per-portrait sound events replace _data.Events only when the speaker
                        // asset has some for this portrait.
                        ImmutableDictionary<string, SoundEventId>? soundData = displayNameSpeakerAsset.TryFetchEventsForPortrait(portraitId);
                        if (soundData is not null)
                        {
                            _data.Events = soundData;
                        }
                    }

                    if (displayNameSpeakerAsset.UnknownLanguage is Fact factThatDefinesUnknownLanguage)
                    {
                        // Should we change the language?
                        glitch = SaveServices.GetValue<float>(displayNameSpeakerAsset.UnknownLanguage.Value);
                    }
                }
            }
            else
            {
                _currentSpeakerDisplayName = null;
            }
        }
        else
        {
            _currentSpeakerDisplayName = null;
        }
        
        // UpdateTextboxAndFont may set a custom text box and change width, which starts at 11. It
        // is asked about the incoming speaker during a swap, otherwise the active side; with no
        // right speaker the custom box is cleared.
        if(line.Text is LocalizedString localizedString)
        {
            int width = 11; //default
            if (_changingSpeaker is ChangingSpeaker side)
            {
                UpdateTextboxAndFont(side.TargetSpeaker, ref _data.CustomSpeakerTextBox, ref width);
            }
            else if (_whoIsSpeakingTarget < 0)
            {
                UpdateTextboxAndFont(_leftSpeaker, ref _data.CustomSpeakerTextBox, ref width);
            }
            else if (_rightSpeaker is Guid rightSpeaker)
            {
                UpdateTextboxAndFont(rightSpeaker, ref _data.CustomSpeakerTextBox, ref width);
            }
            else
            {
                _data.CustomSpeakerTextBox = null;
            }

            string text = LocalizationServices.GetLocalizedString(localizedString);
            if (glitch != 0)
            {
                text = $"<glitch={glitch}/>{text}";
            }
            var rdata = RoadRenderServices.GetTextData(text, _width, width, 3); //Note: 3 will hardcode it 2 lines, useful for normal dialog, not for stuff like textboxes

            _data.Text = rdata;
            // New text restarts the letter timer; _data was already made fresh by OnAdded or
            // OnModified.
            _data.TimeSinceLastLetterDisplayed = 0;
            _data.Height = MurderFontServices.GetLineHeight(rdata);

            // For the sword speaker, the global sound parameter is 1 when sword quest progress
            // equals 1 and 0 otherwise.
            if (speaker == library.SwordSpeaker.Speaker && save is not null)
            {
                SoundDatabaseAsset soundDb = LibraryServices.GetSoundDatabase();
                float glitchMod = save!.QuestBlackboard.SwordQuestProgress == 1 ? 1 : 0;
                SoundServices.SetGlobalParameter(soundDb.SwordSpeakerGlitch, glitchMod);
            }
        }
        else
        {
            return false;
        }

        // These timestamps restart a side's portrait animation when its id changed or a swap on
        // that side is pending; DrawPortrait uses them as the start time.
        if (_leftPortraitAnimationId != _previousLeftAnimationId || _changingSpeaker?.LeftSide == true)
            _modifiedLeftPortrait = Game.NowUnscaled;
        if (_previousRightAnimationId != _rightPortraitAnimationId || _changingSpeaker?.LeftSide == false)
            _modifiedRightPortrait = Game.NowUnscaled;

        return true;
    }

    /// <summary>
    /// Finds each side's world entity: the player for the player speaker, otherwise a lookup by NPC
    /// id. It returns false if either is missing, and true when the left entity has the larger X.
    /// </summary>
    private bool ShouldToggleSpeakers(World world, RoadLibraryAsset library, NpcId? leftNpcId, NpcId? rightNpcId)
    {
        Entity? leftEntity = null;
        Entity? rightEntity = null;
        if (_leftSpeaker == library.PlayerSpeaker.Speaker)
        {
            leftEntity = world.TryGetUniqueEntityPlayer();
        }
        else if (leftNpcId.HasValue)
        {
            leftEntity = NpcServices.FindEntityWithNpcId(world, leftNpcId.Value);
        }

        if (leftEntity is null)
        {
            return false;
        }

        if (_rightSpeaker == library.PlayerSpeaker.Speaker)
        {
            rightEntity = world.TryGetUniqueEntityPlayer();
        }
        else if (rightNpcId.HasValue)
        {
            rightEntity = NpcServices.FindEntityWithNpcId(world, rightNpcId.Value);
        }

        if (rightEntity is null)
        {
            return false;
        }

        Vector2 leftPosition = leftEntity.GetGlobalPosition();
        Vector2 rightPosition = rightEntity.GetGlobalPosition();

        return leftPosition.X > rightPosition.X;
    }

    /// <summary>
    /// When the left speaker says the line, the result is the situation character's portrait with
    /// the right animation id. A line with no speaker gives null; otherwise the portrait comes from
    /// the line's own speaker, and speakerGuid is set to that speaker.
    /// </summary>
    private SpeakerPortraitInfo? GetSpriteAssetForInteractedPortrait(out Guid speakerGuid)
    {
        speakerGuid = Guid.Empty;

        if (_lineCache.Speaker == _leftSpeaker)
        {
            return GetSpriteAssetForSituation(_situationCache.Character, _rightPortraitAnimationId, out speakerGuid);
        }
        else if (!_lineCache.Speaker.HasValue)
        {
            return null;
        }
        
        if (Game.Data.TryGetAsset<SpeakerAsset>(_lineCache.Speaker.Value) is SpeakerAsset asset)
        {
            speakerGuid = _lineCache.Speaker.Value;
            string portrait = DialogueServices.GetPortraitName(asset, _lineCache.Portrait);
            PortraitInfo info = asset.Portraits[portrait];

            var spriteAsset = Game.Data.TryGetAsset<SpriteAsset>(info.Portrait.Sprite);
            if (spriteAsset != null)
            {
                return new(spriteAsset, info.Portrait.AnimationId, info.Properties, asset.fade);
            }
        }
        return null;
    }

    /// <summary>
    /// Turns a character asset into its owner speaker, using the character's default portrait when
    /// no animation id is given. Null with Guid.Empty when the character asset is missing.
    /// </summary>
    private SpeakerPortraitInfo? GetSpriteAssetForSituation(Guid character, string? animationId, out Guid speakerAsset)
    {
        if (Game.Data.TryGetAsset<CharacterAsset>(character) is CharacterAsset ca)
        {
            speakerAsset = ca.Owner;
            return GetSpriteAssetForSpeaker(speakerAsset, animationId ?? ca.Portrait);
        }
        speakerAsset = Guid.Empty;
        return null;
    }

    /// <summary>
    /// For the player speaker, a clothing value in the save picks a name suffix, used only if a
    /// portrait with that suffix exists. Without a save the value is 1, which matches no case, so
    /// no suffix is added. An unknown name falls back to the first portrait; null when the speaker
    /// has none, or when the speaker or sprite asset is missing.
    /// </summary>
    private SpeakerPortraitInfo? GetSpriteAssetForSpeaker(Guid speakerGuid, string? animationId = null)
    {
        string clothes = string.Empty;
        RoadSaveData? save = SaveServices.TryGetSave();
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        if (speakerGuid == library.PlayerSpeaker.Speaker) // This is the player and should change the portrait.
        {
            switch (save?.GameplayBlackboard?.FionaClothes ?? 1)
            {
                case 0: // Normal
                case 2: // Backdoor
                    clothes = "-apartment";
                    break;
                case 4: // Blood
                    clothes = "-blood";
                    break;
                case 3: // Hologram
                    clothes = "-hologram";
                    break;
            }
        }

        if (Game.Data.TryGetAsset<SpeakerAsset>(speakerGuid) is SpeakerAsset asset)
        {
            string portrait = DialogueServices.GetPortraitName(asset, animationId);
            if (!string.IsNullOrEmpty(clothes) && asset.Portraits.ContainsKey(portrait + clothes))
            {
                portrait += clothes;
            }

            if (!asset.Portraits.TryGetValue(portrait, out PortraitInfo portraitInfo))
            {
                if (asset.Portraits.Count == 0)
                {
                    GameLogger.Warning("Invalid asset, unable to find a matching portrait!");
                    return null;
                }

                portraitInfo = asset.Portraits.First().Value;
            }

            var spriteAsset = Game.Data.TryGetAsset<SpriteAsset>(portraitInfo.Portrait.Sprite);
            if (spriteAsset != null)
            {
                return new(spriteAsset, portraitInfo.Portrait.AnimationId, portraitInfo.Properties, asset.fade);
            }
        }

        return null;
    }

    /// <summary>
    /// At letter times up to 0.15s, the interval scales with the speed relative to the 0.023s
    /// default, capped at twice the default. 0.007s gives 0.15 × 0.304 ≈ 0.046s, 0.023s gives
    /// 0.15s, and 0.1s is capped to 0.3s. Slower letters get one sound per letter time.
    /// </summary>
    private float CalculateIntervalToNextSound()
    {
        if (_timePerLetter <= _defaultIntervalToNextSound)
        {
            return _defaultIntervalToNextSound * Math.Min(_timePerLetter / _defaultTimePerLetter, 2);
        }

        return _timePerLetter;
    }

    /// <summary>
    /// Writes the sound blackboard value only when it differs and returns whether it did; returns
    /// false when there is no save.
    /// </summary>
    private bool SetSoundSpecialCharacter(bool value)
    {
        var save = SaveServices.TryGetSave();
        if (save is null)
        {
            return false;
        }

        if (value != save.SoundBlackboard.SpeakerLineIsSpecialCharacter)
        {
            SaveServices.SetSoundValue("SpeakerLineIsSpecialCharacter", value);
            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Text box size; Draw uses it to centre the box and anchor the portraits.
    /// </summary>
    private readonly Vector2 _balloonSize = new Vector2(240, 58);

    /// <summary>
    /// Guid.Empty means no left speaker has been picked yet.
    /// </summary>
    private Guid _leftSpeaker = Guid.Empty;

    /// <summary>
    /// Letter times and sound interval are in unscaled seconds, before the localization modifier.
    /// </summary>
    private readonly float _quickTimePerLetter = 0.007f;
    private readonly float _defaultTimePerLetter = 0.023f;
    private readonly float _defaultIntervalToNextSound = 0.15f;

    /// <summary>
    /// Stored without the localization modifier, which is applied whenever this value becomes
    /// _timePerLetter.
    /// </summary>
    private float _speakerTimePerLetter = 0.023f;
    private float _timePerLetter = 0.023f;

    private float _intervalToNextSound = 0.15f;

    /// <summary>
    /// Text wrap width, used both to lay out the text and to draw it inside the 240-wide box.
    /// </summary>
    private readonly int _width = 200;

    private float _removedLastLineTime = -1f;
    private float _lastDialogueHeight = -1f;

    private float? _pressedFail = null;

    /// <summary>
    /// A pending right-side portrait swap. Start is the unscaled time the switch animation began.
    /// </summary>
    private readonly struct ChangingSpeaker
    {
        public readonly float Start;
        public readonly Guid TargetSpeaker;
        public readonly string TargetSpeakerAnimation;
        public readonly bool LeftSide;

        public ChangingSpeaker(float start, Guid targetSpeaker, string animation, bool leftSide)
        {
            Start = start;
            TargetSpeaker = targetSpeaker;
            TargetSpeakerAnimation = animation;
            LeftSide = leftSide;
        }
    }

    private ChangingSpeaker? _changingSpeaker = null;
    /// <summary>
    /// Smoothed from -1 (left speaking) to 1 (right speaking); the target is -1, 1, or 0 before any
    /// line.
    /// </summary>
    private float _whoIsSpeaking = 0;
    private int _whoIsSpeakingTarget = 0;
    private Guid? _rightSpeaker = null;
    private string? _currentSpeakerDisplayName = null;

    private SoundEventId _targetSound;
    /// <summary>
    /// Unscaled time at which the letter sound plays next.
    /// </summary>
    private float _playNextSound = 0;
    private float _addedFirstLineTime = 0;

    private float _reactionStartTime = 0;

    /// <summary>
    /// Unscaled times each side's portrait last changed, used as animation start times.
    /// </summary>
    private float _modifiedLeftPortrait = 0;
    private float _modifiedRightPortrait = 0;

    private bool _hasCinematicBorders = false;
    private bool _doNotSkipText = false;

    private DialogueUiSystem.CurrentDialogueData _data = new();

    /// <summary>
    /// Per-line state, replaced with new() on every line change so all fields reset together.
    /// CurrentLength counts the revealed letters, and PauseUntil of -1 means no pause.
    /// </summary>
    private struct CurrentDialogueData
    {
        public RuntimeTextData? Text = null;
        public float Height = 0;
        public int CurrentLength = 0;
        public Guid? CustomSpeakerTextBox = null;
        public float TimeSinceLastLetterDisplayed = 0;
        public float PauseUntil = -1;
        public bool ReachedEnd = false;
        public bool SentClick = false;
        public float TimeWhenReachedEnd = 0;
        public ImmutableDictionary<string, SoundEventId>? Events = null;

        public CurrentDialogueData()
        {
        }

        public bool IsPaused => PauseUntil != -1;
    }

    /// <summary>
    /// The latest line and situation, kept for the portrait lookups.
    /// </summary>
    private Line _lineCache;
    private SituationComponent _situationCache;

    private LineReactionComponent? _reactionCache;

    /// <summary>
    /// Last rendered frame for the left (e1) and right (e2) portraits, used to detect animation
    /// events.
    /// </summary>
    private RenderedSpriteCache? _e1PortraitCache = null;
    private RenderedSpriteCache? _e2PortraitCache = null;

    private string? _leftPortraitAnimationId;
    private string? _rightPortraitAnimationId;
    /// <summary>
    /// Portrait ids from before the current line, compared at the end of OnLineChanged.
    /// </summary>
    private string? _previousLeftAnimationId;
    private string? _previousRightAnimationId;
}
