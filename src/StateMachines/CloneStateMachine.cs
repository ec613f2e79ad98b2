/*
 * Makes this entity mirror the player's movement for a limited time. When the machine starts it
 * looks up the unique player, and if there is none it goes straight to Die. Otherwise, every frame
 * it reads the player's agent impulse, flips it along one axis according to MirrorDirection, and
 * applies it to its own entity. Once Duration has passed since the start it goes to Die, which
 * drops any corpse and destroys the entity.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

[RuntimeOnly, DoNotPersistEntityOnSave]
public class CloneStateMachine : StateMachine
{
    public readonly Murder.Helpers.Direction MirrorDirection;
    /// <summary>
    /// Lifetime in the same units as Game.Now; the parameterless constructor keeps 15.
    /// </summary>
    public readonly float Duration = 15;

    public CloneStateMachine()
    {
        State(Copy);
    }

    /// <summary>
    /// Chains to the parameterless constructor, so Copy is registered as the state before the
    /// fields are set.
    /// </summary>
    public CloneStateMachine(Murder.Helpers.Direction mirrorDirection, float duration) : this()
    {
        MirrorDirection = mirrorDirection;
        Duration = duration;
    }

    private IEnumerator<Wait> Copy()
    {
        var player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            yield return GoTo(Die);
            yield break;
        }

        var started = Game.Now;

        while (true)
        {
            if (Game.Now - started > Duration)
            {
                yield return GoTo(Die);
            }

            if (player.TryGetAgentImpulse() is { } impulse)
            {
                // A zero impulse is not forwarded, so the clone gets no new impulse that frame.
                if (impulse.Impulse.LengthSquared() > 0)
                {
                    // Up or Down flips Y and Left or Right flips X: the impulse (3, 2) becomes (3,
                    // -2) or (-3, 2). Any other direction value copies the impulse unchanged.
                    switch (MirrorDirection)
                    {
                        case Murder.Helpers.Direction.Down or Murder.Helpers.Direction.Up:
                            impulse = new AgentImpulseComponent(new Vector2(impulse.Impulse.X, -impulse.Impulse.Y));
                            break;
                        case Murder.Helpers.Direction.Right or Murder.Helpers.Direction.Left:
                            impulse = new AgentImpulseComponent(new Vector2(-impulse.Impulse.X, impulse.Impulse.Y));
                            break;
                    }

                    Entity.SetAgentImpulse(impulse);
                }
            }

            // Each frame, to make it less like a snapshot and more like live footage.
            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Die()
    {
        Entity.RemoveVelocity();
        // If the entity has a corpse, it is spawned at the clone's global position before the
        // entity is destroyed.
        if (Entity.TryGetHasCorpse() is { } hasCorpse)
        {
            AssetServices.Create(World, hasCorpse.Corpse).SetGlobalPosition(Entity.GetGlobalPosition());
        }

        Entity.Destroy();
        yield return Wait.Stop;
    }
}
