/*
 * Limits how many receivers a delayed damage dealer hits in one batch. Each DelayMessage, sent by
 * DamageColliderSystem, adds a receiver to a list keyed by the dealer's entity id. AfterMessage
 * then runs that list through CheckCandidates and empties it. At most four candidates reach
 * DamageColliderSystem.CheckAndSendHit: all of them when there are four or fewer, otherwise the
 * two nearest plus two picked at random from the rest.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Messages;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using System.Numerics;

namespace Road.Systems.Damage;

[Filter(typeof(PositionComponent), typeof(ColliderComponent), typeof(DamageDealerComponent), typeof(DelayedDamageCheckComponent))]
[Messager(typeof(DelayMessage), typeof(AfterMessage))]
public class ChooseEntitiesToDamageSystem : IMessagerSystem
{
    /// <summary>
    /// Lists are emptied after each batch but stay in the dictionary, and the next batch from the
    /// same dealer id reuses them.
    /// </summary>
    private readonly Dictionary<int, List<Entity>> _dealerToCandidates = new();

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (message is AfterMessage)
        {
            CheckForEntitiesToSend(world, entity);
            return;
        }

        if (message is DelayMessage delay)
        {
            if (delay.Receiver is null)
            {
                return;
            }

            if (_dealerToCandidates.TryGetValue(entity.EntityId, out List<Entity>? candidates))
            {
                candidates.Add(delay.Receiver);
                return;
            }

            _dealerToCandidates[entity.EntityId] = [delay.Receiver];
        }
    }

    public void CheckForEntitiesToSend(World world, Entity dealer)
    {
        if (!_dealerToCandidates.TryGetValue(dealer.EntityId, out List<Entity>? candidates))
        {
            return;
        }

        CheckCandidates(world, dealer, candidates);
        candidates.Clear();
    }

    private void CheckCandidates(World world, Entity dealer, List<Entity> candidates)
    {
        // When there are four or fewer candidates, each one is checked, in the order its
        // DelayMessage arrived.
        if (candidates.Count <= 4)
        {
            foreach (Entity candidate in candidates)
            {
                DamageColliderSystem.CheckAndSendHit(world, dealer, candidate);
            }

            return;
        }

        Vector2 dealerPosition = dealer.GetGlobalPosition();

        int closest = -1;
        int secondClosest = -1;
        float closestDistance = float.MaxValue;
        float secondClosestDistance = float.MaxValue;

        for (int i = 0; i < candidates.Count; i++)
        {
            // Squared distance is enough for ordering and avoids the square root.
            float distance = Vector2.DistanceSquared(candidates[i].GetGlobalPosition(), dealerPosition);
            if (distance < closestDistance)
            {
                secondClosestDistance = closestDistance;
                secondClosest = closest;

                closestDistance = distance;
                closest = i;
            }
            else if (distance < secondClosestDistance)
            {
                secondClosestDistance = distance;
                secondClosest = i;
            }
        }

        // The larger index is removed first so the smaller index still points at the same entity.
        if (closest != -1 && secondClosest != -1)
        {
            int higher = Math.Max(closest, secondClosest);
            int lower = Math.Min(closest, secondClosest);

            DamageColliderSystem.CheckAndSendHit(world, dealer, candidates[higher]);
            candidates.RemoveAt(higher);

            DamageColliderSystem.CheckAndSendHit(world, dealer, candidates[lower]);
            candidates.RemoveAt(lower);
        }
        else if (closest != -1)
        {
            DamageColliderSystem.CheckAndSendHit(world, dealer, candidates[closest]);
            candidates.RemoveAt(closest);
        }

        // Example: with 7 candidates, the two nearest are hit and removed, then two of the
        // remaining five are chosen at random. The other three are not hit.
        for (int i = 0; i < 2; i++)
        {
            if (candidates.Count == 0)
            {
                break;
            }

            int index = Game.Random.Next(candidates.Count);
            DamageColliderSystem.CheckAndSendHit(world, dealer, candidates[index]);
            candidates.RemoveAt(index);
        }
    }
}
