/*
 * Drives the radial pocket-item wheel: Update opens it while the equip button is held, builds the
 * item list, maps the movement stick to a slot and equips the chosen item right away, then runs a
 * timed closing phase. Draw reads the same fields (_show, _selected, _cursorCurrent,
 * _startShowing, _stopShowing) to animate the ring, the icons, the pointer and a tooltip. Both
 * methods compute slot angles with the same formula, so they must agree on length. While the wheel
 * is open, the player agent is paused and world time is slowed through a separate entity that
 * holds a TimeScaleComponent, tracked by _slowDownEntity.
 */
using Blackboards = Road.Core.Blackboards;
using Road.Core.Input;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.InteropServices;
using Bang.Components;

namespace Road.Systems.Player;

[Filter(ContextAccessorFilter.AllOf, typeof(PlayerComponent))]
public partial class InventorySelectorSystem : IMurderRenderSystem<RoadRenderContext>, IUpdateSystem, IExitSystem
{
    /// <summary>
    /// True from opening until the closing animation has finished, or until a cutscene, pause or
    /// missing player forces the wheel shut.
    /// </summary>
    private bool _show = false;
    /// <summary>
    /// Set when the wheel opens with the stick already tilted, so a held direction does not pick a
    /// slot until the stick moves or is released.
    /// </summary>
    private bool _blockInput = false;
    private float _startShowing;
    /// <summary>
    /// Unscaled time at which closing began; null while open or hidden. StopSelector uses it to run
    /// only once per close.
    /// </summary>
    private float? _stopShowing;
    private Vector2 _previousAxis;
    private Vector2 _cursorCurrent;
    /// <summary>
    /// Index into _itemsCache of the highlighted slot; _startedSelectedAt keeps its value at
    /// opening so a selection sound plays only if it changed.
    /// </summary>
    private int _previousSelected;
    private int _selected;
    private int _startedSelectedAt;
    /// <summary>
    /// Entity id of the time-scale entity, or -1 when none has been created.
    /// </summary>
    private int _slowDownEntity = -1;
    /// <summary>
    /// Unscaled time at which the tooltip last changed; the tooltip fades in 0.4 s after it.
    /// </summary>
    private float _lastChange;
    private ImmutableArray<RuntimeItem> _itemsCache = [];
    private Guid _showingItemGuid = Guid.Empty;
    /// <summary>
    /// Pre-rendered tooltip texture, rebuilt whenever the selected item changes and disposed in
    /// Exit.
    /// </summary>
    private Murder.Core.Mask2D? _descriptionBox;

