/*
 * Runs the end-of-day cutscene as a coroutine. With the UI hidden and the player frozen, it places
 * the invisible player beside the bed entity if there is one. It then runs an EndOfDaySummary
 * state machine on a new entity and waits for it to finish. After that it shows the save display,
 * advances the day and quick-saves. Finally it shrinks a screen-covering bar alongside a fade out
 * and destroys its own entity.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

[DoNotPersistEntityOnSave]
public class AdvanceEndOfDayWithFadeOutStateMachine : StateMachine
{
    /// <summary>
    /// Passed to AdvanceDay; the parameterless constructor leaves it at its default value.
    /// </summary>
    private readonly AdvanceTimeFlags _flags;
    private float _start = 0;

    public AdvanceEndOfDayWithFadeOutStateMachine() : base()
    {
        State(TriggerAndSave);
    }

    public AdvanceEndOfDayWithFadeOutStateMachine(AdvanceTimeFlags flags) : this()
    {
        _flags = flags;
    }

    public IEnumerator<Wait> TriggerAndSave()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Hide the UI for the cutscene
        using HideUiForCutscene _ = new(World);

        // Freeze !
        using FreezeForCutscene __ = new(World, FreezeForCutsceneFlags.StopPlayer);

        // Activate Fiona so she goes to sleep!
        Entity? Fiona = World.TryGetUniqueEntityFionaBed();
        // With no bed entity the player is left where it stands, but the rest of the cutscene
        // still runs.
        if (Fiona is not null)
        {
            Fiona.PlaySpriteAnimation("sleeping");
            Entity? player = World.TryGetUniqueEntityPlayer();
            player?.SetPosition(Fiona.GetPosition().ToVector2() + new System.Numerics.Vector2(20, 0));
            player?.SetAlpha(0f);
            player?.SetFacing(Direction.Right);
        }

        Entity summary = World.AddEntity(new StateMachineComponent<EndOfDaySummary>());

        // Polls once per frame until the summary entity no longer has a state machine, so nothing
        // below starts while the summary is showing.
        while (summary.HasStateMachine())
        {
            yield return Wait.NextFrame;
        }

        Entity display = SaveServices.DisplaySave(World);

        yield return Wait.ForSeconds(1f);

        save.AdvanceDay(World, 0f, _flags);

        yield return Wait.ForFrames(5);

        // The quick save comes after AdvanceDay and five frames, so what is saved already holds
        // the new day.
        SaveServices.QuickSave();

        display.SendMessage<InteractMessage>();

        yield return Wait.ForSeconds(1f);

        // Add a new screen fade and destroy this entity at the end.
        _start = Game.NowUnscaled;

        // _start is set just before this, so DrawFadeout's bar begins at full screen height.
        Entity.SetCustomDraw(DrawFadeout);
        Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.Out);
        yield return Wait.ForSeconds(1f);

        Entity.Destroy();
    }

    private void DrawFadeout(RenderContext render)
    {
        // ClampTime turns the unscaled time since _start into progress from 0 to 1 over one
        // second. The bar height is the camera height times BackIn(1 - progress), so it covers the
        // whole screen at progress 0 and has no height at progress 1.
        float currentTime = Calculator.ClampTime(_start, Game.NowUnscaled, 1);
        RenderServices.DrawRectangle(render.UiBatch, new(0, 0, render.Camera.Width, render.Camera.Height * Ease.BackIn(1f - currentTime)), Palette.Colors[1]);
    }
}
