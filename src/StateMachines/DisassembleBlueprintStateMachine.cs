/*
 * Lets the player steer a pulsing cursor over a blueprint area and pick a solid object to
 * disassemble. Plan pushes the crafting UI scenario, freezes the player, and then loops once per
 * frame: it checks collisions under the cursor, handles cancel and submit, and moves the cursor
 * within the area. A separate custom-draw entity redraws the outline, the highlight and the label
 * each frame, reading Plan's captured locals and the _currentlyColliding field. On confirm, that
 * draw entity is kept alive to run the disassembly coroutine; on cancel it is destroyed along with
 * this entity.
 */
using Bang.StateMachines;
using Murder.Utilities.Attributes;
using System.Diagnostics.CodeAnalysis;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Input;
using Murder.Core.Physics;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Core.Graphics;
using Road.Assets;
using Road.Components;
using Road.Components.Blueprints;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using Bang;
using Road.Core.Input;

namespace Road.StateMachines;

[RuntimeOnly]
[DoNotPersistOnSave]
public partial class DisassembleBlueprintStateMachine : StateMachine
{
	/// <summary>
	/// Written by CheckForCollisionsAt on each loop pass and read by the draw callback, so the
	/// highlight always reflects the latest check.
	/// </summary>
	private NodeInfo<Entity>? _currentlyColliding;
	/// <summary>
	/// Reused buffer for quadtree queries, cleared before each query instead of allocating a new
	/// list every frame.
	/// </summary>
	private readonly List<NodeInfo<Entity>> _cachedCollisions = [];

	public DisassembleBlueprintStateMachine()
	{
		State(Plan);
	}