    public void Draw(RoadRenderContext render, Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        if (_show)
        {
            UiSkinAsset uiSkinAsset = LibraryServices.GetUiSkin();

            // Progress of the opening animation from 0 to 1 over 0.28 s of unscaled time, so the
            // slowed world time does not slow the UI.
            float showTime = Calculator.ClampTime(_startShowing, Game.NowUnscaled, 0.28f);
            if (_stopShowing is not null)
            {
                // While closing, the factor falls back to 0, so every alpha and scale below fades
                // out together.
                showTime *= 1 - Calculator.ClampTime(_stopShowing.Value, Game.NowUnscaled, 0.28f);
            }

            // The ring starts 10 px below the player and rises to 10 px above with a back-out
            // overshoot.
            Vector2 center = context.Entity.GetGlobalPosition() + new Vector2(0, 10 - 20 * Ease.BackOut(showTime));

            render.GameUiBatch.DrawPortrait(
                uiSkinAsset.EquipmentRing,
                center,
                new DrawInfo(0.35f) { Color = Color.White * showTime * (_itemsCache.Length > 0 ? 1 : 0.5f), Scale = Vector2.One * Ease.BackOut(Calculator.Remap(showTime, 0.5f, 1)) }
            );

            int index = 0;
            // At least four slots are laid out, so one or two items still sit a quarter turn apart
            // rather than spread around the full circle.
            int length = Math.Max(_itemsCache.Length, 4);

            foreach (RuntimeItem item in _itemsCache)
            {
                // Slot 0 points left and each further slot is rotated by 2π/length; with length 4,
                // slot 1 is a quarter turn from the left.
                Vector2 direction = Vector2Extensions.Rotate(Vector2Helper.Left, index * 2 * MathF.PI / length);

                bool selected = index == _selected;
                int WheelRadius = 42;

                // Icons in the lower part of the ring (direction within about 75° of straight
                // down) get pushed down 2 px.
                bool alignChild = Vector2.Dot(direction, Vector2Helper.Down) > 0.25f;
                // The horizontal radius is stretched by 1.1, so the ring is slightly wider than
                // tall.
                Vector2 iconPosition = center + direction * WheelRadius * Ease.BackOut(showTime) * new Vector2(1.1f, 1f) + new Vector2(0, alignChild ? 2 : 0);

                // An entry with an empty Guid is the "nothing equipped" slot and is drawn with the
                // none icon.
                if (item.AssetGuid == Guid.Empty)
                {
                    render.GameUiBatch.DrawPortrait(
                            uiSkinAsset.Icons.EquipmentNone,
                            iconPosition,
                            new DrawInfo(0.3f) { Color = Color.White * showTime, Outline = selected && showTime > 0.5f ? Palette.Colors[7] : null }
                            );

                    index++;
                    continue;
                }

                render.GameUiBatch.DrawPortrait(
                    item.Item.SmallInventoryIcon,
                    iconPosition,
                    new DrawInfo(0.3f)
                    {
                        Color = Color.White * showTime,
                        Outline = selected && showTime > 0.5f ? Palette.Colors[7] : showTime > 0.6f ? Palette.Colors[5] : null,
                        Shadow = !selected && showTime < 1 ? Palette.Colors[1] : null,
                    }
                );

                if (selected)
                {
                    // The tooltip texture is rebuilt only when the selected item differs from the
                    // one already rendered; resetting _lastChange restarts its fade-in delay.
                    if (_descriptionBox is null || _showingItemGuid != item.AssetGuid)
                    {
                        _lastChange = Game.NowUnscaled;
                        CreateDescriptionBox(render, item);

                        _showingItemGuid = item.AssetGuid;
                    }

                    Murder.Core.Geometry.Point boxSize = _descriptionBox.Size;

                    // The tooltip orbits 20 px outside the icon ring and shares its opening
                    // animation.
                    int tooltipRadius = (int)((WheelRadius + 20) * Ease.BackOut(showTime));

                    Vector2 iconPosRelative = (center - render.Camera.Position) + direction * WheelRadius;

                    // Resolve the position with anti-flicker logic
                    Vector2 finalBoxTopLeft = ResolveTooltipPos(
                        circleCenter: center - render.Camera.Position,
                        iconPos: (center + direction * tooltipRadius) - render.Camera.Position,
                        direction: direction,
                        circleRadius: tooltipRadius, // Or the radius of the ring
                        boxSize: _descriptionBox.Size,
                        cameraSize: render.Camera.Size
                    );

                    // Ensure the tooltip doesn't clip outside the camera view
                    if (finalBoxTopLeft.X >= 0 && finalBoxTopLeft.Y >= 0 &&
                        finalBoxTopLeft.X + boxSize.X <= render.Camera.Width &&
                        finalBoxTopLeft.Y + boxSize.Y <= render.Camera.Height)
                    {

                        // Fade-in starts 0.4 s after the last change and takes 0.3 s, so flicking
                        // across slots does not flash tooltips.
                        float descriptionBoxTime = Calculator.ClampTime(Game.NowUnscaled - (_lastChange + 0.4f), 0.3f);

                        // The camera position is added back as whole pixels to return to world
                        // coordinates.
                        _descriptionBox.End(
                            render.GameUiBatch,
                            (Vector2)(finalBoxTopLeft.Point() + render.Camera.Position.Point()),
                            new DrawInfo(0.2f) { Color = Color.White * showTime * descriptionBoxTime }
                        );
                    }
                }

                index++;
            }

            if (_itemsCache.Length > 0)
            {
                // The pointer is a thin quad along the cursor direction, from 16 to 50 px out and
                // ±0.2 rad wide.
                render.GameUiBatch.DrawPolygon(
                center,
                [
                    Vector2Extensions.Rotate(_cursorCurrent * 16, 0.2f),
                    Vector2Extensions.Rotate(_cursorCurrent * 16, -0.2f),
                    Vector2Extensions.Rotate(_cursorCurrent * 50, -0.2f),
                    Vector2Extensions.Rotate(_cursorCurrent * 50, 0.2f),
                ],
                    new DrawInfo(0.4f) { Color = Palette.Colors[4] * showTime }
                    );

                // The selector marker sits 44 px out along the normalized cursor, with the same
                // horizontal stretch as the icons.
                render.GameUiBatch.DrawPortrait(uiSkinAsset.Hud.ItemSelector, center + _cursorCurrent.NormalizedWithSanity() * 44 * new Vector2(1.06f, 1), new DrawInfo(0.31f));
            }
            else
            {
                render.GameUiBatch.DrawPortrait(uiSkinAsset.Hud.NoItem, center + new Vector2(0, -28), new DrawInfo(0.28f) { Color = Color.White * showTime });

                render.GameUiBatch.DrawText(
                    11, RoadGame.Resources.Items.NoItem,
                    center + new Vector2(0, -16),
                    new DrawInfo(0.28f)
                    {
                        Origin = new Vector2(0.5f, 0),
                        Color = Palette.Colors[4] * showTime,
                        Outline = Palette.Colors[1] * showTime * showTime
                    }
                    );
            }
        }
        else
        {
            // Keeping _lastChange current while hidden means the tooltip fade-in delay counts from
            // the moment the wheel opens.
            _lastChange = Game.NowUnscaled;
        }
    }

