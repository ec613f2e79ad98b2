/*
 * Holds configured data for a quest and a small record for a timed job. Quest fields are readonly
 * with defaults, while QuestProgress is an init property, so a copy with different progress can be
 * made through an object initializer or with expression.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Characters;
using Road.Services;
using System.Collections.Immutable;
using Murder.Assets;
using Murder.Attributes;

namespace Road.Core.Npcs;


public readonly struct Quest
{
    /// <summary>
    /// Needed so the field initializers run; default(Quest) leaves QuestName null rather than
    /// empty.
    /// </summary>
    public Quest() { }

    /// <summary>
    /// Name of the routine, for debug purposes
    /// </summary>
    [Tooltip("Name of the routine, for debug purposes")]
    public readonly string QuestName = string.Empty;

    /// <summary>
    /// Quest progress visible to the player
    /// </summary>
    [Tooltip("Quest progress visible to the player")]
    public int QuestProgress { get; init; } = 0;

    [ShowFirstLine]
    public readonly SituationComponent? Name = null;

    public readonly IOnQuestComplete? OnQuestComplete;

    public readonly SituationComponent? OnInformation = null;

    public readonly SituationComponent? OnCompleted = null;

    public readonly QuestProperties Properties = QuestProperties.None;
}

/// <summary>
/// The timeRemaining argument is stored as RemainingTime.
/// </summary>
public readonly struct Job(string name, int timeRemaining, int totalTime, Guid target)
{
    public readonly string Name = name;

    public readonly int RemainingTime = timeRemaining;

    public readonly int TotalTime  = totalTime;

    public readonly Guid Target = target;
}
