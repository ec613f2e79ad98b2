using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;

using Road.Assets;
using Road.Core;
using Road.Core.Ui;

using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines;

public partial class PauseMenu
{
    private void DrawTasksTab(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, RoadSaveData save)
    {
        var newLeftRect = new Rectangle(_leftRect.X + 7, _leftRect.Y, _leftRect.Width - 7, _leftRect.Height);
        // Halves the left side, with the 2-pixel gap taken from the top half and added to the
        // bottom.
        var upperRect = new Rectangle(newLeftRect.X, newLeftRect.Y, newLeftRect.Width, (newLeftRect.Height / 2f) - 2);
        var bottomRect = new Rectangle(newLeftRect.X, newLeftRect.Y + upperRect.Height + 2, newLeftRect.Width, (newLeftRect.Height / 2f) + 2);
        var newRightRect = new IntRectangle(_rightRect.X, _rightRect.Y, _rightRect.Width - 20, _rightRect.Height);

        // Both masks take the size of the upper box, less 6 by 28, on their first draw. The lower
        // mask reuses the upper size.
        _upperTasksMask ??= new Mask2D(Calculator.RoundToInt(upperRect.Width - 6), Calculator.RoundToInt(upperRect.Height - 28));
        _lowerTasksMask ??= new Mask2D(Calculator.RoundToInt(upperRect.Width - 6), Calculator.RoundToInt(upperRect.Height - 28));

        // Boxes, titles and masks are tinted with palette colour 4 while _focusedOnTodoTasks is
        // set, and left white otherwise.
        render.UiBatch.Draw9Slice(skin.Calendar.Base, upperRect, new DrawInfo(0.9f) { Color = _focusedOnTodoTasks ? Palette.Colors[4] : Murder.Core.Graphics.Color.White });

        Batch2D getBatch = _upperTasksMask.Begin();

        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);


