/*
 * Handles a meal chosen at a table. It works out where the player eats and which item is consumed,
 * applies the activity's instant effects, and spawns a separate entity running
 * AfterDinnerTableCutscene that plays the meal. This machine only clears the pending meal and
 * returns to Idle. The eating spot is, in order: the seat the player already occupies, a seat
 * found through entities in the parent's collision cache, the first non-solid of three anchor
 * children of the parent, or the player's current position.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using System.Numerics;
using Bang.Entities;
using Road.Messages;
using Murder.Serialization;
using Bang.Components;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using Road.Systems;
using Murder.Components;
using Road.Assets;
using Murder.Attributes;

namespace Road.StateMachines;

public class DinnerTableCutscene : CutsceneStateMachine
{
    protected override bool PersistStateOnSave => false;

    [Serialize, HideInEditor]
    private Guid? _onMeal = null;

    public DinnerTableCutscene() : base()
    {
        State(Idle);
    }
    public IEnumerator<Wait> Idle()
    {
        while (_onMeal is null)
        {
            yield return Wait.NextFrame;
        }
        yield return GoTo(Eat);
    }

    public IEnumerator<Wait> Eat()
    {
        // Guards against entering Eat with nothing pending.
        if (_onMeal is null)
        {
            yield return GoTo(Idle);
            yield break;
        }

        // See if it have a parent
        Entity? parent = Entity.TryFetchParent();
        // The parent supplies the collision cache and the anchor children, so Eat cannot continue
        // without it.
        if (parent is null)
        {
            GameLogger.Error($"How is the study cutscene without a parent?");
            yield return GoTo(Idle);
            yield break;
        }

        Entity player = World.GetUniqueEntityPlayer();
        // Fallback eating position, kept when neither a seat nor a free anchor is found.
        Vector2 playerPosition = player.GetPosition().ToVector2();

        // See if the player is already sitting
        int eatTarget = player.TryGetIsSitting()?.EntityBeingSit ?? -1;
        if (eatTarget == -1)
        {
            // See if the player cache data says they are touching something
            CollisionCacheComponent? hasCollisionCache = parent.TryGetCollisionCache();
            if (hasCollisionCache.HasValue)
            {
                var cacheData = hasCollisionCache.Value;
                // The first colliding entity whose parent has a sit child wins, and the rest are
                // ignored.
                foreach (int i in cacheData.CollidingWith)
                {
                    if (World.TryGetEntity(i) is Entity other && other.TryFetchParent() is Entity otherParent)
                    {
                        // Try to see if the other has sit down component
                        Entity? sitEntity = SitDownSystem.TryGetSitChild(otherParent);
                        if (sitEntity is not null)
                        {
                            eatTarget = sitEntity.EntityId;
                            break;
                        }
                    }
                }
            }
        }

        // Not seated, but purposedly near an eat activity, we use the position of the item itself
        if (eatTarget == -1 && GetPlayerEatingNextToTable(parent) is Vector2 attemptPosition)
        {
            playerPosition = attemptPosition;
        }

        // Guess which entity was on this table depending on the activity itself
        Guid itemConsumed = Guid.Empty;

        // If the id does not resolve to a BreakActivityAsset, no effects are applied and
        // itemConsumed stays Guid.Empty.
        if (_onMeal.Value is Guid id && Game.Data.TryGetAsset<BreakActivityAsset>(id) is BreakActivityAsset activity)
        {
            // Apply instant effects
            RoadSaveData save = SaveServices.GetOrCreateSave();
            ActivityServices.ApplyActivityInstantEffects(activity, World, save, parent ?? Entity);

            // Guess what item this is
            itemConsumed = ItemServices.GetRequiredItemForBreakActivity(activity) ?? Guid.Empty;
        }

        // The new entity carries the rest of the meal and destroys itself at the end; this machine
        // does not wait for it.
        World.AddEntity(
            new PositionComponent(),
            new StateMachineComponent<AfterDinnerTableCutscene>(new AfterDinnerTableCutscene(playerPosition, eatTarget, itemConsumed))
        );

        // Cleared so that Idle waits for the next chosen activity.
        _onMeal = null;
        yield return GoTo(Idle);
    }

    /// <summary>
    /// Checks the "player-up", "player-left" and "player-down" children in that order and returns
    /// the global position of the first one that is not solid, or null when all three are solid.
    /// </summary>
    private Vector2? GetPlayerEatingNextToTable(Entity parent)
    {
        Entity player = FetchRequiredChild(parent, "player-up");
        if (!MapServices.IsSolidAt(World, player))
            return player.GetGlobalPosition();

        player = FetchRequiredChild(parent, "player-left");
        if (!MapServices.IsSolidAt(World, player))
            return player.GetGlobalPosition();

        player = FetchRequiredChild(parent, "player-down");
        if (!MapServices.IsSolidAt(World, player))
            return player.GetGlobalPosition();

        return null;
    }


    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is OnBreakActivityChosenMessage chosenActivity)
        {
            // A newer choice overwrites any meal still pending.
            _onMeal = chosenActivity.Activity;
        }
    }
}