    public void Exit(Context context)
    {
        _descriptionBox?.Dispose();
        // Removes any leftover time-scale entity so the world does not stay slowed after the
        // system exits.
        RevertSlowDown(context.World);
    }

    public void Update(Context context)
    {
        // A frozen-world entity marks an active cutscene; it closes the wheel and blocks opening.
        bool cutsceneActive = context.World.TryGetUniqueEntityFreezeWorld() is not null;

        // A forced close hides the wheel at once without the closing animation, but still undoes
        // the agent pause and the slowdown.
        if (_show &&
            (!context.HasAnyEntity || cutsceneActive))
        {
            if (context.HasAnyEntity)
            {
                context.Entity.UnpauseAgent();
            }

            RevertSlowDown(context.World);

            _show = false;

            return;
        }

        if (context.World.IsPaused)
        {
            if (_show)
            {
                context.Entity.UnpauseAgent();
                RevertSlowDown(context.World);

                _show = false;
            }

            return;
        }

        // These blocking checks apply only before opening; once the wheel is open they are
        // skipped, so they cannot shut the wheel the agent pause itself caused.
        if (!_show)
        {
            if (!context.HasAnyEntity ||
                context.Entity.HasDisableAgent() ||
                context.Entity.HasAgentPauseRuntime() ||
                context.Entity.HasStopSkills())
            {
                return;
            }

            if (context.Entity.HasStopSelectedSkillOf(StopSelectedFlags.Pocket))
            {
                return;
            }
        }

        UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Must match the slot count used in Draw, or the selected index and the drawn positions
        // disagree.
        int length = Math.Max(_itemsCache.Length, 4);

        Vector2 axis = Game.Input.GetAxis(InputAxis.Movement).Value;
        // While closing, the button counts as not held, so the closing phase in the else branch
        // always completes.
        bool down = Game.Input.Down(InputButtons.EquipItem) && !_stopShowing.HasValue;

        if (!cutsceneActive && down)
        {
            if (!_stopShowing.HasValue)
            {
                // Start showing
                if (!_show)
                {
                    // Related to the joystick blocking.
                    if (axis.HasValue())
                    {
                        _previousAxis = axis;
                        _blockInput = true;
                    }

                    context.Entity.PauseAgent();
                    context.Entity.SetFriction(0.25f);
                    // World time drops to 0.2 while the wheel is open; the closing phase eases it
                    // back toward 1.
                    SlowDown(context.World, 0.2f);

                    _startShowing = Game.NowUnscaled;

                    // Slot 0 is always an empty item meaning "unequip", followed by the saved
                    // items that fit the Pocket_Hands slot.
                    _itemsCache = [new RuntimeItem(), .. save
                        .FetchItems()
                        .Where(i => i.Item.Slot == EquipmentSlot.Pocket_Hands)
                        ];

                    _show = true;

                    SoundServices.Play(sounds.EquipWheel.Open);
                    if (_itemsCache.Length == 0)
                    {
                        SoundServices.Play(LibraryServices.GetUiSoundDatabase().HudSounds.NoEquipments);
                    }

                    // Find our selected item in the array.
                    ItemAsset? equippedItem = save.TryGetEquippedItemAt(EquipmentSlot.Pocket_Hands);
                    if (equippedItem is not null && equippedItem.Guid != Guid.Empty)
                    {
                        // IndexOf on the FirstOrDefault result finds the equipped item's slot; if
                        // the lookup fails, selection falls back to slot 0.
                        _selected = _itemsCache.IndexOf(_itemsCache.FirstOrDefault(i => i.AssetGuid == equippedItem.Guid));
                        if (_selected < 0)
                        {
                            _selected = 0;
                            // (-1, 0) is the direction of slot 0, so the cursor starts pointing at
                            // it.
                            _cursorCurrent = new Vector2(-1, 0);
                        }
                        else
                        {
                            // Starts the cursor on the equipped item's slot so the wheel opens
                            // pointing at it.
                            _cursorCurrent = Vector2Extensions.Rotate(Vector2Helper.Left, _selected * 2 * MathF.PI / length);
                        }
                    }
                    else
                    {
                        _cursorCurrent = new Vector2(-1, 0);
                        _selected = 0;
                    }

                    _startedSelectedAt = _selected;
                    _previousSelected = _selected;
                }

                if (axis.HasValue())
                {
                    if (!_blockInput)
                    {
                        // The cursor eases toward the stick rather than snapping, which smooths
                        // out quick jitter between neighboring slots.
                        _cursorCurrent = Calculator.LerpSmooth(_cursorCurrent, axis, Game.UnscaledDeltaTime, 0.03f);
                        // Subtracting π makes the left direction angle 0, the same origin used to
                        // place the slots.
                        float angle = (_cursorCurrent.Angle() - MathF.PI).NormalizeAngle();

                        // The angle as a fraction of a full turn, times length and rounded, gives
                        // the nearest slot: with length 4, a quarter turn gives 1.
                        int index = Calculator.RoundToInt(Calculator.Lerp(0, length, angle / (2 * MathF.PI)));
                        // An angle just under a full turn rounds to length, and the wrap folds it
                        // back to slot 0.
                        index = index.WrapAround(0, length - 1);

                        // Layout slots beyond the real item count are empty, so pointing at them
                        // leaves the selection unchanged.
                        if (index < _itemsCache.Length)
                        {
                            // Items equip immediately on hover; the save's current pocket is also
                            // compared so the slot gets equipped even if the selection itself did
                            // not move.
                            if (_selected != index || save.Pocket != _itemsCache[index].AssetGuid)
                            {
                                save.EquipHotbar(context.World, _itemsCache[index].AssetGuid);
                                SoundServices.Play(sounds.EquipWheel.Hover);
                                if (_itemsCache[index].AssetGuid != Guid.Empty)
                                {
                                    // Picking a real item completes the equip tutorial and queues
                                    // the one for using it.
                                    SaveServices.CompleteTutorial(Blackboards.Tutorial.Equip);
                                    SaveServices.RequestTutorial(Blackboards.Tutorial.UseItem);
                                }
                            }
                            _selected = index;
                        }

                        _previousSelected = index;
                        _previousAxis = axis;
                    }
                    else if (Vector2.Dot(_previousAxis, axis) < 0.95f)
                    {
                        // We finally unblock the input again.
                        _blockInput = false;
                        // Unblocking happens once the stick has turned far enough from its
                        // direction at opening (dot product below 0.95).
                        _previousAxis = Vector2.Zero;
                    }
                }
                else
                {
                    // With the stick released, the cursor drifts back to the center of the
                    // selected slot.
                    Vector2 direction = Vector2Extensions.Rotate(Vector2Helper.Left, _selected * 2 * MathF.PI / length);

                    if (_previousAxis.HasValue())
                    {
                        // We finally unblock the input again.
                        _blockInput = false;
                        _previousAxis = Vector2.Zero;
                    }

                    _cursorCurrent = Calculator.LerpSmooth(_cursorCurrent, direction, Game.UnscaledDeltaTime, 0.1f);
                }

                // Attacking while the wheel is open closes it and forwards the attack press to the
                // agent, so a swing is not lost.
                if (Game.Input.Down(InputButtons.Attack))
                {
                    Entity? entity = context.TryGetUniqueEntity();
                    if (entity is not null)
                    {
                        StopSelector(context, sounds);

                        // We are using our sword.
                        entity.SendAgentInputMessage(InputButtons.Attack, InputStyle.Press);
                    }
                }
            }
        }
        else
        {
            // Length of the closing phase in seconds, matching the 0.28 s used by Draw's fade-out.
            float DescriptionBoxOff = 0.28f;
            if (_show)
            {
                StopSelector(context, sounds);
            }

            if (_stopShowing is not null)
            {
                // Closing progress from 0 to 1; once it reaches 1 the wheel is hidden and the
                // cursor snaps to the selected slot.
                float stopTime = Calculator.ClampTime(_stopShowing.Value, Game.NowUnscaled, DescriptionBoxOff);
                if (stopTime >= 1)
                {
                    _show = false;
                    _stopShowing = null;

                    Vector2 direction = Vector2Extensions.Rotate(Vector2Helper.Left, _selected * 2 * MathF.PI / length);
                    _cursorCurrent = direction;
                }
                else
                {
                    // During closing, time scale eases from 0.3 back to 1, reusing or recreating
                    // the time-scale entity.
                    SlowDown(context.World, Calculator.Lerp(0.3f, 1, stopTime));
                }
            }
        }
    }

