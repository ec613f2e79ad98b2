using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Input;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines;

public partial class PauseMenu
{
    /// <summary>
    /// Values of the FionaClothes gameplay variable, in the order of PlayerClothes.
    /// </summary>
    private enum ClothesLevel
    {
        Base = 0,
        Hoodie = 1,
        Full = 2,
        Dress = 3,
        Naked = 4
    }

    /// <summary>
    /// Moves over the inventory grid; Submit uses the selected item when it can be consumed: its use runs
    /// (ItemServices.DoConsumeItem, once the world runs again) and a consumed item leaves the inventory.
    /// </summary>
    public IEnumerator<Wait> UpdateInventory()
    {
        Game.Input.GridMenu(ref _inventoryMenuInfo, INVENTORY_GRID_COLLUMNS, Math.Max(1, _equipItems.Length));

        if (_equipItems.TryGet(_inventoryMenuInfo.Selection) is RuntimeItem item &&
            item.Item.Category != ItemCategory.Equipment && item.Item.OnConsumed is not null &&
            World.TryGetUniqueEntityPlayer() is Entity player &&
            Game.Input.PressedAndConsume(InputButtons.Submit))
        {
            item.Item.Interact(World, item.AssetGuid, player, player);
            RefreshInventory(SaveServices.GetOrCreateSave());
        }

        yield break;
    }

    /// <summary>
    /// Browses the pending and completed quests; Submit opens the to-do list of a quest and Cancel
    /// leaves it. Moving past the last pending quest goes to the completed ones, and back.
    /// </summary>
    public IEnumerator<Wait> UpdateTasksScreen()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (!_initializedTasks)
        {
            InitializeTasks(save);
        }

        if (_focusedOnTodoTasks)
        {
            Game.Input.VerticalMenu(ref _todoMenu);
            if (_todoMenu.Canceled)
            {
                // The press only leaves the list: Main's close check must not read it again.
                Game.Input.Consume(InputButtons.Cancel);
                _focusedOnTodoTasks = false;
                _focusedOnTodoTasksTime = Game.NowUnscaled;
            }

            yield break;
        }

