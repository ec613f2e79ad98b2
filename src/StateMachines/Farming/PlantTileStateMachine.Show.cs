using System.Collections.Immutable;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines.Farming;

public partial class PlantTileStateMachine
{
    /// <summary>
    /// Opens the seed strip above the tile; confirming plants the selected seed (its recipe is
    /// spent and the tile becomes the processing prefab), cancelling closes the strip.
    /// </summary>
    public IEnumerator<Wait> Show()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RefreshSeeds(save);
        if (_recipes.IsEmpty)
        {
            yield return GoTo(Idle);
        }

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        _position = Entity.GetGlobalPosition();
        _open = Game.NowUnscaled;
        _close = float.MaxValue;
        Entity.SetCustomDraw(Draw);

        // Lets the press that opened the strip go by.
        yield return Wait.NextFrame;

        CraftingRecipeAsset? planted = null;
        while (!_exit)
        {
            if (Game.Input.HorizontalMenu(ref _menu))
            {
                planted = _recipes[_menu.Selection].Asset();
                _exit = true;
            }
            else if (_menu.Canceled)
            {
                _exit = true;
            }

            yield return Wait.NextFrame;
        }

        _close = Game.NowUnscaled;
        yield return Wait.ForSeconds(0.1f);
        Entity.RemoveCustomDraw();

        if (planted is not null && ProcessingPrefab.TryAsset is { } processing)
        {
            save.MakeRecipe(planted.Guid);
            ItemServices.SpendRecipe(World, planted, new ItemServices.InventoryInformation(World));

            var output = planted.Output.Info;
            processing.Replace(World, Entity, new ProcessingItemComponent(
                planted.Output.Items ?? ImmutableArray<ItemStack>.Empty,
                save.TimeInSlots,
                output.GetProcessingTimeInSlots(),
                planted.Output.WaitForInteractionProperties,
                IdlePrefab,
                new System.Numerics.Vector2(0, 2),
                output.Experience ?? new ExperienceInfo(),
                planted.Output.AddInteractionOnComplete) { CropRecipe = planted.Guid });

            // A seed with crop data grows by days: the tile tracks them and shows the crop as its
            // "Plant" child.
            if (FarmServices.TryGetCropData(planted.Guid, out CropData cropData))
            {
                Entity.SetCrop(0, save.Time.Day);
                AddCropAsChild(World, Entity, cropData);
            }
            yield break;
        }

        yield return GoTo(Idle);
    }
}
