/*
 * Keeps each harvestable entity's state, interaction child, solids, hitboxes and animation in line
 * with the save's time and season. Start creates a tracker entity with
 * TimeSlotChangeTrackerComponent when none exists, so that time-slot change and refresh messages
 * reach OnMessage. Start and every message run UpdateEntities over all entities with
 * CanBeHarvestedComponent: CheckState picks a state, and a matching method applies it. An emptied
 * entity stores the time slot it was emptied in, and CheckIfGrown compares that slot with the
 * current one to decide when the entity is full again.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using Murder.Core.Geometry;

namespace Road.Systems;

[Messager(typeof(OnTimeSlotChangeMessage), typeof(RefreshMessage))]
[Filter(typeof(TimeSlotChangeTrackerComponent))]
public class HarvestManagerSystem : IStartupSystem, IMessagerSystem
{
    /// <summary>
    /// Name of the child entity that holds the harvest interaction, its collider and its partial
    /// work.
    /// </summary>
    public const string ChildName = "interaction";

    public void Start(Bang.Contexts.Context context)
    {
        // The context holds only tracker entities, so an empty context means there is no tracker
        // yet.
        if (!context.HasAnyEntity)
            context.World.AddEntity(new TimeSlotChangeTrackerComponent());

        // Initialize all entities
        ImmutableArray<Entity> _barrels = context.World.GetEntitiesWith(typeof(CanBeHarvestedComponent));
        UpdateEntities(context.World, _barrels);
    }

    /// <summary>
    /// Any handled message, for whichever entity, re-evaluates every harvestable.
    /// </summary>
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        ImmutableArray<Entity> _barrels = world.GetEntitiesWith(typeof(CanBeHarvestedComponent));
        UpdateEntities(world, _barrels);
    }

    private void UpdateEntities(World world, ImmutableArray<Entity> entities)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        foreach (Entity e in entities)
        {
            switch (CheckState(world, e))
            {
                case HarvestState.NonInitialized:
                    InitializeToFullState(world, e);
                    break;
                case HarvestState.Empty:
                    SetAndCheckForGrowth(world, e, save);
                    break;
                case HarvestState.Full:
                    EnsureHarvestIsFull(e);
                    break;
                case HarvestState.Hidden:
                    SetHideState(e);
                    break;
                case HarvestState.OutOfSeason:
                    SetOutOfSeason(e);
                    break;
            }
        }
    }
        
    /// <summary>
    /// A failed OnlyApplyOnRule hides the entity even in season, and only after that is the current
    /// month tested against AvailableOn.
    /// </summary>
    private HarvestState CheckState(World world, Entity e)
    {
        CanBeHarvestedComponent c  = e.GetCanBeHarvested();

        if (e.TryGetOnlyApplyOnRule() is {} rule && !BlackboardHelpers.Match(world, rule))
            return HarvestState.Hidden;

        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (!c.AvailableOn.HasFlag(save.Time.MonthOfYear))
            return HarvestState.OutOfSeason;

        // A stored Hidden or OutOfSeason state, or no state at all, yields NonInitialized, so an
        // entity that becomes visible or in season again is rebuilt as full; Empty and Full carry
        // over.
        return e.TryGetHarvestState()?.State switch
        {
            HarvestState.Hidden or HarvestState.OutOfSeason => HarvestState.NonInitialized,
            { } res => res,
            _ => HarvestState.NonInitialized
        };
    }

    private void SetAndCheckForGrowth(World world, Entity entity, RoadSaveData save)
    {
        // Harvested holds the slot the entity was emptied in; when it is missing, growth counts
        // from the current slot.
        if (!entity.HasHarvested())
            entity.SetHarvested(save.TimeInSlots);
        
        bool hasGrown = CheckIfGrown(entity, save, out string animation);
        entity.TryPlayAfterWhenDifferent(animation);

        if (hasGrown)
        {
            InitializeToFullState(world, entity);
            entity.RemoveHarvested();
        }
        
        // Clears the zero alpha that SetHideState sets.
        entity.RemoveAlpha();
    }
    
    private static void SetHideState(Entity entity)
    {
        // A hidden harvestable is made invisible with alpha 0 and loses its interaction, but this
        // method leaves the entity itself active.
        entity.SetHarvestState(HarvestState.Hidden);
        
        Entity? interaction = entity.TryFetchChild(ChildName);
        if (interaction is not null)
            interaction.Deactivate();
        
        var c = entity.GetCanBeHarvested();
        ToggleHitboxOrSolidState(entity, HarvestState.Hidden, c.Flags);
        
        entity.SetAlpha(0);
    }

    private static void SetOutOfSeason(Entity entity)
    {
        entity.RemoveAlpha();

        entity.SetHarvestState(HarvestState.OutOfSeason);
        
        Entity? interaction = entity.TryFetchChild(ChildName);
        if (interaction is not null)
            interaction.Deactivate();

        var c = entity.GetCanBeHarvested();
        ToggleHitboxOrSolidState(entity, HarvestState.OutOfSeason, c.Flags);

        // The Seasons component's default out-of-season animation is preferred, with "empty" as
        // the fallback.
        if (entity.TryGetSeasons() is { } o && o.DefaultOutOfSeasonAnimation is { } v)
            entity.TryPlayAfterWhenDifferent(v);
        else
            entity.TryPlayAfterWhenDifferent("empty");
    }

    private static void EnsureHarvestIsFull(Entity e)
    {
        // Collision is toggled only when TryPlayAfterWhenDifferent returns true.
        if (e.TryPlayAfterWhenDifferent("full"))
        {
            var c = e.GetCanBeHarvested();
            ToggleHitboxOrSolidState(e, HarvestState.Full, c.Flags);
        }

        e.RemoveAlpha();
    }
    
    /// <summary>
    /// Repeated calls reuse the existing child and either overwrite its components or skip those
    /// already present.
    /// </summary>
    internal static void InitializeToFullState(World world, Entity entity)
    {
        // Check's if barrel has interaction child
        CanBeHarvestedComponent b = entity.GetCanBeHarvested();

        Entity? interaction = entity.TryFetchChild(ChildName);
        if (interaction is null)
        {
            // Apparently there isn't one, so let's create one.
            interaction = world.AddEntity();
            // A missing child is created at the local origin and attached under ChildName.
            interaction.SetPosition(Vector2.Zero);
            entity.AddChild(interaction.EntityId, ChildName);
        }

        // Activate in case it was deactivated earlier
        interaction.Activate();

        if (!interaction.HasInteractive())
        {
            interaction.SetInteractive(new InteractiveComponent<HarvestInteraction>());
        }

        // Because of this, HarvestBarUiSystem skips this child's partial work bar.
        interaction.SetIgnoreBarRendering();
        
        // Set the interaction collider up
        interaction.SetInteractOnButtonPress(0, b.Info with { Experience = null }, true, false, b.Requirements, InteractOnRangeProperties.DisableInteractionWhenSitting);

        // The collider is added only when it is missing or lacks the INTERACTIVE layer, as a
        // LazyShape of ColliderRadius at the child's origin.
        if (interaction.TryGetCollider() is not { } c || !c.HasLayer(CollisionLayers.INTERACTIVE))
        {
            interaction.SetCollider(new LazyShape(b.ColliderRadius, Murder.Core.Geometry.Point.Zero),
                CollisionLayers.INTERACTIVE, Murder.Core.Graphics.Color.Blue);
        }

        entity.PlaySpriteAnimation("full");

        Entity? effects = entity.TryFetchChild("Effects");
        if (effects is not null)
            effects.Activate();

        ToggleHitboxOrSolidState(entity, HarvestState.Full, b.Flags);

        // Cuttable harvests let the interaction child take damage, with DoNotConnectHits set on
        // its receiver.
        if (b.Flags.HasFlag(HarvestFlags.CanBeCutByDamage))
        {
            interaction.SetCanBeCut();
            interaction.SetDamageReceiver(new DamageReceiverComponent()
            {
                Properties = DamageReceiverProperties.DoNotConnectHits
            });
        }

        // Clearing Harvested and the child's PartialWork resets the growth timer and any harvest
        // progress.
        entity.SetHarvestState(HarvestState.Full);
        entity.RemoveHarvested();
        interaction.RemovePartialWork();

        entity.RemoveAlpha();
    }

    /// <summary>
    /// When a solid entity exists, only the solid changes and hitboxes are left alone; otherwise
    /// the solid-or-hitbox entity is switched by state.
    /// </summary>
    private static void ToggleHitboxOrSolidState(Entity entity, HarvestState state, HarvestFlags flags)
    {
        var solid = HarvestInteraction.FindSolidEntity(entity);
        if (solid is not null)
        {
            // Full and NonInitialized reactivate the solid and make it block buildings only when
            // DisableSolidOnEmpty is set; without the flag, the solid is left as it is.
            if (state is HarvestState.NonInitialized or HarvestState.Full)
            {
                if (flags.HasFlag(HarvestFlags.DisableSolidOnEmpty))
                {
                    solid.Activate();
                    solid.SetAffectBuildings(AffectBuildingsMode.Block);
                }
            }
            // A hidden harvestable must stay active to be checked again, so when it is hidden only a
            // separate "Solid" child is switched off, never its root.
            else if (state is not HarvestState.Hidden || (flags.HasFlag(HarvestFlags.DisableSolidOnEmpty) &&
                solid.EntityId != EntityServices.FindRootEntity(entity).EntityId))
            {
                // Empty and OutOfSeason always deactivate the solid; Hidden does so only with
                // DisableSolidOnEmpty and a solid that is not the root entity.
                solid.Deactivate();
            }
            
            return;
        }
        
        var hb = HarvestInteraction.FindSolidOrHitboxEntity(entity);
        if (hb is null)
            return;
        
        switch (state)
        {
            // OutOfSeason also keeps the hitbox active, and AffectedBuildingsOnGrown, when
            // present, sets its building mode; Hidden leaves the hitbox unchanged.
            case HarvestState.NonInitialized or HarvestState.Full or HarvestState.OutOfSeason:
                hb.Activate();
                if (hb.TryGetAffectedBuildingsOnGrown() is { } h)
                {
                    hb.SetAffectBuildings(h.Mode);
                }
                break;
            case HarvestState.Empty:
                // An emptied harvestable's hitbox switches to the destroy-self building mode.
                HarvestInteraction.SetAffectBuildingsAsDestroySelf(hb);
                break;
        }
    }

    /// <summary>
    /// Growth needs a positive GrowthDuration and a Harvested timestamp: emptied at slot 10 with
    /// duration 4, the entity is full at slot 14. At slot 12, LoadWithAnimation picks a progress
    /// animation if present; otherwise "empty" stays.
    /// </summary>
    private bool CheckIfGrown(Entity entity, RoadSaveData save, out string animation)
    {
        CanBeHarvestedComponent c = entity.GetCanBeHarvested();

        if (c.GrowthDuration > 0)
        {
            if (entity.TryGetHarvested() is { } h)
            {
                if (save.TimeInSlots - h.AddedTime >= c.GrowthDuration)
                {
                    animation = "full";
                    return true;
                }

                if (entity.TryGetLoadWithAnimation() is { } load)
                {
                    animation = ProgressWithAnimationSystem.GetAnimationIndex(load, h.AddedTime, save.TimeInSlots, c.GrowthDuration);
                    return false;
                }
            }
        }

        animation = "empty";
        return false;
    }

    
}
