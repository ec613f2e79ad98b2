/*
 * Runs an enemy that idles until messages move it. A NextMessage switches it to the chase state,
 * and damage switches it to a knockback that leads into a charge. A charge that starts left of 80%
 * of the level bounds first breaks toward the right edge, and both paths end in the chase state.
 * The level bounds are read from the collider on the "bounds" target each time they are needed.
 */
using Bang.Components;
using Bang.StateMachines;
using Murder.Core.Geometry;
using Bang.Entities;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using System.Numerics;
using Utilities = Murder.Utilities;

namespace Road.StateMachines.Enemies;


public partial class KepoKepoStateMachine : StateMachine
{
    [Bang.Serialize, Murder.Attributes.ShowInEditor]
    private readonly Utilities.AssetRef<Murder.Assets.PrefabAsset> _projectile;
    private bool _startedChasing = false;

    protected override bool PersistStateOnSave => false;

    public KepoKepoStateMachine()
    {
        State(Chill);
    }

    #region State Logic

    private IEnumerator<Wait> Chill()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
        // We'll stay still and wait for the player to hit us, do nothing by default!
    }

    /// <summary>
    /// Returns the first collider shape's bounding box, moved by the bounds entity's position. If
    /// the target or the collider is missing, it logs an error, returns an empty rectangle and
    /// returns false.
    /// </summary>
    private bool TryGetBounds(out Rectangle bounds)
    {
        Entity? bounds_entity = EntityServices.FetchTarget(Entity, World, "bounds");
        if (bounds_entity == null)
        {
            GameLogger.Error($"Can't find level bounds for {Entity.EntityId}.");
            bounds = Rectangle.Empty;
            return false;
        }

        Rectangle? boundary = bounds_entity.TryGetCollider()?.Shapes.FirstOrDefault()?.GetBoundingBox() ?? null;
        if (boundary is not null)
        {
            bounds = boundary.Value.AddPosition(bounds_entity.GetPosition().ToVector2());
            return true;
        }
        GameLogger.Error("Couldn't find bounds collider");
        bounds = Rectangle.Empty;
        return false;
    }

    private IEnumerator<Wait> Break()
    {
        if (!TryGetBounds(out Rectangle bounds))
        {
            yield break;
        }

        EntityServices.PlaySpriteAnimation(Entity, "break");

        Vector2 myPosition = Entity.GetPosition().ToVector2();
        
        // Eases to the right edge at the current height over one second, which matches the
        // one-second wait that follows.
        Entity.SetMoveToPerfect(new Vector2(bounds.Right, myPosition.Y), 1f, Utilities.EaseKind.CubeInOut);
        yield return Wait.ForSeconds(1.0f);

        EntityServices.PlaySpriteAnimation(Entity, "run");

        yield return GoTo(Chase);
    }

    private IEnumerator<Wait> TakeDamage()
    {
        // Trigger a bit of feedback!
        Road.Services.RoadEffectServices.StartZoom(World, 1f, 1.02f, 0.3f);

        // The half-second invulnerability also stops OnMessage from restarting this state on the
        // next hit.
        Entity.SetTemporaryInvulnerability(0.5f);
        Entity.SetVerticalPosition(5, -110, true);
        // Waits until the vertical Z position is no longer above zero.
        while(Entity.GetVerticalPosition().Z > 0)
        {
            yield return Wait.NextFrame;
        }
        yield return Wait.ForSeconds(0.5f);

        yield return GoTo(Charge);
    }

    private IEnumerator<Wait> Charge()
    {
        if (!TryGetBounds(out Rectangle bounds))
        {
            yield break;
        }

        // If we're too close to the side, break!
        float myXPosition = Entity.GetPosition().ToVector2().X;
        // With bounds X=0 and Width=400 the limit is 320: at x=300 it breaks to the right first,
        // and at x=350 it charges at once.
        if (myXPosition < (bounds.X + bounds.Width * 0.8f))
        {
            yield return GoTo(Break);
        }

        float startCharge = Game.Now;
        EntityServices.PlaySpriteAnimation(Entity, "attack");
        // Reapplies a leftward impulse every frame for two seconds.
        while(Game.Now - startCharge < 2.0f)
        {
            Entity.SetAgentImpulse(new Vector2(-2f, 0));
            yield return Wait.NextFrame;
        }

        EntityServices.PlaySpriteAnimation(Entity, "run");

        yield return GoTo(Chase);
    }

    #endregion

    #region Events

    protected override void OnMessage(IMessage message)
    {
        switch (message)
        {
            case Road.Messages.NextMessage:
                Transition(Chase);
                break;

            case Road.Messages.DamageReceivedMessage damageReceivedMessage:
                // Damage counts only once chasing has started, the hit is positive and no
                // temporary invulnerability is active.
                if (_startedChasing &&
                    damageReceivedMessage.Info.Damage > 0 &&
                    !Entity.HasTemporaryInvulnerability())
                {
                    Transition(TakeDamage);
                }
                break;
        }
    }

    #endregion
}
