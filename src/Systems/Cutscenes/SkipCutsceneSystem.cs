/*
 * Shows a hold-to-skip prompt while the world is frozen for a cutscene, and skips the cutscene
 * once the Skip button has been held long enough. Update turns button presses into timestamps in
 * the shared fields. Draw reads the same fields to slide the prompt in, fill a ring around the
 * skip icon and slide the prompt out. Reset runs on activation, on deactivation and after a
 * finished skip; it restores the idle state and restarts the slide-in. Start must create the
 * static canvas before Draw can render, and Exit disposes it.
 */
using Road.Core.Input;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Graphics;
using Road.Services;
using Murder.Diagnostics;
using System.Numerics;
using Murder.Utilities;
using Road.Assets;
using Murder;
using Murder.Services;
using Murder.Core;
using Road.Core;
using System.Collections.Immutable;

namespace Road.Systems.Cutscenes;

[Filter(ContextAccessorFilter.AllOf, typeof(FreezeWorldComponent))]
class SkipCutsceneSystem : IUpdateSystem, IMurderRenderSystem<RoadRenderContext>, IActivateAndDeactivateListenerSystem, IExitSystem, IStartupSystem
{
    /// <summary>
    /// Time the Skip button went down. float.MaxValue means the button is not held, which keeps the
    /// elapsed hold time negative.
    /// </summary>
    private float _startedPressing = float.MaxValue;
    /// <summary>
    /// Time the hold passed TimeUntilSkip, or -1 until then. Only Reset clears it, so releasing the
    /// button after this point does not cancel the skip.
    /// </summary>
    private float _prepareToSkip = -1;
    private float _shownOn = 0;
    /// <summary>
    /// Set once SkipCutscene has been called, so Update waits for the engine to finish skipping
    /// before it resets.
    /// </summary>
    private bool _startedSkip = false;


    const float TimeUntilSkip = 1f;

    const float TweenTime = 1.25f;

    private const int _segments = 32;

    private const int RADIUS = 14;

    public void Update(Context context)
    {
        if (!context.HasAnyEntity)
        {
            GameLogger.Warning("Why is the cutscene system on while a freeze world component is not in place?");
            return;
        }

        if (RoadGame.RecordingMode)
            return;
        
        if (context.World.TryGetUniqueEntityFullCutsceneShown() is not null ||
                context.World.TryGetUniqueEntityChoice() is not null)
        {
            return;
        }

        if (_startedSkip)
        {
            if (Game.Instance.StartedSkippingCutscene || Game.Instance.IsSkippingDeltaTimeOnUpdate)
                return;
            else
            {
                Reset();
            }
        }

        if (Game.Input.Released(InputButtons.Skip))
        {
            _startedPressing = float.MaxValue;
        }

        if (Game.Input.Pressed(InputButtons.Skip))
        {
            SoundServices.Play(LibraryServices.GetUiSoundDatabase().SkippingCutscene);
            _startedPressing = Game.NowUnscaled;
        }

        // Example: a press at 10.0 s arms the skip on the first update after 11.0 s, and the skip
        // itself runs after about 12.25 s.
        if (_prepareToSkip == -1 && Game.NowUnscaled - _startedPressing > TimeUntilSkip)
        {
            _prepareToSkip = Game.NowUnscaled;
        }

        if (_prepareToSkip != -1 && Game.NowUnscaled - _prepareToSkip > TweenTime)
        {
            _startedPressing = float.MaxValue;
            _startedSkip = true;
            context.World.SkipCutscene();
            // These buttons are consumed so later systems do not read this same press again as
            // Skip, Submit or Cancel.
            Game.Input.Consume(InputButtons.Skip);
            Game.Input.Consume(InputButtons.Submit);
            Game.Input.Consume(InputButtons.Cancel);
        }
    }

