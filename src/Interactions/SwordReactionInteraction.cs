/*
 * Gives the unique sword entity dialogue from up to two situations, which are handled
 * independently. The short situation is turned into lines and sent at once through React. The
 * longer one is stored on the sword as a dialogue trigger, replacing any trigger set before.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Services;

namespace Road.Interactions;

/// <summary>
/// This makes the sword party member have a dialogue, overriding the previously set one if it exists
/// </summary>
public readonly struct SwordReactionInteraction : IInteraction
{
    [Serialize]
    [Default("Add short dialogue")]
    private readonly SituationComponent? _situation = null;

    [Serialize]
    [Default("Add long dialogue")]
    private readonly SituationComponent? _longerSituation = null;

    [Tooltip("Whether it should skip sending this interaction while on a cutscene")]
    [Serialize]
    private readonly bool _skipDuringCutscene = false;
    
    public SwordReactionInteraction() { }
    
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        // A unique freeze-world entity counts as a cutscene in progress. When the flag is set,
        // neither situation is applied.
        if (_skipDuringCutscene && world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            return;
        }
        
        if (_situation is not null)
        {
            React(world, _situation.Value);
        }

        if (_longerSituation is not null)
        {
            // With no sword in the world, the longer situation is silently dropped.
            Entity? sword = world.TryGetUniqueEntitySword();
            if (sword is not null)
            {
                sword.SetSwordDialogueTrigger(_longerSituation.Value);
            }
        }
    }

    /// <summary>
    /// Sends every line fetched for the situation in one reaction message. It returns without
    /// sending anything when there is no sword, when a line entity already exists, or when the
    /// fetch yields zero lines.
    /// </summary>
    public static void React(World world, SituationComponent situation)
    {
        if (world.TryGetUniqueEntitySword() is not {} sword)
        {
            return;
        }
        
        // never queue a sword dialogue while there's another line on screen
        if (world.TryGetUniqueEntityLine() is not null)
        {
            return;
        }
        
        Line[] lines = DialogueServices.FetchAllLines(world, sword, situation);

        if (lines.Length <= 0)
        {
            return;
        }

        sword.SendSwordReactionMessage(lines);
    }
}
