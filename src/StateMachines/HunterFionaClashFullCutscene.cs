/*
 * Shows a shaking close-up clash portrait over a pulsing colour overlay. Start waits for
 * StartMessage, plays the entity's CloseAmb sound if it has one, sends FadeToClose and installs
 * Draw. On NextMessage it sends FadeFromClose, sets _quit, stops the sound and removes Draw half a
 * second later. Draw reads _start and _quit, replaying a 4-second cycle that fires one Flash event
 * at its start and fades the overlay.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Core;
using Road.Messages;
using System.Numerics;
using System.Text.Json.Serialization;
using Murder.Components;

namespace Road.StateMachines;

public class HunterFionaClashFullCutscene : StateMachine
{
    public readonly Portrait Clash = new();
    private float _start;
    private bool _quit;
    private bool _firedFlashed;

    public HunterFionaClashFullCutscene()
    {
        State(Start);
    }
    
    public IEnumerator<Wait> Start()
    {
        yield return Wait.ForMessage<StartMessage>();
        // Start with the ambient sound
        var ambientSound = SoundServices.TryGetSoundForEvent(Entity, SoundEvent.CloseAmb);
        if (ambientSound is not null)
        {
            SoundServices.Play(ambientSound.Value);
        }
        
        Entity.SendAnimationEventMessage(EventMessage.FadeToClose);
        _start = Game.NowUnscaled;

        Entity.SetCustomDraw(Draw);

        yield return Wait.ForMessage<NextMessage>();

        Entity.SendAnimationEventMessage(EventMessage.FadeFromClose);
        _quit = true;
        // Resetting _start restarts Draw's 4-second cycle for the half-second exit, while _quit
        // stops the portrait from being drawn.
        _start = Game.NowUnscaled;
        if (ambientSound is not null)
        {
            SoundServices.Stop(ambientSound.Value);
        }

        yield return Wait.ForSeconds(0.5f);
        Entity.RemoveCustomDraw();
    }
    
    public virtual void Draw(RenderContext render)
    {
        if (render is not RoadRenderContext cutsceneRender)
        {
            return;
        }

        float step = 4f;
        // This is the time within the current 4-second cycle; for example, 9.02 seconds after
        // _start gives 1.02.
        float time = (Game.NowUnscaled - _start) % step;
        float colorStep = time.ClampTime(0.5f);

        if (time > 0.05f)
        {
            _firedFlashed = false;
        }

        // _firedFlashed limits Flash to once per cycle. It is set on the first frame under 0.05
        // seconds and cleared once the cycle passes 0.05.
        if (!_firedFlashed && time < 0.05f)
        {
            Entity.SendAnimationEventMessage(EventMessage.Flash);

            _firedFlashed = true;

            GameLogger.Log(EventMessage.Flash);
        }

        cutsceneRender.UiBatch.DrawRectangle(new Rectangle(Vector2.Zero, render.Camera.Size), new DrawInfo(0)
        {
            Color = Palette.Colors[6] * (1 - colorStep)
        });

        render.Camera.Shake(0.5f, 1f);

        // Safe bounds is for editor
        render.GameUiBatch.DrawRectangle(render.Camera.SafeBounds, Palette.Colors[1] * 0.5f);

        if (_quit)
        {
            return;
        }
        Vector2 quarter = cutsceneRender.Camera.Size;

        // Despite its name, quarter holds the full camera size. The portrait's top-left sits 10
        // pixels above the centre, wobbling by up to one pixel on each axis with sine waves.
        render.UiBatch.DrawPortrait(Clash,
            new Vector2(quarter.X / 2f + MathF.Sin(Game.NowUnscaled * 10), quarter.Y / 2f - 10 + MathF.Sin(Game.NowUnscaled * 5 + 5)),
            new DrawInfo(0.9f)
            {
                Origin = new(0, 0),
                Color = Color.White
            });
    }
}
