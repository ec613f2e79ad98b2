/*
 * Adds or removes a buff on the player through the save data, either when triggered as an
 * interaction or when Apply is called directly. Interact ignores the two entities it is given and
 * looks up the unique player, doing nothing if there is none. Apply then routes by kind to the
 * save's add or remove call, with RemoveAll asking for the whole stack to be dropped.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Diagnostics;
using Road.Assets;
using Road.Services;
using Murder.Attributes;

namespace Road.Interactions.Buffs;

public readonly struct ApplyBuffInteraction
    : IInteraction
{
    public readonly ModifyBuffKind Kind = ModifyBuffKind.Add;
    
    [GameAssetId<BuffAsset>]
    public readonly Guid BuffGuid = Guid.Empty;

    public ApplyBuffInteraction() { }
    
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var player = world.TryGetUniqueEntityPlayer();

        if (player is null)
        {
            return;
        }
        
        Apply(world, player, BuffGuid, Kind);
    }

    public static void Apply(World world, Entity player, Guid buff, ModifyBuffKind kind)
    {
        var save = SaveServices.GetOrCreateSave();
        
        switch (kind)
        {
            case ModifyBuffKind.Add:
                save.AddBuff(world, player, buff);
                break;
            case ModifyBuffKind.Remove:
                save.RemoveBuff(world, player, buff);
                break;
            case ModifyBuffKind.RemoveAll:
                save.RemoveBuff(world, player, buff, removeAllFromStack: true);
                break;
        }
    }
}