    /// <summary>
    /// Builds the tooltip of the selected item: its name over its description, drawn into a mask
    /// sized to fit both.
    /// </summary>
    private void CreateDescriptionBox(RoadRenderContext render, RuntimeItem item)
    {
        // Text wraps at width - 8, leaving a 4 px margin on each side.
        const int width = 130;
        string name = item.Item.FetchFormattedItemName();
        string description = RoadDialogueServices.GetItemDescription(item.Item);

        int nameHeight = MurderFontServices.GetLineHeight(11, name, width - 8);
        // An empty description adds no height; otherwise it takes its wrapped height plus a 4 px
        // gap under the name.
        int descriptionHeight = string.IsNullOrEmpty(description) ? 0 : MurderFontServices.GetLineHeight(11, description, width - 8) + 4;

        // The previous texture is released before it is replaced.
        _descriptionBox?.Dispose();
        // The height adds 8 px for the top and bottom margins around the name and the description.
        _descriptionBox = new Murder.Core.Mask2D(width, nameHeight + descriptionHeight + 8, Palette.Colors[1]);

        // Begin returns the mask's own batch; Draw later calls End on it to place the texture.
        Batch2D batch = _descriptionBox.Begin();
        batch.DrawText(11, name, new Vector2(4, 4), width - 8, new DrawInfo(0.5f) { Color = Palette.Colors[4] });
        if (descriptionHeight > 0)
        {
            batch.DrawText(11, description, new Vector2(4, 8 + nameHeight), width - 8, new DrawInfo(0.5f) { Color = Palette.Colors[3] });
        }
    }

