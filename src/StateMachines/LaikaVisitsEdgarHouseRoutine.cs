/*
 * Sets up Edgar's house for Laika's visit. Go plays the table's animation and activates the fruit
 * and the "Interaction" children of stool1 and stool3, then parks in Sit, which only yields
 * frames. Skip applies the same activations, sets the table to "idle", and places Laika at
 * "p-sit3" and Edgar at "p-sit1" with their drop-shadow and animation overrides cleared. Skip
 * therefore reaches the seated end state directly.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.Systems;

#nullable enable
namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class LaikaVisitsEdgarHouseRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity table = FetchRequiredTarget("table", nameof(Go));
        Entity fruit = FetchRequiredTarget("fruit", nameof(Go));
        Entity stool1 = FetchRequiredTarget("stool1", nameof(Go));
        Entity stool3 = FetchRequiredTarget("stool3", nameof(Go));
        
        table.PlaySpriteAnimation();
        fruit.Activate();
        // A stool without an Interaction child is skipped by the null-conditional call rather than
        // failing.
        stool1.TryFetchChild("Interaction")?.Activate();
        stool3.TryFetchChild("Interaction")?.Activate();

        yield return GoTo(Sit);
    }
    
    protected IEnumerator<Wait> Sit()
    {
        // Sit has no exit of its own; the routine stays here until it is stopped or skipped.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }
    
    protected override void Skip()
    {
        Entity table = FetchRequiredTarget("table", nameof(Skip));
        Entity fruit = FetchRequiredTarget("fruit", nameof(Skip));
        Entity stool1 = FetchRequiredTarget("stool1", nameof(Skip));
        Entity stool3 = FetchRequiredTarget("stool3", nameof(Skip));
        
        // Skip names the "idle" animation, whereas Go calls PlaySpriteAnimation with no name.
        table.PlaySpriteAnimation("idle");
        fruit.Activate();
        stool1.TryFetchChild("Interaction")?.Activate();
        stool3.TryFetchChild("Interaction")?.Activate();
        
        Entity laikaferasRouteObject = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

        // Both actors are set straight onto their anchors without pathfinding, and each has its
        // drop-shadow and animation-overload overrides removed.
        laikaferasRouteObject.SetPosition(FetchRequiredAnchor("p-sit3", nameof(Skip)));
        laikaferasRouteObject.RemoveDisableDropShadow();
        laikaferasRouteObject.RemoveAnimationOverload();
        
        Entity edgarRouteObject = FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

        edgarRouteObject.SetPosition(FetchRequiredAnchor("p-sit1", nameof(Skip)));
        edgarRouteObject.RemoveDisableDropShadow();
        edgarRouteObject.RemoveAnimationOverload();
    }
}
