/*
 * Keeps a pair of flags for each tutorial, one for a request and one for completion, plus two
 * prompt counters. IsRequested and IsCompleted map a Tutorial value onto the matching field. Clear
 * withdraws four requests through the save services instead of writing fields on this instance.
 */
using Murder.Core.Dialogs;
using Murder.Diagnostics;

namespace Road.Core.Blackboards;


[Blackboard("Tutorial", false)]
public class TutorialBlackboard : IBlackboard
{
    public const string Name = "Tutorial";

    public bool Sword;
    public bool SwordCompleted;

    public bool Interact;
    public bool InteractCompleted;

    public bool Shovel;
    public bool ShovelCompleted;

    public bool UseItem;
    public bool UseItemCompleted;
    public bool Equip;
    public bool EquipCompleted;
    
    /// <summary>
    /// Both counters start at zero, and no code here reads or raises them.
    /// </summary>
    public int TimesPromptedEquipTutorial = 0;
    public int TimesPromptedUseItemTutorial = 0;

    public bool Dash;
    public bool DashCompleted;

    public bool Plant;
    public bool PlantCompleted;

    public bool ShopInfo;
    public bool ShopInfoCompleted;

    public bool ShopReturn;
    public bool ShopReturnCompleted;

    public bool Fish;
    public bool FishCompleted;

    public bool EquipBackpack;
    public bool EquipBackpackCompleted;
    public bool MoveBike;
    public bool MoveBikeCompleted;
    
    /// <summary>
    /// Combines the Tutorial and NotUnique flags into one kind.
    /// </summary>
    public BlackboardKind Kind => BlackboardKind.Tutorial | BlackboardKind.NotUnique;


    internal bool IsRequested(Tutorial tutorial)
    {
        // Any Tutorial value without an arm here falls to the default arm and reads as not
        // requested.
        return tutorial switch
        {
            Tutorial.Sword => Sword,
            Tutorial.Interact => Interact,
            Tutorial.Shovel => Shovel,
            Tutorial.UseItem => UseItem,
            Tutorial.Dash => Dash,
            Tutorial.Equip => Equip,
            Tutorial.Plant => Plant,
            Tutorial.ShopInfo => ShopInfo,
            Tutorial.ShopReturn => ShopReturn,
            Tutorial.Fish => Fish,
            Tutorial.EquipBackpack => EquipBackpack,
            Tutorial.MoveBike => MoveBike,
            _ => false,
        };
    }

    internal bool IsCompleted(Tutorial tutorial)
    {
        // Mirrors IsRequested case for case but reads the Completed fields, so the request and
        // completion of one tutorial are read independently.
        return tutorial switch
        {
            Tutorial.Sword => SwordCompleted,
            Tutorial.Interact => InteractCompleted,
            Tutorial.Shovel => ShovelCompleted,
            Tutorial.UseItem => UseItemCompleted,
            Tutorial.Dash => DashCompleted,
            Tutorial.Equip => EquipCompleted,
            Tutorial.Plant => PlantCompleted,
            Tutorial.ShopInfo => ShopInfoCompleted,
            Tutorial.ShopReturn => ShopReturnCompleted,
            Tutorial.Fish => FishCompleted,
            Tutorial.EquipBackpack => EquipBackpackCompleted,
            Tutorial.MoveBike => MoveBikeCompleted,
            _ => false,
        };
    }
    
    internal void Clear()
    {
        // Each call passes false to SaveServices.RequestTutorial for one tutorial. Only Sword,
        // Interact, Shovel and Plant are withdrawn, and no Completed field is written here.
        Services.SaveServices.RequestTutorial(Tutorial.Sword, false);
        Services.SaveServices.RequestTutorial(Tutorial.Interact, false);
        Services.SaveServices.RequestTutorial(Tutorial.Shovel, false);
        Services.SaveServices.RequestTutorial(Tutorial.Plant, false);
    }

}