    static readonly Vector2[] _verticesList = new Vector2[_segments + 2];
    static Mask2D? _canvas = null;
    public void Draw(RoadRenderContext render, Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        if (RoadGame.RecordingMode)
            return;
        
        if (context.World.TryGetUniqueEntityFullCutsceneShown() is not null ||
                context.World.TryGetUniqueEntityChoice() is not null)
        {
            return;
        }

        // Ring fill progress over TweenTime of holding. With no press, the elapsed time is hugely
        // negative, so the ring stays empty and the icon is drawn at half alpha.
        float myTime = Calculator.ClampTime(Game.NowUnscaled - _startedPressing, TweenTime); 
        float easeOut;

        // Once the skip is armed, the ring is drawn full and easeOut grows from 0 to 1, sliding
        // the prompt away. Otherwise easeOut falls from 1 to 0 after Reset, sliding the prompt in.
        if (_prepareToSkip != -1)
        {
            easeOut = Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - _prepareToSkip, TweenTime));
            myTime = 1f;
        }
        else
        {
            easeOut = Ease.CubeInOut(1f - Calculator.ClampTime(Game.NowUnscaled - _shownOn, TweenTime));
        }

        int bottom = 20;
        // bottom goes from 20 at easeOut 0 to -20 at easeOut 1, and is 0 at easeOut 0.5. This
        // moves the canvas down by up to 40 units.
        bottom -= (int)((20 + bottom) * easeOut);

        var uiSkin = LibraryServices.GetUiSkin();
        if (_canvas == null)
        {
            GameLogger.Error("Skip cutscene canvas is null. This shouldn't happen.");
            return;
        }
        
        Batch2D canvasBatch = _canvas.Begin();

        Vector2 center = new Vector2(RADIUS, RADIUS);
        
        canvasBatch.DrawPortrait(uiSkin.Icons.SkipIcon, 
            new Vector2(RADIUS, RADIUS),
            new DrawInfo(0f) { Color = Color.White * (myTime > 0f ? 1f : 0.5f) });

        // Vertex 0 is the centre, and vertices 1 to 33 run along an arc from angle 0 to
        // CubeOut(myTime) of a full turn, forming a pie slice. At myTime 0.5 the arc spans 0.875
        // of a turn.
        _verticesList[0] = Vector2.Zero;

        for (int i = 0; i <= _segments; i++)
        {
            Vector2 position = new(
                MathF.Cos((i / (float)_segments) * Ease.CubeOut(myTime) * MathF.PI * 2f) * RADIUS,
                MathF.Sin((i / (float)_segments) * Ease.CubeOut(myTime) * MathF.PI * 2f) * RADIUS);
            _verticesList[i + 1] = position;
        }

        Color fillColor = Palette.Colors[3];
        
        canvasBatch.DrawPolygon(center, _verticesList.ToImmutableArray(), new DrawInfo(0.6f)
        {
            Color = fillColor,
        });

        // This circle sits two units inside the radius and is drawn over the slice, so only a thin
        // outer ring of the fill shows.
        canvasBatch.DrawFilledCircle(center, RADIUS - 2, _segments, new DrawInfo(render.CinematicBorderColor, 0.5f));

        Vector2 scale = Vector2.One * render.Viewport.Scale;
        Vector2 toUi = (render.Camera.Size - new Vector2(50, bottom + RADIUS)) * scale;
        _canvas.End(render.FinalBatch, toUi, new DrawInfo(0f) { Scale = scale });
    }

    public void OnActivated(Context a)
    {
        Reset();
    }

    public void OnDeactivated(Context a)
    {
        Reset();
    }
    
    private void Reset()
    {
        _prepareToSkip = -1;
        _startedPressing = float.MaxValue;
        _startedSkip = false;
        _shownOn = Game.NowUnscaled;
    }

    public void Exit(Context context)
    {
        _canvas?.Dispose();
        _canvas = null;
    }

    public void Start(Context context)
    {
        if (_canvas != null)
        {
            _canvas.Dispose();
            GameLogger.Warning("Skip cutscene canvas was not null on startup. This shouldn't happen. Disposing.");
        }
        
        _canvas = new Mask2D(new Vector2(RADIUS * 2));
    }
}