	public IEnumerator<Wait> Plan()
	{
		// Popped after the loop, so both the cancel path and the confirm path restore the previous
		// scenario.
		SaveServices.PushScenario(GameUiState.Crafting);
		Entity.SetAlpha(0.6f);

		// Freeze all things involving the player so they cannot move or open menu
		using FreezeForCutscene _freeze = new(World, FreezeForCutsceneFlags.StopPlayer);

		// Fetch the area entity and the flags.
		Entity areaEntity = EntityServices.FetchTarget(Entity, World, "Blueprint Area");

		(BlueprintAreaFlags blueprintAreaFlags, IntRectangle[] areas) = BlueprintStateMachine.GetBlueprintPropertiesAndArea(areaEntity);
		// With snapping, gridPosition is in cells and size is one cell. Without it, both are in
		// pixels.
		bool useGridUnits = !blueprintAreaFlags.HasFlag(BlueprintAreaFlags.DoNotSnapToGrid);

		// These represent the real position on the map.
		Point size = Point.One;
		Vector2 gridPosition = Entity.GetGlobalPosition();
		Vector2 previousPosition = gridPosition;

		if (useGridUnits)
		{
			// previousPosition stays in pixels because CalculateSmoothPosition lerps in pixels.
			// For example, cell (3,2) with a cell size of 16 gives (48,32).
			gridPosition = GridHelper.ToGrid(gridPosition);
			previousPosition = gridPosition * Grid.CellSize;

			// Snap it to the grid before we go.
			SnapToGridPosition(gridPosition);
		}
		else
		{
			// In pixel mode, a one-cell cursor is CellSize pixels on each side.
			size *= Grid.CellSize;
		}

		// Used by the lerp.
		float movementTime = Game.NowUnscaled;

		// Check colliding.
		bool isColliding = false;

		// Captured by the draw lambda, so each frame can clear the previous frame's highlight
		// before applying a new one.
		Entity? lastCollidedEntity = null;

		// Custom draw now sets the entity
		Entity customDraw = World.AddEntity(new CustomDrawComponent(render =>
		{
			// This represents the position being displayed on screen.
			Vector2 smoothPosition = CalculateSmoothPosition(gridPosition, previousPosition, movementTime, useGridUnits);

			// Draw the entity at the position it's going to go to
			float pulsate = 0 + (0.2f * MathF.Sin(Game.NowUnscaled * 10));
			RenderServices.DrawRectangleOutline(render.FloorBatch, new Rectangle(
				smoothPosition - pulsate * Grid.HalfCellDimensions / 2f,
				Vector2.One * Grid.CellSize * (1 + pulsate * 0.5f)),
				Palette.Colors[8], 2);

			// The position moves around quite a lot so the entity doesn't actually follow the player unless it's doing this
			Entity.SetGlobalPosition(smoothPosition + Vector2.One * 0.5f * Grid.CellSize);

			// Clearing and reapplying the highlight every frame drops it as soon as the cursor
			// leaves a target.
			if (lastCollidedEntity is not null)
			{
				lastCollidedEntity.RemoveHighlightSprite();
			}

			lastCollidedEntity = null;
			if (_currentlyColliding is var nodeInfo && nodeInfo.HasValue &&
					nodeInfo.Value.EntityInfo.HasDisassemblable())
			{
				// Show interactable.
				bool isBusy = IsBusy(nodeInfo.Value.EntityInfo);
				// Busy targets get a different colour and a busy label, and the submit check below
				// also rejects them.
				Color color = isBusy ? Palette.Colors[2] : Palette.Colors[8];

				nodeInfo.Value.EntityInfo.SetHighlightSprite(color);
				lastCollidedEntity = nodeInfo.Value.EntityInfo;

				if (isBusy)
				{
					RenderServices.DrawText(render.GameUiBatch,
					11,
					"Busy processing...",
					nodeInfo.Value.EntityInfo.GetGlobalPosition() + new Vector2(0, -10),
					new DrawInfo(0.55f)
						{
							Origin = new Vector2(0.5f, 1f),
							Color = Palette.Colors[3],
							Shadow = Palette.Colors[1],
							Outline = Palette.Colors[1],
						});
				}
				else
				{
					RenderServices.DrawText(render.GameUiBatch,
					11,
					RoadGame.Resources.Crafting.Disassemble,
					nodeInfo.Value.EntityInfo.GetGlobalPosition() + new Vector2(0, -10),
					new DrawInfo(0.55f)
						{
							Origin = new Vector2(0.5f, 1f),
							Color = Palette.Colors[8],
							Shadow = Palette.Colors[1],
							Outline = Palette.Colors[1],
						});
				}
			}
		}));


		// Draw the tiles
		if (!blueprintAreaFlags.HasFlag(BlueprintAreaFlags.DoNotDrawArea))
		{
			areaEntity.SetRenderCollidersAtTiles(LibraryServices.GetRoadLibrary().BlueprintGridTileset);
		}

		UiSoundDatabaseAsset ui = LibraryServices.GetUiSoundDatabase();

		var save = SaveServices.GetOrCreateSave();

		// Decides after the loop whether customDraw must be destroyed here.
		bool confirmed = false;
		// Select on certain dimensions.
		while (true)
		{
			// Check for collisions on the new position.
			isColliding = CheckForCollisionsAt(gridPosition, size, ref _currentlyColliding, useGridUnits);

			// Cancel is tested before submit, so pressing both on the same frame exits without
			// disassembling.
			if (Game.Input.Down(InputButtons.Cancel))
			{
				areaEntity.RemoveRenderCollidersAtTiles();
				lastCollidedEntity?.RemoveHighlightSprite();

				// Play exited sound.
				SoundServices.Play(ui.Back);

				break;
			}

			// Requires that this frame's collision check found a target that is not processing an
			// item and still has a disassemblable component.
			if (Game.Input.Down(InputButtons.Submit) && isColliding &&
					_currentlyColliding is { } target && !IsBusy(target.EntityInfo) &&
					target.EntityInfo.TryGetDisassemblable() is { } d)
			{
				confirmed = true;

				// Play selected.
				SoundServices.Play(ui.CraftDisassemble);

				// Stops the overlay but keeps the entity as host for the coroutine, which is why
				// it is not destroyed when confirmed is true.
				customDraw.RemoveCustomDraw();
				CoroutineServices.RunCoroutine(customDraw, DisassembleTarget(target, d, save));
				break;
			}

			// Move by direction.
			{
				Point offset = Point.Zero;

				// Each axis adds -1, 0 or 1, so pressing both axes moves the cursor diagonally.
				VirtualAxis axis = Game.Input.GetAxis(InputAxis.Ui);

				if (axis.PressedX)
				{
					offset.X += Math.Sign(axis.Value.X);
				}

				if (axis.PressedY)
				{
					offset.Y += Math.Sign(axis.Value.Y);
				}

				// If changed position
				if (offset != Point.Zero)
				{
					if (!useGridUnits)
					{
						// Free movement steps half a cell in pixels.
						offset *= Grid.HalfCellSize;
					}

					// And the new position is valid in terms of the area limit
					if (GeometryServices.IsValidPosition(areas, gridPosition + offset, size))
					{
						// Update the smooth lerping.
						previousPosition = CalculateSmoothPosition(gridPosition, previousPosition, movementTime, useGridUnits);
						// Restarting the lerp from the currently displayed position avoids a jump
						// when the cursor moves mid-animation.
						movementTime = Game.NowUnscaled;

						// Update the position.
						gridPosition += offset;
					}
				}

				// Moved the cursor, moved the visual effect.
			}

			yield return Wait.NextFrame;
		}

		SaveServices.PopScenario(GameUiState.Crafting);

		areaEntity.RemoveRenderCollidersAtTiles();
		// Destroying the state machine's own entity ends it.
		Entity.Destroy();

		if (!confirmed)
		{
			customDraw.Destroy();
		}
	}