        int move = Game.Input.GetAxis(MurderInputAxis.Ui).PressedValue.Y;
        if (_focusedOnPendingTasks)
        {
            if (move > 0 && _tasksMenuInfo.Selection == _tasksMenuInfo.Length - 1 && _completedTasksMenuInfo.Length > 0)
            {
                FocusOnCompleted();
                yield break;
            }

            if (Game.Input.VerticalMenu(ref _tasksMenuInfo) && _quests.Length > 0)
            {
                InitializeTodoList(save, _quests[_tasksMenuInfo.Selection]);
                _focusedOnTodoTasks = true;
                _focusedOnTodoTasksTime = Game.NowUnscaled;
            }
        }
        else
        {
            if (move < 0 && _completedTasksMenuInfo.Selection == 0 && _tasksMenuInfo.Length > 0)
            {
                FocusOnPending();
                yield break;
            }

            if (Game.Input.VerticalMenu(ref _completedTasksMenuInfo) && _completedQuests.Length > 0)
            {
                InitializeTodoList(save, _completedQuests[_completedTasksMenuInfo.Selection]);
                _focusedOnTodoTasks = true;
                _focusedOnTodoTasksTime = Game.NowUnscaled;
            }
        }
    }

    /// <summary>
    /// Draws the quest names of one list into its mask, the selected one highlighted, and the
    /// to-do items of the opened quest on the right side.
    /// </summary>
    private void DrawTasks(RenderContext render, Batch2D batch, MenuInfo menu, ImmutableArray<Guid> quests, Rectangle rect, Point maskSize,
        IntRectangle rightRect, UiSkinAsset skin, RoadSaveData save, bool completed, Point topLeft)
    {
        const int lineHeight = 12;
        bool focused = completed != _focusedOnPendingTasks;
        for (int i = menu.Scroll; i < quests.Length && i < menu.Scroll + menu.VisibleItems; i++)
        {
            if (Game.Data.TryGetAsset<QuestAsset>(quests[i]) is not QuestAsset quest)
            {
                continue;
            }

            bool selected = focused && i == menu.Selection;
            batch.DrawText(11, quest.QuestName, new Vector2(4, (i - menu.Scroll) * lineHeight), maskSize.X - 8, new DrawInfo(0.5f)
            {
                Color = Palette.Colors[completed ? 2 : selected ? 4 : 3]
            });
        }

        if (!focused || !_initializedTodo)
        {
            return;
        }

        for (int i = 0; i < _todoItems.Count; i++)
        {
            if (Game.Data.TryGetAsset<TodoAsset>(_todoItems[i]) is not TodoAsset todo)
            {
                continue;
            }

            bool done = save.IsTodoDone(_todoItems[i]);
            bool selected = _focusedOnTodoTasks && i == _todoMenu.Selection;
            render.UiBatch.DrawText(11, todo.LocalizedText, new Vector2(rightRect.X + 8, rightRect.Y + 8 + i * lineHeight), rightRect.Width - 16, new DrawInfo(0.6f)
            {
                Color = Palette.Colors[done ? 2 : selected ? 4 : 3],
                Outline = Palette.Colors[1]
            });
        }
    }

    /// <summary>
    /// Moves the map cursor with the movement axis (with a little inertia) inside the map, and
    /// lets the map view follow it.
    /// </summary>
    public IEnumerator<Wait> UpdateMapScreen()
    {
        if (_mapNpcInfos is null)
        {
            InitializeMapNpcInfo();
            _mapCursorPosition = _mapPlayerPosition.ToVector2();
            _mapCameraPosition = _mapCursorPosition;
        }

        if (_mapBuildingInfos is null)
        {
            InitializeMapBuildingInfo();
        }

        Vector2 axis = Game.Input.GetAxis(InputAxis.Movement).Value;
        _mapCursorVelocity = Vector2.Lerp(_mapCursorVelocity, axis * 2f, 0.3f);
        _mapCursorPosition += _mapCursorVelocity;
        if (!_mapBounds.IsEmpty)
        {
            _mapCursorPosition = Vector2.Clamp(_mapCursorPosition, new Vector2(_mapBounds.Left, _mapBounds.Top), new Vector2(_mapBounds.Right, _mapBounds.Bottom));
        }

        _mapCameraPosition = Vector2.Lerp(_mapCameraPosition, _mapCursorPosition, 0.2f);
        yield break;
    }

    /// <summary>
    /// Draws the map around the cursor: open buildings, the NPCs met (by their icon) and the
    /// player, in a mask the size of the tab.
    /// </summary>
    private void DrawMapTab(RenderContext render, IntRectangle totalRect)
    {
        _mapMask ??= new Mask2D(totalRect.Width, totalRect.Height);
        _mapBounds = new IntRectangle(0, 0, totalRect.Width * 2, totalRect.Height * 2);

        Batch2D batch = _mapMask.Begin();
        Vector2 offset = new Vector2(totalRect.Width, totalRect.Height) / 2f - _mapCameraPosition;

        foreach (BuildingMapInfo building in _mapBuildingInfos ?? ImmutableArray<BuildingMapInfo>.Empty)
        {
            Color color = building.Status == BuildingStatus.Closed || building.Status == BuildingStatus.ForceClosed ? Palette.Colors[2] : Palette.Colors[4];
            batch.DrawRectangle(new Rectangle(building.MapPosition.ToVector2() + offset - new Vector2(3, 3), new Vector2(6, 6)), color, 0.6f);
        }

        foreach (NpcMapInfo npc in _mapNpcInfos ?? ImmutableArray<NpcMapInfo>.Empty)
        {
            if (npc.HasMet)
            {
                batch.DrawPortrait(npc.Profile.NpcIcon, npc.MapPosition.ToVector2() + offset, new DrawInfo(0.5f) { Origin = Vector2Helper.Center });
            }
        }

        batch.DrawRectangle(new Rectangle(_mapPlayerPosition.ToVector2() + offset - new Vector2(2, 2), new Vector2(4, 4)), Palette.Colors[6], 0.4f);
        batch.DrawRectangle(new Rectangle(_mapCursorPosition + offset - new Vector2(1, 1), new Vector2(2, 2)), Palette.Colors[4], 0.3f);

        _mapMask.End(render.UiBatch, totalRect.TopLeft.ToVector2(), new DrawInfo(0.8f));
    }

    /// <summary>
    /// The skills as a two-column grid on the left side: icon, name and level; the selected
    /// skill's description goes under the grid.
    /// </summary>
    private void DrawSkillsTab(RenderContext render, UiSkinAsset skin, RoadSaveData save)
    {
        const int rowHeight = 30;
        int columnWidth = _leftRect.Width / 2;
        for (int i = 0; i < _skillsMenuInfo.Length; i++)
        {
            LevelData data = _skillsMenuInfo.Options[i];
            if (data.Trace.TryAsset is not TraceAsset trace)
            {
                continue;
            }

            bool selected = i == _skillsMenuInfo.Selection;
            Vector2 cell = new Vector2(_leftRect.X + (i % 2) * columnWidth + 4, _leftRect.Y + (i / 2) * rowHeight + 4);
            render.UiBatch.DrawPortrait(trace.AttributeIcon, cell, new DrawInfo(0.6f));
            render.UiBatch.DrawText(11, $"{trace.LocalizedAttributeName} {data.Level}", cell + new Vector2(20, 4), columnWidth - 24, new DrawInfo(0.6f)
            {
                Color = Palette.Colors[selected ? 4 : 3],
                Outline = Palette.Colors[1]
            });

            if (selected)
            {
                DrawSkillInPlaceDescription(render.UiBatch, _rightRect, trace, data);
            }
        }
    }

    /// <summary>
    /// The NPCs met, as a two-column list of names on the left; the selected one's description
    /// on the right.
    /// </summary>
    private void DrawSocialTab(RenderContext render, UiSkinAsset skin, IntRectangle totalRect)
    {
        const int rowHeight = 14;
        int columnWidth = _leftRect.Width / 2;
        for (int i = 0; i < _socialMenuInfo.Length; i++)
        {
            NpcSocialInfo info = _socialMenuInfo.Options[i];
            if (info.Profile.TryAsset is not NpcProfileAsset profile)
            {
                continue;
            }

            bool selected = i == _socialMenuInfo.Selection;
            Vector2 cell = new Vector2(_leftRect.X + (i % 2) * columnWidth + 4, _leftRect.Y + (i / 2) * rowHeight + 4);
            render.UiBatch.DrawText(11, profile.LocalizedNpcName, cell, columnWidth - 8, new DrawInfo(0.6f)
            {
                Color = Palette.Colors[selected ? 4 : 3],
                Outline = Palette.Colors[1]
            });

            if (selected)
            {
                DrawSocialDescription(render.UiBatch, _rightRect, profile, info.Id, info.Info);
            }
        }
    }
}
