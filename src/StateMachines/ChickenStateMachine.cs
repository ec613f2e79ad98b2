/*
 * Drives a wandering chicken that can be picked up and put down. It starts in Wander, which walks
 * toward random points inside an anchor rectangle, pauses, and switches to Sleep when ShouldSleep
 * holds; Sleep checks once a second and wakes back into Wander. OnMessage flips the held flag on
 * each interact: the first interact switches to OnHold, the next to ParalyzedInFear, which waits
 * two seconds before wandering again. The anchor rectangle is kept in a field, so it is computed
 * on the first Wander run and reused on every later one.
 */
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Bang.Entities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

public class ChickenStateMachine : StateMachine
{
    /// <summary>
    /// Flipped on every InteractMessage. False means the next interact picks the chicken up; true
    /// means it puts the chicken down.
    /// </summary>
    private bool _isHeld = false;
    
    /// <summary>
    /// Area that wander destinations are drawn from. It stays null until the first Wander run fills
    /// it.
    /// </summary>
    private IntRectangle? _anchorRectangle = null;

    public ChickenStateMachine()
    {
        State(Wander);
    }

    private IEnumerator<Wait> Wander()
    {
        if (_anchorRectangle is null)
        {
            // Only fetch it when we need to change wander spots.
            Entity? target = Entity.FetchTarget(World, "anchor");

            // The anchor's collider bounding box, at the anchor's global position with unit scale,
            // becomes the wander area.
            if (target is not null && target.TryGetCollider() is ColliderComponent tCollider &&
                target.GetGlobalPositionIfValid() is Vector2 tP)
            {
                _anchorRectangle = PhysicsServices.GetBoundingBox(tCollider, tP, Vector2.One);
            }


            // We don't have it
            if (_anchorRectangle is null)
            {
                // Without a usable anchor, the area is a 64 by 64 rectangle built around where the
                // chicken currently stands.
                _anchorRectangle = IntRectangle.CenterRectangle(Entity.GetPosition().ToVector2(), 64, 64);
            }
        }

        // Clears any sleep pose and hides the emote, because Wander is also entered from Sleep and
        // from ParalyzedInFear.
        Entity.RemoveAnimationOverload();
        Entity.TryFetchChild("Emote")?.Deactivate();

        Vector2 destination = Vector2.Zero;

        RoadSaveData save = SaveServices.GetOrCreateSave();

        while (true)
        {
            float coolDown = Game.Random.NextFloat(1f, 3f);

            destination = Calculator.RandomPointInRectangle(_anchorRectangle ??
                new IntRectangle(Entity.GetPosition().ToPoint() - new Point(-32), new Point(64)));

            // If the straight line to the chosen point is blocked, the chicken walks only as far
            // as the hit point.
            if (PhysicsServices.Raycast(World, Entity.GetPosition().ToVector2(), destination,
                    257, [Entity.EntityId], out var hit))
            {
                destination = hit.Point;
            }

            Entity.SetMoveTo(destination, 2f, 6f);

            // Walks for 1 to 3 seconds whether or not it arrives, then stops and idles for 1 to 2
            // seconds before the sleep check.
            yield return Wait.ForSeconds(coolDown);

            Entity.RemoveMoveTo();

            coolDown = Game.Random.NextFloat(1f, 2f);
            yield return Wait.ForSeconds(coolDown);

            if (ShouldSleep(save))
            {
                yield return GoTo(Sleep);
            }
        }
    }

    /// <summary>
    /// Only entities with either pet id ever sleep, and only outside the Morning and Afternoon
    /// slots. The save's time is read on each call, so slot changes are seen.
    /// </summary>
    bool ShouldSleep(RoadSaveData save)
    {
        if (!Entity.HasNpcPetId() && !Entity.HasPetId())
        {
            return false;
        }

        return save.Time.Slot != TimeSlot.Morning &&
                save.Time.Slot != TimeSlot.Afternoon;
    }

    private IEnumerator<Wait> Sleep()
    {
        var properties = AnimationOverloadProperties.Loop
                | AnimationOverloadProperties.IgnoreFacing;

        // Half the time the sleep pose is flipped horizontally.
        if (Game.Random.FlipACoin())
        {
            properties |= AnimationOverloadProperties.FlippedHorizontally;
        }

        EntityServices.PlayAnimationOverload(Entity, "sleep", properties: properties);

        Entity? emote = Entity.TryFetchChild("Emote");

        if (emote is not null)
        {
            emote.Activate();
            EntityServices.PlaySpriteAnimation(emote, "zzz");
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Rechecks the time slot every second and returns to Wander once sleeping is no longer
        // allowed.
        while (true)
        {
            if (!ShouldSleep(save))
            {
                yield return GoTo(Wander);
            }

            yield return Wait.ForSeconds(1);
        }
    }

    private IEnumerator<Wait> OnHold()
    {
        Entity.RemoveAnimationOverload();
        Entity.TryFetchChild("Emote")?.Deactivate();

        // Waits indefinitely. OnHold is left only when OnMessage switches state on the next
        // interact.
        while (true)
        {
            yield return Wait.ForMessage<InteractMessage>();
        }
    }

    private IEnumerator<Wait> ParalyzedInFear()
    {
        yield return Wait.ForSeconds(2);
        yield return GoTo(Wander);
    }

    protected override void OnMessage(IMessage message)
    {
        if (message is InteractMessage  )
        {
            if (!_isHeld)
            {
                // Stops any walk in progress before the chicken enters the held state.
                Entity.RemoveMoveTo();
                SwitchState(OnHold);
            }
            else
            {
                SwitchState(ParalyzedInFear);
            }

            _isHeld = !_isHeld;
        }
    }
}
