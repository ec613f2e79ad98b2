/*
 * A movable in-game computer window, drawn with a 9-slice skin, a title tab and a masked content
 * area that subclasses fill through DrawImpl. Update calls Start lazily once and lets the header
 * drag the window within ComputerStateMachine.SCREEN_SIZE. It then closes the window on Cancel
 * when allowed and runs UpdateImpl. A close from either source restarts the animation clock, and
 * Update reports Close only after the 0.15 s close animation ends. For 0.15 s after opening or
 * closing begins, Draw shows only an animated outline. Dispose releases the mask.
 */
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;
using System.Numerics;
using Road.Assets;
using System.Linq;
using Bang.Systems;

using Point = Murder.Core.Geometry.Point;
using Road.Core;
using Road.Services;
using Murder.Core.Input;

namespace Road.StateMachines.Computer
{
    /// <summary>
    /// Something along the lines of a RPG Maker menu, no actual connection with the window manager.
    /// </summary>
    public class Window : IDisposable
    {
        public ImmutableArray<SituationComponent> Resources { get; init; } = ImmutableArray<SituationComponent>.Empty;

        public string Title = string.Empty;
        /// <summary>
        /// Overwritten by the constructor. SafeArea is the content size, with its origin at 0,0.
        /// </summary>
        public IntRectangle Rectangle = new(0, 0, 50, 22);
        public IntRectangle SafeArea = new(0, 0, 50, 22);
        /// <summary>
        /// Drag handle: the top strip of the window. The constructor keeps only this initializer's
        /// height of 12.
        /// </summary>
        public IntRectangle _header = new(0, 0, 50, 12);
        /// <summary>
        /// Cursor offset from the top-left when dragging began, so the window keeps its grip point
        /// instead of jumping to the cursor.
        /// </summary>
        private Point _draggingOffset = Point.Zero;

        /// <summary>
        /// Border insets, e.g. a 50×22 window gets a 42×5 safe area, with content starting 4 right
        /// and 13 down.
        /// </summary>
        private readonly int _borderTop = 13;
        private readonly int _borderLeft = 4;
        private readonly int _borderRight = 4;
        private readonly int _borderBottom = 4;

        public virtual bool Fullscreen { get => false; }
        /// <summary>
        /// Seconds since opening or the start of closing, measured in unscaled time so time scaling
        /// does not affect it.
        /// </summary>
        protected float AnimationTime => Game.NowUnscaled - _animationStartTime;

        protected readonly ComputerSounds Sounds;

        /// <summary>
        /// Whether or not pressing Cancel exits the current window.
        /// </summary>
        protected bool _closeOnCancel = true;
        private readonly Guid _windowSkin;
        private readonly Mask2D _mask;

        private bool _dragging = false;
        private float _animationStartTime;

        /// <summary>
        /// Never cleared once set. After that, Update only waits out the close animation.
        /// </summary>
        protected bool _closed = false;
        private bool _started = false;
        public Window(IntRectangle rectangle, Guid windowSkin, ComputerSounds sounds)
        {
            Rectangle = rectangle;
            // Field initializers have already run, so _header still holds its 12-pixel height
            // here.
            _header = new IntRectangle(rectangle.TopLeft, new(Rectangle.Width, _header.Size.Y));
            _windowSkin = windowSkin;
            SafeArea = new(0, 0, rectangle.Width - _borderLeft - _borderRight, rectangle.Height - _borderTop - _borderBottom);
            // The mask is sized to the safe area and must be released through Dispose.
            _mask = new(SafeArea.Width, SafeArea.Height, Palette.Colors[1]);
            _animationStartTime = Game.NowUnscaled;
            Sounds = sounds;
        }

        public Window(int x, int y, int width, int height, Guid windowSkin, ComputerSounds sounds) : 
            this(new IntRectangle(x, y, width, height), windowSkin, sounds)
        { }