    private void StopSelector(Context context, UiSoundDatabaseAsset sounds)
    {
        RevertSlowDown(context.World);

        // The null check keeps repeated calls during a close from unpausing twice, replaying
        // sounds or resetting the closing start time.
        if (_stopShowing is null)
        {
            context.Entity.UnpauseAgent();

            // The select sound plays only when the selection moved to a real item since the wheel
            // opened.
            if (_startedSelectedAt != _selected && _selected >= 0 && _selected < _itemsCache.Length && _itemsCache[_selected].AssetGuid != Guid.Empty)
            {
                SoundServices.Play(sounds.EquipWheel.Select);
            }
            _stopShowing = Game.NowUnscaled;
            SoundServices.Play(sounds.EquipWheel.Close);
        }
    }

    private void SlowDown(World world, float timeScale)
    {
        // Reuses the time-scale entity while it still exists; otherwise it creates one and
        // remembers its id.
        Entity? entity = world.TryGetEntity(_slowDownEntity);
        if (entity is not null)
        {
            entity.SetTimeScale(timeScale);
        }
        else
        {
            _slowDownEntity = world.AddEntity(new TimeScaleComponent(timeScale)).EntityId;
        }
    }

    private void RevertSlowDown(World world)
    {
        // The id is reset to -1 only when the entity is found and destroyed.
        if (_slowDownEntity >= 0)
        {
            Entity? entity = world.TryGetEntity(_slowDownEntity);
            if (entity is not null)
            {
                _slowDownEntity = -1;
                entity.Destroy();
            }
        }
    }

