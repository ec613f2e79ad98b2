/*
 * Polls every frame until the player is inside this entity. It then stops the player and shows a
 * cinematic border while it starts the "computer" child and moves the player to the "respawn"
 * anchor between disappear and appear animations. Last, it sets the
 * TriedExitingEarlyAtTrainingArea gameplay value, advances the computer's dialog and goes back to
 * waiting.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;
using Road.Services;

namespace Road.StateMachines;

public class DigitalBlockDoorStateMachine : CutsceneStateMachine
{
	public DigitalBlockDoorStateMachine()
	{State(WaitForClose);}

	public IEnumerator<Wait> WaitForClose()
	{
		// Wait for the player to enter the area
		while (true)
		{
			if (Entity.HasPlayerInside())
				break;
			yield return Wait.NextFrame;
		}
		
		var computer = FetchRequiredChild("computer", nameof(WaitForClose));
		var player = World.GetUniqueEntityPlayer();

		using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
		using (var border = new CinematicBorder(World))
		{
			// Activate computer
			computer.SendStartMessage();

			// Exit the digital training space
			PlayerServices.ResetPlayerSkillOrDashOrInteractions(World, player);
			player.PlayAnimationOverload(["disappear", "appear"]);
			yield return Wait.ForMessage<AnimationCompleteMessage>(player, 1f);
			player.SetGlobalPosition(FetchRequiredAnchor("respawn", nameof(WaitForClose)));
			// The player stays deactivated for one second at the respawn point before reappearing
			// there facing up.
			player.Deactivate();
			yield return Wait.ForSeconds(1f);
			player.Activate();
			player.SetFacing(Direction.Up);
			player.PlayAnimationOverload("appear");
			yield return Wait.ForMessage<AnimationCompleteMessage>(player, 1.5f);

			SaveServices.SetGameplayValue("TriedExitingEarlyAtTrainingArea", true);
			computer.SendNextDialogMessage();
		}
		
		// Both using blocks are disposed before this restart, so the freeze and border end before
		// polling resumes, and entering the area again replays the whole sequence.
		yield return GoTo(() => WaitForClose());
	}
}
