/*
 * Resolves each anchor name in _positions to a position through the interactor's cutscene, then
 * starts MoveBetween as a coroutine on the interacted entity with the resolved array. A name that
 * fails to resolve is logged and its slot keeps the default zero vector, so the array always has
 * the same length as _positions.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Interactions.Npc;

public readonly struct MoveAroundInteraction : IInteraction
{
	[Anchor]
	[Serialize] private readonly ImmutableArray<string> _positions;
	[Serialize] private readonly FloatRange _interval;

	public MoveAroundInteraction()
	{
		_positions = ImmutableArray<string>.Empty;
		_interval = default;
	}
	public void Interact(World world, Entity interactor, Entity? interacted)
	{
		Vector2[] positions = new Vector2[_positions.Length];
		for (int i = 0; i < _positions.Length; ++i)
		{
			if (CinematicServices.TryGetAnchorPositionFromCutscene(interactor, world, _positions[i]) is Vector2 v)
			{
				positions[i] = v;
			}
			else
			{
				GameLogger.Error($"Unable to find anchor position for {_positions[i]}.");
				continue;
			}
		}

		// Without an interacted entity the positions are still resolved, but no coroutine is
		// started.
		if (interacted != null)
		{
			interacted.RunCoroutine(MoveBetween(interactor, positions));
		}
	}

	public IEnumerator<Wait> MoveBetween(Entity a, Vector2[] positions)
	{
		if (positions.Length == 0)
			yield break;
	}
}
