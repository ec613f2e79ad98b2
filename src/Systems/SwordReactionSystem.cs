/*
 * Ensures a StateWatcher entity exists. Whenever that watcher is modified, the system tries the
 * library's sword reactions in order and fires at most one. That is the first reaction that is
 * valid, allowed by Fang's presence and the freeze state, off its character's cooldown, has
 * dialogue on the sword, and passes its chance roll.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Bang.Components;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components.Dialogues;
using Road.Messages;
using Road.Interactions;
using Murder.Messages;
using System.Collections.Immutable;

namespace Road.Systems;

[Watch(typeof(StateWatcherComponent))]
public class SwordReactionSystem : IStartupSystem, IReactiveSystem
{
    /// <summary>
    /// Maps the character Guid of a reaction to the game time at which that character may react
    /// again.
    /// </summary>
    private readonly Dictionary<Guid, float> _cooldownBetweenReactions = new();
    /// <summary>
    /// Zero means no reaction has fired yet, which the guard below excludes.
    /// </summary>
    private float _lastTimeReactedWithEvent = 0;
    
    public void Start(Context context)
    {
        if (context.World.TryGetUniqueEntityStateWatcher() == null)
        {
            context.World.AddEntity(new StateWatcherComponent());
        }
    }
    
    public void OnAdded(World world, ImmutableArray<Entity> entities) { }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        // Several state changes in one moment give a single reaction.
        if (_lastTimeReactedWithEvent > 0 && _lastTimeReactedWithEvent == Game.Now)
        {
            return;
        }

        // Fang's presence and the freeze state are read once per change and apply to every
        // reaction checked.
        bool fangHere = Road.Services.SaveServices.GetOrCreateSave().GameplayBlackboard.IsFangHere;
        bool frozen = world.TryGetUniqueEntityFreezeWorld() is not null;

        foreach (RoadLibraryAsset.SwordReaction reaction in Road.Services.LibraryServices.GetRoadLibrary().SwordSettings.Reactions)
        {
            if (!reaction.IsValid(world) ||
                (!fangHere && !reaction.Flags.HasFlag(RoadLibraryAsset.SwordReactionFlags.EvenWithFangNotAround)) ||
                (frozen && !reaction.Flags.HasFlag(RoadLibraryAsset.SwordReactionFlags.EvenWhileFrozen)))
            {
                continue;
            }

            Guid character = reaction.Situation.Character;
            if (_cooldownBetweenReactions.TryGetValue(character, out float availableAt) && Game.Now < availableAt)
            {
                continue;
            }

            // A missing sword, missing dialogue or failed chance roll moves on to the next
            // reaction, so a later one can still fire.
            if (world.TryGetUniqueEntitySword() is not Entity sword ||
                !DialogueServices.HasDialogue(world, sword, reaction.Situation) ||
                !Game.Random.TryWithChanceOf(reaction.Chance))
            {
                continue;
            }

            // The cooldown starts only when a reaction actually fires.
            _cooldownBetweenReactions[character] = Game.Now + reaction.CooldownBetweenReactions;
            _lastTimeReactedWithEvent = Game.Now;
            SwordReactionInteraction.React(world, reaction.Situation);
            return;
        }
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }
}
