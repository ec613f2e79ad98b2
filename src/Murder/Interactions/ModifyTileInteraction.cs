/*
 * When triggered, starts a coroutine on the interacted entity that rewrites the tiles under its
 * collider: it sets the tile grid value, marks map cells as static collision on the tileset's
 * layer and can force a floor kind. The coroutine stops with a logged error if the world has no
 * map, no tile grid entities or no tileset. It then waits one frame, waits out any freeze-world
 * cutscene and waits until the entity is off camera, skipping each of the last two waits when the
 * matching flag is set.
 */
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using System.Collections.Generic;
using System.Collections.Immutable;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Bang;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Assets.Graphics;
using Murder.Utilities.Attributes;
using Road.Core;
namespace Murder.Interactions;

/// <summary>
/// Bit flags; both can be combined to skip both waits.
/// </summary>
[Flags]
public enum ModifyTileFlags
{
    None = 0,
    TriggerWhileOnCutscene = 1 << 0,
    TriggerWhileOnCamera  = 1 << 1,
}

[Requires(typeof(ColliderComponent))]
public readonly struct ModifyTileInteraction : IInteraction
{
    [Tooltip("The index of the tile within the world")]
    public readonly int TileIndex = 0;

    public readonly bool Override = false;

    public readonly ModifyTileFlags Flags = ModifyTileFlags.None;

    #region Neverway
    [Default("Force floor to")]
    public readonly FloorKind? Floor = null;
    #endregion

    public ModifyTileInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted is null)
        {
            return;
        }
        interacted!.RunCoroutine(UpdateTile(world, interacted, TileIndex, Floor, Override, Flags));
    }

    public static IEnumerator<Wait> UpdateTile(World world, Entity interacted, int tileIndex, FloorKind? floor, bool @override, ModifyTileFlags flags)
    {
        Map? map = world.TryGetUniqueMap()?.Map;

        if (map is null)
        {
            GameLogger.Error("Tried to find a map?");
            yield break;
        }
        var gridEntities = world.GetEntitiesWith(typeof(TileGridComponent));

        if (gridEntities.Length == 0)
        {
            GameLogger.Error("Tried to set a tile without any grid entity?");
            yield break;
        }

        if (world.TryGetUniqueTileset()?.Tilesets is not ImmutableArray<Guid> tilesets)
        {
            GameLogger.Error("Tried to set a tile without any tileset entity?");
            yield break;
        }

        yield return Wait.NextFrame;

        bool waitUntilExitCutscene = !flags.HasFlag(ModifyTileFlags.TriggerWhileOnCutscene);
        while (waitUntilExitCutscene && world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            yield return Wait.NextFrame;
        }

        int value = 0;
        int layer = 0;
        // The tile index picks both a bit and a tileset: index 2 writes 1 << 2 = 4 and uses that
        // tileset's collision layer. An index outside the tileset list leaves value and layer at
        // 0.
        if (tileIndex >= 0 && tileIndex < tilesets.Length)
        {
            TilesetAsset tileset = Game.Data.GetAsset<TilesetAsset>(tilesets[tileIndex]);
            value = 1 << tileIndex;
            layer = tileset.CollisionLayer;
        }

        // The collider box is turned into grid cells before the camera wait, so the cells written
        // are the ones under the entity at this point.
        IntRectangle boundingArea = interacted.GetColliderBoundingBox().ToGrid();

        bool waitUntilExitCamera = !flags.HasFlag(ModifyTileFlags.TriggerWhileOnCamera);

        while (waitUntilExitCamera && interacted.HasInCamera())
        {
            yield return Wait.NextFrame;
        }

        interacted.RemoveInteractOnRuleMatch();
        // Width and Height are exclusive ends: a box at X 3 with Width 2 covers columns 3 and 4,
        // and each cell is written into every grid whose rectangle contains it.
        for (int i = boundingArea.X; i < boundingArea.X + boundingArea.Width; ++i)
        {
            for (int j = boundingArea.Y; j < boundingArea.Y + boundingArea.Height; ++j)
            {
                Point pos = new(i, j);

                foreach (var entity in gridEntities)
                {
                    TileGridComponent c = entity.GetTileGrid();

                    var grid = c.Grid;

                    if (c.Rectangle.Contains(pos))
                    {
                        grid.SetGridPosition(pos, value, @override);
                        map.SetOccupiedAsStatic(i, j, layer, @override);

                        if (floor.HasValue)
                        {
                            map.SetFloorAt(i, j, (int)floor.Value);
                        }
                    }
                }
            }
        }
    }
}
