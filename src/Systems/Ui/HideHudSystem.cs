/*
 * Hides or shows the in-game HUD as a whole. ToggleHud flips between the two states. The hidden
 * state is recorded by the presence of a single entity carrying HideHudComponent. Hiding adds that
 * entity and deactivates a fixed list of HUD systems; showing destroys it and reactivates them.
 * The result is then written to the game preferences. Start runs the toggle once when the saved
 * preference asks for a hidden HUD. Update does nothing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components.Ui;
using Road.Data;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Ui;

[Filter(typeof(HideHudComponent))]
public class HideHudSystem : IStartupSystem, IUpdateSystem
{
    /// <summary>
    /// These systems are switched on and off together. A system added here is hidden and shown
    /// along with the rest.
    /// </summary>
    private readonly ImmutableArray<System.Type> _hudSystems =
        ImmutableCollectionsMarshal.AsImmutableArray(new[]
        {
            typeof(HealthBarRendererSystem),
            typeof(HudDayTimeSystem), 
            typeof(HudTopBarsSystem), 
            typeof(HudSkillAndInteractionSystem), 
            typeof(HudMoneySystem), 
            typeof(TutorialSystem), 
            typeof(BuffRendererSystem),
            typeof(HudSwordDialogueSystem)
            
        });
    
    public void Start(Context context)
    {
        if (Game.Preferences is RoadGamePreferences { HideHud: true })
        {
            ToggleHud(context.World);
        }
    }

    public void Update(Context context)
    {

    }
    
    private void ToggleHud(World world)
    {
        bool hideHud = false;
        // An existing marker entity means the HUD is currently hidden, so this branch shows it
        // again.
        if (world.TryGetUniqueEntityHideHud() is Entity entity)
        {
            entity.Destroy();
            foreach (var s in _hudSystems)
            {
                world.ActivateSystem(s);
            }
            
        }
        else
        {
            world.AddEntity(new HideHudComponent());
            foreach (var s in _hudSystems)
            {
                world.DeactivateSystem(s);
            }

            hideHud = true;
        }
                
        // Persisting the new state lets Start hide the HUD again on the next run.
        if (Game.Preferences is RoadGamePreferences{ } pref) 
        {
            pref.HideHud = hideHud;
        }
    }
}
