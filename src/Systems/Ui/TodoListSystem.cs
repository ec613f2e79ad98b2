/*
 * Draws the to-do panel on the UI batch in one of two modes. When a ShowTodo entity exists and no
 * notifications are queued, it slides the pinned tasks in or out from the left with a BackOut ease
 * over 0.3 s. Otherwise, OnMessage queues Added and Complete changes, and Draw plays the first
 * entry as a 2.2 s card (slide in, hold, slide out) with open and close sounds. A completed task
 * gets a strike-through, and a new one gets a flickering outline. The fields carry state between
 * frames: whether the list showed last frame, when the current card started, and whether its
 * middle sound has played.
 */
using Bang;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Ui;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Ui
{
    [Messager(typeof(TodoChangedMessage))]
    [Filter(typeof(PlayerComponent))]
    public class TodoListSystem : IMurderRenderSystem, IMessagerSystem
    {
        /// <summary>
        /// Seconds taken by the pinned list to fold or unfold.
        /// </summary>
        private const float USING_SHOW_TIME = 0.3f;
        /// <summary>
        /// Value passed to Calculator.Blink for the outline flicker on newly added tasks.
        /// </summary>
        private const float CHECKED_FLICK_TIME = 10f;

        /// <summary>
        /// Whether the pinned list was drawn last frame. A Folded request is dropped at once when
        /// the list was not showing.
        /// </summary>
        private bool _isShowing = false;
        /// <summary>
        /// Game.NowUnscaled when the current card started. 0 means it has not started yet.
        /// </summary>
        private float _startShow = 0;
        /// <summary>
        /// First-in, first-out queue of cards. Only the first entry is drawn, and it is removed
        /// when its timeline ends.
        /// </summary>
        private readonly List<TodoToShow> _todoToShows = new();
        /// <summary>
        /// Whether the middle sound of the current card (Lined or Blink) has already played.
        /// </summary>
        private bool _showedNotification = false;
        private readonly struct TodoToShow
        {
            public readonly Guid guid;
            public readonly TodoChangedMessage.TodoChangedStyle style;
            public TodoToShow(Guid guid, TodoChangedMessage.TodoChangedStyle style)
            {
                this.guid = guid;
                this.style = style;
            }
        }

        /// <summary>
        /// The pinned-list branch runs only with an empty queue. The card branch runs whenever the
        /// queue has entries, and a pending ShowTodo is left in place until the queue empties.
        /// </summary>
        public void Draw(RenderContext render, Context context)
        {
            var save = SaveServices.GetOrCreateSave();
            var notePaper = LibraryServices.GetUiSkin();
            var uiSoundDatabase = LibraryServices.GetUiSoundDatabase();

            bool show = false;
            var pinnedTasks = save.GetPinnedTodo();
            float progress = 0;

            var onlyTodo = context.World.TryGetUniqueEntityShowTodo();
            ShowTodoComponent? showing = null;
            if (onlyTodo is not null)
            {
                // For a Folded request, progress falls from 1 to 0 over USING_SHOW_TIME. For an
                // Unfolded request, it rises from 0 to 1, both measured from the request's Time in
                // unscaled seconds.
                showing = onlyTodo.GetShowTodo();
                if (showing.Value.Style == ShowTodoComponent.FoldStyle.Folded)
                {
                    // Folding a list that was not showing has nothing to animate, so the request
                    // is removed and nothing is drawn this frame.
                    if (!_isShowing)
                    {
                        onlyTodo.RemoveShowTodo();
                        return;
                    }
                    // For example, 0.15 s after the fold request the clamped fraction is 0.5, and
                    // progress is 1 minus BackOut(0.5).
                    progress = 1 - Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - showing.Value.Time, USING_SHOW_TIME));
                }
                else
                {
                    progress = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - showing.Value.Time, USING_SHOW_TIME));
                }
                // Once Folding progress hits zero the component is removed, so on the next frame the
                // list is no longer drawn; an Unfolded request starting at progress 0 is kept so it
                // can slide in.
                if (progress == 0 && showing.Value.Style == ShowTodoComponent.FoldStyle.Folded)
                {
                    onlyTodo.RemoveShowTodo();
                }
                // show is set even on the frame the fold completes, so that final frame still
                // draws at progress 0.
                show = true;
            }
            
            const float _barColorModifier = 0.95f;
            const float _rectColorModifier = 0.99f;
            var fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

            // The title sits one pixel lower for the EnIn localization.
            int tasksTitleOffset = Game.Data.CurrentLocalization.Id == Murder.Assets.Localization.LanguageId.EnIn ? 6 : 5;
            // Queued cards take priority. The pinned list is drawn only when no card is waiting.
            if (show && _todoToShows.Count == 0)
            {
                if (!pinnedTasks.Any())
                {
                    // This early return skips the final assignment, so _isShowing keeps its
                    // previous value.
                    return;
                }

                // X goes from -100 (off the left edge) to 0 as progress goes from 0 to 1. Y puts
                // the panel 25 px above the vertical middle, so a camera 180 px tall gives Y = 65.
                Vector2 position = new Vector2(-100 + 100 * progress, Calculator.RoundToInt(render.Camera.Height / 2f) - 25);

                // The title is hidden while the panel is mostly off screen.
                if (progress > 0.1f)
                {
                    render.UiBatch.DrawText(12, RoadGame.Resources.Tasks.TasksTitle, position + new Vector2(50, tasksTitleOffset), new DrawInfo(_barColorModifier)
                    {
                        Origin = new Vector2(0.5f, 0),
                        Color = Palette.Colors[2],
                        Shadow = Palette.Colors[3] * progress
                    });
                }

                // Draw the to-do list
                float internalOffsetY = 0;
                foreach (var guid in pinnedTasks)
                {
                    if (Game.Data.TryGetAsset(guid) is not TodoAsset asset)
                    {
                        GameLogger.Warning($"Invalid todo item in list with GUID: {guid}");
                        continue;
                    }

                    // Separators go between entries, never above the first one.
                    if (internalOffsetY > 0)
                    {
                        render.UiBatch.DrawHorizontalLine((int)position.X + 5, (int)position.Y + 18 + (int)internalOffsetY, 90, Palette.Colors[3] * progress, _barColorModifier);
                    }

                    var size = render.UiBatch.DrawText(11, asset.FetchFormattedText(), position + new Vector2(50, 22 + internalOffsetY), 90, new DrawInfo(_barColorModifier)
                    {
                        Origin = new Vector2(0.5f, 0f),
                        Color = Palette.Colors[2] * progress
                    });

                    // Each entry moves the next one down by its wrapped text height plus 4 px.
                    // This total also sizes the paper drawn behind the list.
                    internalOffsetY += size.Y + 4;
                }
                // Draw the papaer
                render.UiBatch.Draw9Slice(notePaper.NotePaper, new Murder.Core.Geometry.Rectangle(position.X, position.Y, 100, Math.Max(20, (22 + 4 + internalOffsetY) * progress)), new DrawInfo(_rectColorModifier));

            }
            else if (_todoToShows.Count > 0)
            {
                // Only the head of the queue is shown.
                var firstTodo = _todoToShows.First();

                // On the first frame of a card, record its start time and play the open sound.
                if (_startShow == 0)
                {
                    _startShow = Game.NowUnscaled;
                    SoundServices.Play(uiSoundDatabase.TodoSounds.TodoOpen); 
                }
                var timePassed = Game.NowUnscaled - _startShow;

                const float timeFirstAppear = 0.5f;
                const float timeShowing = 1.2f;
                const float timeDisappear = 0.5f;

                // After 0.5 + 1.2 + 0.5 = 2.2 s the card is done: it is dequeued and the timer and
                // sound flag are reset for the next card.
                if (timePassed > timeFirstAppear + timeShowing + timeDisappear)
                {
                    _startShow = 0;
                    _todoToShows.RemoveAt(0);

                    // Restarts an Unfolded pinned-list request at the current time, so the list
                    // slides in again after the card.
                    if (onlyTodo is not null && showing.HasValue && showing.Value.Style == ShowTodoComponent.FoldStyle.Unfolded)
                    {
                        onlyTodo.SetShowTodo(showing.Value.Style, Game.NowUnscaled);
                    }
                    SoundServices.Play(uiSoundDatabase.TodoSounds.TodoClose);
                    _showedNotification = false;
                }
                else
                {
                    // Progress is taken from the three phase durations: appear, hold and
                    // disappear.
                    progress = Ease.BackOut(Calculator.ClampTime(timePassed, timeFirstAppear, timeShowing, timeDisappear));

                    if (Game.Data.TryGetAsset(firstTodo.guid) is TodoAsset asset)
                    {
                        // The card sits 200 px above the bottom of the camera and slides in from
                        // the left, like the pinned list.
                        Vector2 position = new Vector2(-100 + 100 * progress, render.Camera.Height - 200);

                        if (progress > 0.1f)
                        {
                            float internalOffsetY = 0;
                            // A completed task shows the Done title and its text.
                            if (firstTodo.style == TodoChangedMessage.TodoChangedStyle.Complete)
                            {
                                render.UiBatch.DrawText(12, RoadGame.Resources.Tasks.Done, position + new Vector2(50, tasksTitleOffset), new DrawInfo(_barColorModifier)
                                {
                                    Origin = new Vector2(0.5f, 0),
                                    Color = Palette.Colors[2],
                                    Shadow = Palette.Colors[3]
                                });

                                var size = render.UiBatch.DrawText(11, asset.FetchFormattedText(), position + new Vector2(50, 22), 90, new DrawInfo(_barColorModifier)
                                {
                                    Origin = new Vector2(0.5f, 0f),
                                    Color = Palette.Colors[2] * progress,
                                });
                                internalOffsetY += size.Y + 4;

                                // From 0.75 s the Lined sound plays once. The strike-through width
                                // eases from 0 to 80 px over 0.5 s starting 1 s after the card
                                // began, so between 0.75 s and 1 s its width is still 0.
                                if (timePassed > 0.75f)
                                {

                                    if (!_showedNotification)
                                    {
                                        SoundServices.Play(uiSoundDatabase.TodoSounds.Lined);
                                        _showedNotification = true;
                                    }

                                    float lerp = Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - _startShow - 1, timeFirstAppear));
                                    // One line is drawn per text row, with rows fontHeight apart.
                                    // For example, text 22 px tall with a font height of 11 gets
                                    // lines at i = 0 and 11.
                                    for (int i = 0; i < size.Y; i += fontHeight)
                                    {
                                        render.UiBatch.DrawHorizontalLine((int)position.X + 10, (int)position.Y + 22 + (int)(fontHeight / 2) + i, (int)(lerp * 80), Palette.Colors[2] * progress, _barColorModifier);
                                    }
                                }
                            }
                            else if (firstTodo.style == TodoChangedMessage.TodoChangedStyle.Added)
                            {
                                // The Blink sound plays once, 0.25 s into the card.
                                if (!_showedNotification && timePassed > 0.25f)
                                {
                                    SoundServices.Play(uiSoundDatabase.TodoSounds.Blink);
                                    _showedNotification = true;
                                }
                                render.UiBatch.DrawText(12, RoadGame.Resources.Tasks.TasksTitle, position + new Vector2(50, tasksTitleOffset), new DrawInfo(_barColorModifier)
                                {
                                    Origin = new Vector2(0.5f, 0),
                                    Color = Palette.Colors[2],
                                    Shadow = Palette.Colors[3]
                                });

                                // The text stays transparent for the first 0.5 s, and its outline
                                // flickers between 0.5 s and 1 s.
                                var size = render.UiBatch.DrawText(11, asset.FetchFormattedText(), position + new Vector2(50, 22), 90, new DrawInfo(_barColorModifier)
                                {
                                    Origin = new Vector2(0.5f, 0f),
                                    Color = timePassed < 0.5f ? Murder.Core.Graphics.Color.Transparent : Palette.Colors[2] * progress,
                                    Outline = timePassed > 0.5f && timePassed < 1 && Calculator.Blink(CHECKED_FLICK_TIME, false) ? Palette.Colors[5] : null,

                                });
                                internalOffsetY += size.Y + 4;
                            }

                            // Draw the papaer
                            render.UiBatch.Draw9Slice(notePaper.NotePaper, new Murder.Core.Geometry.Rectangle(position.X, position.Y, 100, Math.Max(20, (22 + 4 + internalOffsetY) * progress)), new DrawInfo(_rectColorModifier));
                        }
                    }
                }
            }

            _isShowing = show;
        }
        public void OnMessage(Bang.World world, Entity entity, IMessage message)
        {
            var tMsg = (TodoChangedMessage)message;
            // Clearing the flag here also affects a card already on screen, whose middle sound can
            // then play again.
            _showedNotification = false;
            switch (tMsg.Style)
            {
                case TodoChangedMessage.TodoChangedStyle.Removed:
                    break;
                case TodoChangedMessage.TodoChangedStyle.None:
                    GameLogger.Error("Something wrong happened in the ToDo system");
                    break;
                default:
                    break;

                // Only Added and Complete queue a card. Removed, None and any other style add
                // nothing.
                case TodoChangedMessage.TodoChangedStyle.Added:
                case TodoChangedMessage.TodoChangedStyle.Complete:
                    // A message matching a queued entry in both Guid and style is ignored, so
                    // repeated messages don't stack cards.
                    foreach (TodoToShow todo in _todoToShows)
                    {
                        if (tMsg.Todo == todo.guid && tMsg.Style == todo.style)
                        {
                            return;
                        }
                    }
                    _todoToShows.Add(new TodoToShow(tMsg.Todo, tMsg.Style));
                    break;
            }
        }
    }
}