	/// <summary>
	/// Builds the query rectangle in pixels, one pixel smaller than the cursor. In grid mode, cell
	/// (3,2) with a cell size of 16 gives a 15×15 rectangle at (48,32). Returns true for the first
	/// solid collider other than this entity whose parent or self is disassemblable, preferring the
	/// parent.
	/// </summary>
	bool CheckForCollisionsAt(Vector2 position, Point size, [NotNullWhen(true)] ref NodeInfo<Entity>? currentlyColliding, bool useGridUnits)
	{
		currentlyColliding = null;

		Quadtree quadtree = World.GetUniqueQuadtree().Quadtree;

		Rectangle rect;
		if (useGridUnits)
		{
			rect = new Rectangle(position * Grid.CellSize, size * (Grid.CellSize - 1));
		}
		else
		{
			rect = new Rectangle(position, (Vector2)size - Vector2.One);
		}

		_cachedCollisions.Clear();
		quadtree.GetCollisionEntitiesAt(rect, _cachedCollisions);

		foreach (NodeInfo<Entity> nodeInfo in _cachedCollisions)
		{
			if (nodeInfo.EntityInfo.EntityId != this.Entity.EntityId &&
										nodeInfo.BoundingBox.Touches(rect) &&
										nodeInfo.EntityInfo.TryGetCollider() is ColliderComponent colliderComponent && colliderComponent.Layer.HasFlag(Murder.Core.Physics.CollisionLayersBase.SOLID))
			{
				// Prefer the parent when it is the one that can be disassembled.
				Entity disassemblableEntity = nodeInfo.EntityInfo;
				if (nodeInfo.EntityInfo.TryFetchParent() is Entity parent && parent.HasDisassemblable())
				{
					disassemblableEntity = parent;
				}

				if (disassemblableEntity.HasDisassemblable())
				{
					// The collided child's bounding box is kept even when the parent is chosen as
					// the target.
					currentlyColliding = new NodeInfo<Entity>(disassemblableEntity.EntityId, disassemblableEntity, (IntRectangle)nodeInfo.BoundingBox);
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Moves from previousPosition toward the target in pixels with a cubic ease, driven by
	/// unscaled time clamped against 0.2 seconds. It reaches the target once that time has elapsed.
	/// </summary>
	private static Vector2 CalculateSmoothPosition(Vector2 gridPosition, Vector2 previousPosition, float movementTime, bool isUsingGridUnits)
	{
		if (isUsingGridUnits)
		{
			gridPosition *= Grid.CellSize;
		}
		return Vector2.Lerp(previousPosition, gridPosition, Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - movementTime, 0.2f)));
	}

	private void SnapToGridPosition(Vector2 gridPosition)
	{
		// The half-cell offset centres the entity in its cell. For example, cell (3,2) with a cell
		// size of 16 gives (56,40).
		Entity.SetGlobalPosition((gridPosition + Vector2.One * 0.5f) * Grid.CellSize);
	}

	private Entity CreateParticles(Rectangle dimensions)
	{
		AssetRef<ParticleSystemAsset> particle = LibraryServices.GetRoadLibrary().OnBuildParticle;
		Vector2 position = dimensions.CenterLeft;

		return World.AddEntity(new IComponent[]
		{
			new PositionComponent(position),
			new ParticleSystemComponent(particle.Guid, false),
			new DoNotPersistEntityOnSaveComponent()
		});
	}

	/// <summary>
	/// Any entity holding a processing item counts as busy and cannot be disassembled.
	/// </summary>
	bool IsBusy(Entity e) => e.HasProcessingItem();
}