        Vector2 fontSize = (Vector2)RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouseLarge, RoadGame.Resources.Menu.PendingTitle,
            upperRect.TopCenter + new Vector2(0, fontHeight > 8 ? 15 : 14),
            new DrawInfo(Palette.Colors[3], 0.7f)
            {
                Outline = Palette.Colors[1],
                Origin = new Vector2(0.5f, 1)
            }
        );

        render.UiBatch.Draw9Slice(skin.Box.Simple, new Rectangle(upperRect.TopCenter.X - fontSize.X / 2 - 6, upperRect.TopCenter.Y - fontSize.Y + 12, fontSize.X + 11, fontSize.Y + 8), new DrawInfo(0.8f)
        {
            Color = _focusedOnTodoTasks ? Palette.Colors[4] : Murder.Core.Graphics.Color.White
        }
        );


        // Lists draw into their mask 3 pixels in and 25 down from the box corner, below the title.
        var toTopLeft = upperRect.TopLeft.ToPoint() + new Point(3, 25);
        DrawTasks(render, getBatch, _tasksMenuInfo, _quests, upperRect, _upperTasksMask.Size, newRightRect, skin, save, false, toTopLeft);

        // An arrow at the bottom of the pending box shows once the list has scrolled.
        if (_tasksMenuInfo.Scroll > 0)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ArrowDown, upperRect.BottomCenter, new DrawInfo(0.7f));
        }

        _upperTasksMask.End(render.UiBatch, toTopLeft, Point.Zero, new DrawInfo(0.88f)
        {
            Color = _focusedOnTodoTasks ? Palette.Colors[4] : Murder.Core.Graphics.Color.White
        });

        // With no completed quests, the lower box is not drawn at all.
        if (_completedTasksMenuInfo.Length == 0)
            return;

        Batch2D getBatch2 = _lowerTasksMask.Begin();

        fontSize = (Vector2)RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouseLarge, RoadGame.Resources.Menu.DoneTitle,
            bottomRect.TopCenter + new Vector2(0, fontHeight > 8 ? 15 : 14),
            new DrawInfo(Palette.Colors[3], 0.7f)
            {
                Outline = Palette.Colors[1],
                Origin = new Vector2(0.5f, 1)
            }
        );

        render.UiBatch.Draw9Slice(skin.Box.Simple, new Rectangle(bottomRect.TopCenter.X - fontSize.X / 2 - 6, bottomRect.TopCenter.Y - fontSize.Y + 12, fontSize.X + 11, fontSize.Y + 8), new DrawInfo(0.8f)
        {
            Color = _focusedOnTodoTasks ? Palette.Colors[4] : Murder.Core.Graphics.Color.White
        }
        );

        var toTopLeft2 = bottomRect.TopLeft.ToPoint() + new Point(3, 25);
        DrawTasks(render, getBatch2, _completedTasksMenuInfo, _completedQuests, bottomRect, _lowerTasksMask.Size, newRightRect, skin, save, true, toTopLeft2);
        
        _lowerTasksMask.End(render.UiBatch, toTopLeft2, new DrawInfo(0.88f)
        {
            Color = _focusedOnTodoTasks ? Palette.Colors[4] : Murder.Core.Graphics.Color.White
        });

        render.UiBatch.Draw9Slice(skin.Calendar.Base, bottomRect, new DrawInfo(0.9f) { Color = _focusedOnTodoTasks ? Palette.Colors[4] : Murder.Core.Graphics.Color.White });
    }

    private void InitializeTasks(RoadSaveData save)
    {
        _quests = save.GetActiveQuests();
        _completedQuests = save.GetCompletedQuests();

        UiSoundDatabaseAsset sound = LibraryServices.GetUiSoundDatabase();
        _tasksMenuInfo = new MenuInfo(_quests.Length)
        {
            Sounds = sound.BaseMenu,
            VisibleItems = 5
        };

        _completedTasksMenuInfo = new MenuInfo(_completedQuests.Length)
        {
            Sounds = sound.BaseMenu,
            VisibleItems = 5
        };

        // Opening the tab clears the flag behind the notification on the Tasks header.
        save.HasPendingTodoNotification = false;

        _initializedTasks = true;

        // An empty pending list moves focus to the completed list. If both are empty, neither
        // focus call changes anything.
        if (_tasksMenuInfo.Length == 0)
        {
            FocusOnCompleted();
            return;
        }

        FocusOnPending();
    }

    private void InitializeTodoList(RoadSaveData save, Guid questGuid)
    {
        QuestAsset quest = Game.Data.GetAsset<QuestAsset>(questGuid);

        _todoItems.Clear();
        _cachedTodoDescription = null;

        int lastPendingTodoIndex = -1;
        for (int i = 0; i < quest.TodoItems.Length; i++)
        {
            Guid todoGuid = quest.TodoItems[i];
            if (!save.HasSeenTodo(todoGuid))
            {
                continue;
            }
            if (Game.Data.TryGetAsset<TodoAsset>(todoGuid) is not TodoAsset todoAsset)
            {
                GameLogger.Error($"Invalid reference of {todoGuid} at {quest.QuestName}.");
                continue;
            }

            bool isDone = save.IsTodoDone(todoGuid);
            if (isDone && todoAsset.Properties.HasFlag(TodoProperties.HideAfterCompleted))
            {
                continue;
            }

            _todoItems.Add(todoGuid);

            if (!isDone && lastPendingTodoIndex == -1)
            {
                lastPendingTodoIndex = _todoItems.Count - 1;
            }
        }

        if (lastPendingTodoIndex == -1)
        {
            lastPendingTodoIndex = _todoItems.Count - 1;
        }

        _todoMenu = new MenuInfo(_todoItems.Count, lastPendingTodoIndex)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };

        _initializedTodo = true;
    }

    private void FocusOnPending()
    {
        if (_tasksMenuInfo.Length == 0)
        {
            return;
        }

        _focusedOnPendingTasks = true;
        _initializedTodo = false;
        _tasksMenuInfo.Disable(value: false);
        _completedTasksMenuInfo.Disable(value: true);
        // Reselects the current index once the list is enabled again.
        _tasksMenuInfo.Select(_tasksMenuInfo.Selection);
    }

    private void FocusOnCompleted()
    {
        if (_completedTasksMenuInfo.Length == 0)
        {
            return;
        }

        _focusedOnPendingTasks = false;
        _initializedTodo = false;
        _tasksMenuInfo.Disable(value: true);
        _completedTasksMenuInfo.Disable(value: false);
        _completedTasksMenuInfo.Select(_completedTasksMenuInfo.Selection);
    }
}
