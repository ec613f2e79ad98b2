using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using System.Numerics;
using Road.Services;
using Road.Components;
using Road.Messages;

namespace Road.StateMachines;

public class BathCutscene : CutsceneStateMachine
{
	[Serialize]
	[HideInEditor]
	private bool _bathTaken;

	public BathCutscene()
	{
		State(Idle);
	}

	public IEnumerator<Wait> Idle()
	{
		// Polls each frame until OnMessage sets the flag.
		while (!_bathTaken)
		{
			yield return Wait.NextFrame;
		}

		yield return GoTo(Shower);
	}

	public IEnumerator<Wait> Shower()
	{
		Entity? parent = Entity.TryFetchParent();

		if (parent == null)
		{
			// The flag is reset so Idle does not leave again at once and loop on the same error.
			_bathTaken = false;
			GameLogger.Error("How is the bath cutscene without a parent?");
			yield return GoTo(Idle);
			yield break;
		}

		EntityServices.PlaySpriteAnimation(parent, "bath");

		// Get the player to hide them.
		Entity player = World.GetUniqueEntityPlayer();
		Entity? meetingPosition = parent.TryFetchChild("Player");
		// The player is moved only when a "Player" child with a valid position exists; hiding
		// happens either way.
		if (meetingPosition is not null && EntityServices.GetGlobalPositionIfValid(meetingPosition) is var playerPosition && playerPosition is Vector2 playerPositionValue )
		{
			player.SetPosition(playerPositionValue);   // to the meeting position
		}
		player.SetFacing(Direction.Right);               // facing fixed direction
		player.SetAlpha(0);                              // fully hidden

		// Freeze all things involving the player so they cannot move or open menu
		using (CinematicBorder border = new(World))
		{
			using (FreezeForCutscene _freeze = new(World, FreezeForCutsceneFlags.StopPlayer))
			{
				// If the advance-time UI was showing, the pause after it is half a second shorter,
				// since time has already passed on screen.
				bool wait = true;

				while (World.TryGetUniqueAdvanceTimeUiShowing() != null)
				{
					wait = false;
					yield return Wait.NextFrame;
				}

				// Wait for dramatic effect.
				yield return Wait.ForSeconds(wait ? 2.5f : 2f);

				// Start animation

				EntityServices.PlaySpriteAnimation(parent, "exit", "h-idle");

				yield return Wait.ForMessage<AnimationEventMessage>(parent, timeout: 3f);

				// Wait until next frame to avoid race otherwise it will trigger the same event.
				yield return Wait.NextFrame;

				// The first message and the second are separate animation events; the extra frame
				// keeps the first one from satisfying both waits.
				yield return Wait.ForMessage<AnimationEventMessage>(parent, timeout: 3f);

				// Start transitioning out. This might break if you've changed the length of the animation.
				player.RemoveAlpha();

				// Wait for the break activity to be done.
				yield return Wait.ForMessage<AnimationCompleteMessage>(parent);
			}
		}

		_bathTaken = false;

		// Runs only after the freeze and border are disposed, so the slot advances once control is
		// back.
		PlayerServices.AfterSlotAdvance();

		// Exit the cutscene.
		yield return GoTo(Idle);
	}

	protected override void OnMessage(IMessage message)
	{
		base.OnMessage(message);
		if (message is OnBreakActivityChosenMessage msg)
		{
			_bathTaken = true;
		}
	}
}
