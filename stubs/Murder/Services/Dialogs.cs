// Stand-in for the engine's dialogue data (Murder.Core.Dialogs), written from this game's calls.
using System.Collections.Immutable;
using Murder.Assets;

namespace Murder.Core.Dialogs;

/// <summary>A blackboard: a class whose fields are facts that dialogues read and write.</summary>
public interface IBlackboard
{
    BlackboardKind Kind => BlackboardKind.All;
}

/// <summary>A blackboard kept once per character.</summary>
public interface ICharacterBlackboard : IBlackboard { }

/// <summary>A blackboard whose facts feed sound parameters.</summary>
public interface ISoundBlackboard : IBlackboard { }

[Flags]
public enum BlackboardKind
{
    None = 0,
    Story = 1,
    Tutorial = 1 << 1,
    LevelState = 1 << 2,
    NotUnique = 1 << 3,
    ClearOnNoDialogueRunning = 1 << 4,
    All = Story | Tutorial | LevelState | NotUnique | ClearOnNoDialogueRunning
}

public enum BlackboardActionKind
{
    Set,
    Add,
    Minus,
    Toggle
}

/// <summary>A field of a blackboard.</summary>
public readonly struct Fact : IEquatable<Fact>
{
    public readonly string Blackboard = string.Empty;
    public readonly string Name = string.Empty;

    public Fact() { }

    public Fact(string blackboard, string name)
    {
        Blackboard = blackboard;
        Name = name;
    }

    public bool Equals(Fact other) => Blackboard == other.Blackboard && Name == other.Name;
    public override bool Equals(object? obj) => obj is Fact other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Blackboard, Name);
}

public enum CriterionKind
{
    Is,
    Different,
    Less,
    LessOrEqual,
    Bigger,
    BiggerOrEqual
}

/// <summary>A test of one fact against a value.</summary>
public readonly struct Criterion
{
    public Fact Fact { get; init; }
    public CriterionKind Kind { get; init; }
    public bool? BoolValue { get; init; }
    public int? IntValue { get; init; }
    public float? FloatValue { get; init; }
    public string? StrValue { get; init; }
}

public enum CriterionNodeKind
{
    And,
    Or
}

/// <summary>A criterion and how it joins the ones before it.</summary>
public readonly struct CriterionNode
{
    public Criterion Criterion { get; init; }
    public CriterionNodeKind Kind { get; init; }
}

/// <summary>A change of one fact.</summary>
public readonly struct DialogAction
{
    public Fact Fact { get; init; }
    public BlackboardActionKind Kind { get; init; }
    public bool? BoolValue { get; init; }
    public int? IntValue { get; init; }
    public float? FloatValue { get; init; }
    public string? StrValue { get; init; }
}

/// <summary>One line of a dialogue: text said by a speaker, or a pause.</summary>
public readonly struct Line
{
    public Guid? Speaker { get; init; }
    public string? Portrait { get; init; }
    public LocalizedString? Text { get; init; }

    /// <summary>Seconds to wait, for a line without text.</summary>
    public float? Delay { get; init; }

    public bool IsText => Text is not null;
}

/// <summary>A choice offered to the player.</summary>
public readonly struct ChoiceLine
{
    public Guid? Speaker { get; init; }
    public string? Portrait { get; init; }
    public string Title { get; init; }
    public ImmutableArray<string> Choices { get; init; }
}

/// <summary>What a dialogue yields next: a line or a choice.</summary>
public readonly struct DialogLine
{
    public Line? Line { get; init; }
    public ChoiceLine? Choice { get; init; }
}