    /// <summary>
    /// Places the tooltip's top-left corner on the side the icon points to, keeps it inside the
    /// camera with edgePadding, and then pushes it out of the ring's disc.
    /// </summary>
    private static Vector2 ResolveTooltipPos(
    Vector2 circleCenter,
    Vector2 iconPos,
    Vector2 direction,
    int circleRadius,
    Murder.Core.Geometry.Point boxSize,
    Vector2 cameraSize,
    int edgePadding = 10,
    int discPadding = 4)
    {
        // 1. Default alignment (e.g., Right is at 0, Left is at -Width)
        Vector2 alignOffset = new(direction.X >= 0 ? 0 : -boxSize.X, direction.Y >= 0 ? 0 : -boxSize.Y);
        // Fix for diagonals
        if (direction.X != 0 && direction.Y != 0)
        {
            // Boxes on the left or upper side are shifted back by their width or height, so they
            // grow away from the ring.
            alignOffset = new Vector2(direction.X > 0 ? 0 : -boxSize.X, direction.Y > 0 ? 0 : -boxSize.Y);
        }

        Vector2 finalTopLeft = iconPos + alignOffset;

        // 2. SCREEN CLAMPING FIRST (The "Window Collision")
        // We do this BEFORE the disc check so the box settles in a legal state first.
        finalTopLeft.X = Math.Clamp(finalTopLeft.X, edgePadding, cameraSize.X - boxSize.X - edgePadding);
        // Clamping before the disc check means the push-out starts from a position that is already
        // on screen.
        finalTopLeft.Y = Math.Clamp(finalTopLeft.Y, edgePadding, cameraSize.Y - boxSize.Y - edgePadding);

        // 3. CIRCLE DISPLACEMENT (The "Anti-Jitter" logic)
        // Disc collision
        Vector2 boxCenter = finalTopLeft + (boxSize.ToVector2() * 0.5f);
        Vector2 offsetFromCircle = boxCenter - circleCenter;
        // Clearance is measured from the box center: with a ring radius of 62, discPadding 4 and a
        // 130×40 box, it is 62 + 4 + 20 = 86.
        float minDistance = circleRadius + discPadding + (MathF.Min(boxSize.X, boxSize.Y) * 0.5f);

        float currentDist = offsetFromCircle.Length();
        // A distance near zero has no usable direction, so the push is skipped.
        if (currentDist < minDistance && currentDist > 0.001f)
        {
            Vector2 pushDir = offsetFromCircle / currentDist;
            // In the 86 px example, a box center 50 px from the ring center moves 36 px outward
            // along that line.
            float pushOut = minDistance - currentDist;

            finalTopLeft += pushDir * pushOut * 1.0f;

            // 4. FINAL RE-CLAMP (Thrash Protection)
            // We must clamp again because the "Push-Out" might have moved the box off-screen.
            // If the circle is in a corner, the box will "slide" along the screen edge 
            // instead of teleporting back into the circle.
            finalTopLeft.X = Math.Clamp(finalTopLeft.X, edgePadding, cameraSize.X - boxSize.X - edgePadding);
            // The second clamp keeps a pushed box on screen, so near a corner it slides along the
            // edge.
            finalTopLeft.Y = Math.Clamp(finalTopLeft.Y, edgePadding, cameraSize.Y - boxSize.Y - edgePadding);
        }

        return finalTopLeft;
    }
}