        public virtual void Dispose()
        {
            _mask.Dispose();
        }
        internal void Draw(Batch2D batch)
        {
            // When opening, the outline grows from 50 pixels inset to full size. When closing, it
            // shrinks back the same way. Halfway through (t 0.5), both are inset by 25.
            if (AnimationTime < 0.15f)
            {
                float t = 1 - AnimationTime / 0.15f;
                if (_closed)
                {
                    RenderServices.DrawRectangleOutline(batch, Rectangle.Expand(-50 * (1-t)), Palette.Colors[6]);
                }
                else
                {
                    RenderServices.DrawRectangleOutline(batch, Rectangle.Expand(-50 * t), Palette.Colors[6]);
                }
                return;
            }


            // Create a batch to draw elements into the mask
            Batch2D maskBatch = _mask.Begin();

            // Draw the actual information into the UI.
            DrawImpl(maskBatch);

            // Draw apply the mask
            _mask.End(batch, Rectangle.TopLeft + new Vector2(_borderLeft, _borderTop), new(0.6f));

            // Only draw before all of this if we are not fullscreen
            if (!Fullscreen)
            {
                // Skin, content, title backdrop and title text use depths 0.61, 0.6, 0.605 and
                // 0.5, which sets their layering.
                RenderServices.Draw9Slice(batch,
                     _windowSkin,
                    Rectangle,
                    new(0.61f));

                Point iconPosition = Rectangle.TopLeft + new Point(_borderLeft + 22, 3);
                // If Tiny5 is taller than 8 pixels, the title is raised 3 pixels.
                if (RoadFontServices.GetFontHeight(FontAsset.Tiny5) > 8)
                {
                    iconPosition.Y -= 3;
                }

                // The returned extent sizes the title backdrop: 4 pixels wider than the text, 9
                // high, and starting 2 pixels to its left.
                Point offset = RenderServices.DrawText(batch, FontAsset.Tiny5, Title, 
                    iconPosition,
                    new DrawInfo(0.5f) { Color = Palette.Colors[1], Origin = Vector2.Zero });

                RenderServices.DrawRectangle(batch, new Rectangle(
                    Rectangle.TopLeft + new Vector2(_borderLeft + 20, 2),
                    new Vector2(offset.X + 4, 9)),
                    Palette.Colors[6], 0.605f);
            }
        }

        internal WindowResult Update(Bang.World world, float deltaTime, Point cursorPosition)
        {
            // Deferring Start to the first Update means it runs after every constructor, including
            // a subclass's, has finished.
            if (!_started)
            {
                Start();
                _started = true;
            }

            // A closed window takes no input. It returns an empty result until the close animation
            // ends, and then Close.
            if (_closed)
            {
                if (AnimationTime >= 0.15f)
                {
                    return new(WindowAction.Close);
                }

                return new();
            }
            if (!Fullscreen)
            {
                // Dragging begins only on a fresh press inside the header while the game is
                // active.
                if (_header.Contains(cursorPosition) && Game.Input.Pressed(MurderInputButtons.LeftMouse) && Game.Instance.IsActive)
                {
                    _dragging = true;
                    _draggingOffset = cursorPosition - Rectangle.TopLeft;
                }

                // Releasing the button or losing focus ends the drag.
                if (!Game.Instance.IsActive || !Game.Input.Down(MurderInputButtons.LeftMouse))
                {
                    _dragging = false;
                }

                if (_dragging)
                {
                    Point newTopLeft = cursorPosition - _draggingOffset;

                    // Keeps the whole window on screen: the top-left x stays between 0 and the
                    // screen width minus the window width. Math.Clamp throws if the window is
                    // larger than the screen, since max would then fall below min.
                    newTopLeft = new(Math.Clamp(newTopLeft.X, 0, ComputerStateMachine.SCREEN_SIZE.X - Rectangle.Width),
                        Math.Clamp(newTopLeft.Y, 0, ComputerStateMachine.SCREEN_SIZE.Y - Rectangle.Height));

                    Rectangle = new(newTopLeft, Rectangle.Size);
                    // The header moves with the window, so later presses are tested at the new
                    // spot.
                    _header = new IntRectangle(newTopLeft, new(Rectangle.Width, _header.Size.Y));
                }
            }

            // Fullscreen windows, and windows with _closeOnCancel off, ignore Cancel.
            if (_closeOnCancel && Game.Input.Pressed(MurderInputButtons.Cancel) && !Fullscreen)
            {
                _closed = true;
            }

            WindowResult result = UpdateImpl(world, deltaTime);

            // Whether UpdateImpl or Cancel asked to close, Close is withheld this frame while the
            // close animation restarts. The closed branch above delivers it later.
            if (result.Action == WindowAction.Close || _closed)
            {
                result.Action = WindowAction.None;
                _closed = true;
                _animationStartTime = Game.NowUnscaled;
            }

            return result;
        }
        /// <summary>
        /// Runs once, just before the first UpdateImpl.
        /// </summary>
        protected virtual void Start() 
        { }
        protected virtual WindowResult UpdateImpl(Bang.World world, float deltaTime)
        {
            return new();
        }

        /// <summary>
        /// Drawn into the mask batch, whose surface is sized to SafeArea, so coordinates are
        /// relative to the content area.
        /// </summary>
        protected virtual void DrawImpl(Batch2D batch)
        { }
    }
}
