/*
 * Runs the training computer's boot cutscene as two timed screens and then switches to the
 * DigitalTraining scene. Go starts a sound coroutine for input feedback, flashes render noise, and
 * installs DrawTerminal1 as the entity's custom draw for 13 seconds, during which log lines type
 * in on staggered delays. It then stops audio and that coroutine, adds two palette layers and
 * swaps in DrawTerminal2 for 3.7 seconds of portrait animation. Both draw callbacks measure time
 * from _computerStart, which Go resets at each swap, and report progress to the entity's animation
 * through event messages.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Numerics;
using Road.Assets;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;

namespace Road.StateMachines;

[EventMessages("terminal_blink", "terminal_letter", "merge_souls", "online")]
public class DigitalTrainingComputerStart : CutsceneStateMachine
{
	[ShowInEditor, Serialize, GameAssetId<SpriteAsset>]
	private readonly Guid _bigComputerPortrait;

	/// <summary>
	/// Edge flag, so terminal_blink fires once each time the blinking title turns visible rather
	/// than on every shown frame.
	/// </summary>
	private bool _blinked;
	/// <summary>
	/// Letter total from the previous DrawTerminal1 frame; a change means typing advanced.
	/// </summary>
	private int _lastLength;

	[Serialize]
	private readonly LocalizedString _terminalTitle = new();

	[Serialize]
	private readonly SituationComponent _terminalLogs = new();

	/// <summary>
	/// Per text line, a palette color index and a delay in seconds after _computerStart; lines past
	/// the eighth wrap round by the modulo below.
	/// </summary>
	private readonly ComputerTerminalMessage[] _terminalMessages =
	[
		new(3, 1f),
		new(3, 3f),
		new(10, 3.5f),

		new(3, 6f),
		new(4, 8f),
		new(12, 11f),
		new(12, 11.5f),
		new(12, 12f)
	];

	private float _computerStart = -1f;

	public DigitalTrainingComputerStart()
	{
		State(Go);
	}

	/// <summary>
	/// Endless per-frame input feedback loop; Go stops it through the handle RunCoroutine returns.
	/// </summary>
	private IEnumerator<Wait> DoComputerSounds(ComputerSounds sounds)
	{
		Direction? lastDirectionMoved = null;
		while (true)
		{
			if (RoadInputServices.PressedForward())
			{
				// A forward press plays a glitch noise 15% of the time, otherwise the select
				// sound.
				if (Game.Random.TryWithChanceOf(0.15f))
					SoundServices.Play(LibraryServices.GetUiSoundDatabase().GlitchNoiseEffect);
				else
					SoundServices.Play(sounds.Select);
			}

			//HOVER:       Selection navigation
			var joystick = Game.Input.GetAxis(100).Value;
			if (joystick != Vector2.Zero)
			{
				var direction = DirectionHelper.FromVector(joystick);
				// Hover sounds only when the stick's direction changes; centering the stick clears
				// lastDirectionMoved, so pushing the same way again replays it.
				if (direction != lastDirectionMoved)
				{
					SoundServices.Play(sounds.Hover);
					lastDirectionMoved = direction;
				}
			}
			else
				lastDirectionMoved = null;

			if (RoadInputServices.PressedExit())
				SoundServices.Play(sounds.ProgramClose);

			yield return Wait.NextFrame;
		}
	}

	private IEnumerator<Wait> Go()
	{
		// Variables
		var sounds = LibraryServices.GetUiSoundDatabase().ComputerSounds;
		var renderContext = RoadRenderServices.TryGetRoadRenderContext();
		// Without a Road render context the noise, glitch and palette effects cannot be applied,
		// so the cutscene stops here.
		if (renderContext is null)
			yield break;

		var computerCounter = CoroutineServices.RunCoroutine(World, DoComputerSounds(sounds));
		RoadEffectServices.SetNoise(renderContext, true, true);
		yield return Wait.ForSeconds(0.05f);

		// Reveal the terminal
		RoadEffectServices.SetNoise(renderContext, false, false);
		Entity.SendAnimationEventMessage("online");
		// The clock is reset before DrawTerminal1 is installed, so its flash windows and line
		// delays count from this moment; the 13 s wait outlasts the last 12 s delay.
		_computerStart = Game.Now;
		Entity.SetCustomDraw(DrawTerminal1);
		yield return Wait.ForSeconds(13f);

		SoundServices.Stop(SoundLayer.Music, false);
		SoundServices.Stop(SoundLayer.Speech, false);
		SoundServices.Stop(sounds.Ambience);
		computerCounter.Stop(World);
		RoadEffectServices.SetNoise(renderContext, true, true);
		yield return Wait.ForSeconds(0.05f);


		//   Merge Souls   
		var roadContext = RoadRenderServices.TryGetRoadRenderContext();
		roadContext.AddPaletteLayer(300,
			new PaletteLayer("computer", new SinglePalette("palette_digital"), PaletteTarget.Main, 0.4f));
		roadContext.AddPaletteLayer(301, new PaletteLayer("computer mask", new SinglePalette("palette_cozy_green"),
			PaletteTarget.Mask, 0.2f));
		Entity.SendAnimationEventMessage("merge_souls");
		// Reset again so DrawTerminal2's 1.33 s, 2 to 3 s and 3.4 s stages count from this swap.
		_computerStart = Game.Now;
		Entity.SetCustomDraw(DrawTerminal2);
		yield return Wait.ForSeconds(3.7f);

		LevelServices.SwitchScene(LibraryServices.GetRoadLibrary().Cross.DigitalTraining);
	}

	private void DrawTerminal1(RenderContext render)
	{
		if (render is not RoadRenderContext roadRender)
			return;

		var elapsed = Game.Now - _computerStart;

		// Flashes
		float glitch = 0f;
		// Glitch is 0.25 only inside two 0.1 s windows starting at 8 s and 11 s, and is set back
		// to 0 on every other frame.
		if (elapsed is > 8f and < 8.1f or > 11f and < 11.1f)
			glitch = 0.25f;
		RoadEffectServices.SetGlitch(roadRender, glitch);

		// The background flashes to color 10 for 0.1 s at 3.9 s and at 9 s, and otherwise stays
		// color 1.
		if (elapsed is > 9f and < 9.1f or > 3.9f and < 4f)
			RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds,
				new DrawInfo(Palette.Colors[10], 0.1f));
		else
			RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds,
				new DrawInfo(Palette.Colors[1], 0.1f));


		// Blinking text
		if (Calculator.Blink(2f, true))
		{
			if (!_blinked)
			{
				Entity.SendAnimationEventMessage("terminal_blink");
				_blinked = true;
			}

			RenderServices.DrawText(render.UiBatch, 11, (string)_terminalTitle,
				new Vector2(40, 50), new DrawInfo(Palette.Colors[6], 0.09f));
		}
		else
			_blinked = false;

		// Text
		var lines = DialogueServices.FetchAllLines(World, Entity, _terminalLogs);
		int i = 0;
		// Lines start at y 68 and step 17; non-text lines skip before the step, so they take no
		// row and no _terminalMessages entry.
		float y = 68;

		int totalLength = 0;

		void DrawTerminalText(string text, float delta, float y, int color)
		{
			// Typing runs at 140 letters per second, capped at the text length plus 2 for the "$ "
			// prefix; for example, 0.1 s after a line's delay, 14 letters show.
			var letters = (int)(delta * 140);
			if (letters > text.Length + 2)
				letters = text.Length + 2;

			totalLength += letters;

			string prefix = $"<c={Palette.Colors[2]}>$ </c>";

			// After 11 s an extra, heavier-glitched copy in color 12 is drawn, stretched
			// horizontally by 0.2 per second, so its scale reaches 1.3 at 12 s.
			if (elapsed > 11)
				RenderServices.DrawText(render.UiBatch, 11, "<glitch=.7/>" + prefix + text,
					new Vector2(40, y), -1, letters,
					new DrawInfo(Palette.Colors[12], 0.09f)
					{
						Scale = new Vector2(1.1f + 0.2f * (elapsed - 11), 1.1f)
					});

			if (elapsed > 8)
				RenderServices.DrawText(render.UiBatch, 11, "<glitch=.3/>" + prefix + text,
					new Vector2(40, y), -1, letters,
					new DrawInfo(Palette.Colors[color], 0.09f));
			else
				RenderServices.DrawText(render.UiBatch, 11, prefix + text,
					new Vector2(40, y), -1, letters,
					new DrawInfo(Palette.Colors[color], 0.09f));
		}

		foreach (var line in lines)
		{
			if (!line.IsText)
				continue;

			var message = _terminalMessages[i++ % _terminalMessages.Length];

			// Only draw once the delay has passed
			if (elapsed > message.Delay)
			{
				var delta = elapsed - message.Delay;

				DrawTerminalText(line.Text.HasValue ? (string)line.Text.Value : null, delta, y, message.Color);
			}

			y += 17;
		}

		// terminal_letter is sent only on frames where new letters appeared since the last frame.
		if (totalLength != _lastLength)
			Entity.SendAnimationEventMessage("terminal_letter");

		_lastLength = totalLength;
	}

	private void DrawTerminal2(RenderContext render)
	{
		if (render is not RoadRenderContext roadRender)
			return;

		RoadEffectServices.SetGlitch(roadRender, 1f);
		RoadEffectServices.SetNoise(roadRender, false, false);

		var elapsed = Game.Now - _computerStart;
		RenderServices.DrawRectangle(render.UiBatch, render.Camera.Bounds.AtPosition(Vector2.Zero),
			new DrawInfo(Palette.Colors[1], 0.1f));

		var center = (Vector2)(render.Camera.Size / 2f);
		var dist = 60;

		// For the first 1.33 s both portraits play their non-looping appear animations, 60 px left
		// and right of center, timed from _computerStart.
		if (elapsed < 1.33f)
		{
			RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(-dist, 0),
				new DrawInfo(0.09f),
				new AnimationInfo("appear", _computerStart)
				{
					Loop = false,
					UseScaledTime = true
				});

			RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait, center + new Vector2(dist, 0),
				new DrawInfo(0.09f),
				new AnimationInfo("sword-appear", _computerStart)
				{
					Loop = false,
					UseScaledTime = true
				});

			return;
		}


		if (elapsed > 3.4f)
		{
			// After 3.4 s the left portrait shakes by high-frequency sine offsets with a ±5% scale
			// wobble, while the right one jitters by a random 0 to 2 px every frame.
			RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait,
				center + new Vector2(-MathF.Sin(elapsed * 231), -MathF.Cos(elapsed * 31)),
				new DrawInfo(0.09f)
				{
					Scale = new Vector2(1f + 0.05f * MathF.Sin(elapsed * 5), 1f + 0.05f * MathF.Cos(elapsed * 3))
				}, new AnimationInfo("idle"));

			RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait,
				center + new Vector2(Game.Random.NextSingle() * 2f, Game.Random.NextSingle() * 2f),
				new DrawInfo(0.09f), new AnimationInfo("sword-idle"));
		}
		else
		{
			// ClampTime gets elapsed minus 2 against a 1 s span, so the portraits' offset from
			// center shrinks from dist as elapsed moves from 2 to 3.
			var delta = 1 - Calculator.ClampTime(elapsed - 2f, 1f);
			//They're starting to fade away.
			RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait,
				center + new Vector2(-dist * delta, 0),
				new DrawInfo(0.09f), new AnimationInfo("idle"));

			RenderServices.DrawSprite(render.UiBatch, _bigComputerPortrait,
				center + new Vector2(dist * delta, 0),
				new DrawInfo(0.09f), new AnimationInfo("sword-idle"));
		}
	}
}
