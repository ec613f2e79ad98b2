// Stand-in for the engine's dialogue runtime: characters, situations, dialogs, speakers
// (Murder.Assets, Murder.Core.Dialogs), DialogueServices and BlackboardHelpers, written from this game's calls.
using System.Collections.Immutable;
using System.Text;
using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Save;

namespace Murder.Core
{
    /// <summary>A rule about the world.</summary>
    public interface ICondition
    {
        bool IsSatisfiedBy(World world);
    }

    /// <summary>A set of criteria, checked together.</summary>
    public readonly struct RequirementsCollection
    {
        public ImmutableArray<CriterionNode> Requirements { get; init; } = ImmutableArray<CriterionNode>.Empty;

        public RequirementsCollection() { }
    }
}

namespace Murder.Assets
{
    [Flags]
    public enum PortraitProperties
    {
        None = 0,
        Instant = 1
    }

    public readonly struct PortraitInfo
    {
        public Murder.Core.Portrait Portrait { get; init; }
        public PortraitProperties Properties { get; init; }
        public string Name { get; init; }
    }

    /// <summary>Someone who speaks: their portraits, by name.</summary>
    public class SpeakerAsset : GameAsset
    {
        public ImmutableDictionary<string, PortraitInfo> Portraits { get; init; } = ImmutableDictionary<string, PortraitInfo>.Empty;
        public string? DefaultPortrait { get; init; }

        /// <summary>How much the portrait fades in (0 to 1).</summary>
        public float fade { get; init; } = 1;

        /// <summary>The sounds this speaker plays on events.</summary>
        public Murder.Utilities.AssetRef<Murder.Assets.Sounds.SpeakerEventsAsset>? Events { get; init; }
    }

    /// <summary>The dialogue of a speaker, by situation name.</summary>
    public class CharacterAsset : GameAsset
    {
        /// <summary>The speaker who owns this dialogue.</summary>
        public Guid Owner { get; init; }
        public string? Portrait { get; init; }
        public ImmutableDictionary<string, Situation> Situations { get; init; } = ImmutableDictionary<string, Situation>.Empty;

        public Situation? TryFetchSituation(string name) => Situations.TryGetValue(name, out Situation s) ? s : null;
    }
}

namespace Murder.Core.Dialogs
{
    using Murder.Assets;
    using Murder.Utilities;

    /// <summary>One dialog of a situation: its lines, played when its requirements match.</summary>
    public readonly struct Dialog
    {
        public int Id { get; init; }

        /// <summary>How many times it may play; -1 for always.</summary>
        public int PlayUntil { get; init; } = -1;

        public ImmutableArray<CriterionNode> Requirements { get; init; } = ImmutableArray<CriterionNode>.Empty;
        public ImmutableArray<Line> Lines { get; init; } = ImmutableArray<Line>.Empty;
        public ImmutableArray<DialogAction> Actions { get; init; } = ImmutableArray<DialogAction>.Empty;

        /// <summary>Situation that follows this dialog, if any.</summary>
        public string? GoTo { get; init; }

        /// <summary>Choice offered after the lines; choice i leads to the situation ChoiceGoTo[i] (or ends).</summary>
        public ChoiceLine? Choice { get; init; }
        public ImmutableArray<string?> ChoiceGoTo { get; init; } = ImmutableArray<string?>.Empty;

        public Dialog() { }
    }

    /// <summary>A named set of dialogs: the first one whose requirements match is played.</summary>
    public readonly struct Situation
    {
        public string Name { get; init; }
        public ImmutableArray<Dialog> Dialogs { get; init; }
    }

    /// <summary>Walks the dialogue of a character, one line at a time.</summary>
    public class CharacterRuntime
    {
        private readonly CharacterAsset _character;

        private Situation? _situation;
        private Dialog? _dialog;
        private int _line;
        private bool _actionsDone;
        private bool _waitingForChoice;

        public Guid Guid => _character.Guid;

        /// <summary>When true, lines are read without counting plays or doing actions.</summary>
        private readonly bool _preview;

        public CharacterRuntime(CharacterAsset character, string situation) : this(character, situation, preview: false) { }

        internal CharacterRuntime(CharacterAsset character, string situation, bool preview)
        {
            _character = character;
            _preview = preview;
            StartAtSituation(situation);
        }

        /// <summary>Starts again at <paramref name="situation"/>; an unknown name leaves nothing to say.</summary>
        public void StartAtSituation(string situation)
        {
            _situation = _character.TryFetchSituation(situation);
            _dialog = null;
            _line = 0;
            _waitingForChoice = false;
        }

        /// <summary>Whether <see cref="NextLine"/> would give a line or a choice.</summary>
        public bool HasContentOnNextDialogueLine(World world, Entity? target) =>
            _waitingForChoice || (_dialog is Dialog d && HasContentLeft(d)) || PickDialog(world) is not null;

        /// <summary>The next line or choice, or null once the dialogue is over.</summary>
        public DialogLine? NextLine(World world, Entity? target)
        {
            for (int guard = 0; guard < 1000; guard++)
            {
                if (_waitingForChoice)
                {
                    return new DialogLine { Choice = _dialog!.Value.Choice };
                }

                if (_dialog is not Dialog dialog)
                {
                    if (PickDialog(world) is not Dialog picked)
                    {
                        return null;
                    }

                    _dialog = picked;
                    _line = 0;
                    _actionsDone = false;
                    if (!_preview) BlackboardHelpers.Tracker?.Track(_character.Guid, _situation!.Value.Name, picked.Id);
                    continue;
                }

                if (_line < dialog.Lines.Length)
                {
                    return new DialogLine { Line = dialog.Lines[_line++] };
                }

                if (!_actionsDone)
                {
                    // The dialog's actions take effect once all its lines were said.
                    _actionsDone = true;
                    if (!_preview) BlackboardHelpers.DoActions(dialog.Actions, _character.Owner);
                }

                if (dialog.Choice is not null)
                {
                    _waitingForChoice = true;
                    continue;
                }

                if (dialog.GoTo is string next)
                {
                    StartAtSituation(next);
                    continue;
                }

                _situation = null;
                _dialog = null;
                return null;
            }

            return null;
        }

        /// <summary>Picks choice <paramref name="choice"/> of the current choice.</summary>
        public void DoChoice(int choice, World world, Entity? target)
        {
            if (!_waitingForChoice || _dialog is not Dialog dialog)
            {
                return;
            }

            _waitingForChoice = false;
            if (choice >= 0 && choice < dialog.ChoiceGoTo.Length && dialog.ChoiceGoTo[choice] is string next)
            {
                StartAtSituation(next);
            }
            else
            {
                _situation = null;
                _dialog = null;
            }
        }

        private static bool HasContentLeft(Dialog d) => d.Lines.Length > 0 || d.Choice is not null || d.GoTo is not null;

        private Dialog? PickDialog(World world)
        {
            if (_situation is not Situation situation || situation.Dialogs.IsDefaultOrEmpty)
            {
                return null;
            }

            foreach (Dialog dialog in situation.Dialogs)
            {
                if (dialog.PlayUntil != -1 &&
                    (BlackboardHelpers.Tracker?.PlayCount(_character.Guid, situation.Name, dialog.Id) ?? 0) >= dialog.PlayUntil)
                {
                    continue;
                }

                if (BlackboardHelpers.Match(world, BlackboardHelpers.Tracker, dialog.Requirements, _character.Owner))
                {
                    return dialog;
                }
            }

            return null;
        }
    }
}

namespace Murder.Utilities
{
    /// <summary>Checks criteria and conditions against the save's blackboards.</summary>
    public static class BlackboardHelpers
    {
        [Flags]
        public enum FormatTextFlags
        {
            None = 0,
            SpecialComment = 1,
            AllFormatting = 2
        }

        internal static BlackboardTracker? Tracker => Game.Instance is null ? null : Game.Data.TryGetActiveSaveData()?.BlackboardTracker;

        public static bool Match(this World world, ImmutableArray<CriterionNode> requirements) =>
            Match(world, Tracker, requirements);

        /// <summary>
        /// Whether the requirements hold: each node joins its criterion to the result so far with
        /// its kind (and / or). No requirements always match; no save matches only that.
        /// </summary>
        public static bool Match(World world, BlackboardTracker? tracker, ImmutableArray<CriterionNode> requirements, Guid? character = null)
        {
            if (requirements.IsDefaultOrEmpty)
            {
                return true;
            }

            if (tracker is null)
            {
                return false;
            }

            bool result = true;
            for (int i = 0; i < requirements.Length; i++)
            {
                bool matches = Matches(tracker, requirements[i].Criterion, character);
                result = i == 0 ? matches :
                    requirements[i].Kind == CriterionNodeKind.Or ? result || matches : result && matches;
            }

            return result;
        }

        public static bool IsSatisfied(this World world, ImmutableArray<ICondition> conditions) =>
            conditions.IsDefaultOrEmpty || conditions.All(c => c.IsSatisfiedBy(world));

        public static bool IsSatisfied(this World world, ImmutableArray<CriterionNode> requirements) => Match(world, requirements);

        public static bool IsAnySatisfied(World world, ImmutableArray<ICondition> conditions) =>
            !conditions.IsDefaultOrEmpty && conditions.Any(c => c.IsSatisfiedBy(world));

        /// <summary>Applies each action to its fact.</summary>
        public static void DoActions(ImmutableArray<DialogAction> actions, Guid? character = null)
        {
            if (actions.IsDefaultOrEmpty || Tracker is not BlackboardTracker tracker)
            {
                return;
            }

            foreach (DialogAction action in actions)
            {
                string blackboard = action.Fact.Blackboard, field = action.Fact.Name;
                if (action.IntValue is int i)
                {
                    tracker.SetInt(blackboard, field, action.Kind, i, character);
                }
                else if (action.BoolValue is bool b)
                {
                    tracker.SetBool(blackboard, field, action.Kind, b, character);
                }
                else if (action.FloatValue is float f)
                {
                    float current = tracker.GetFloat(blackboard, field, character);
                    tracker.SetValue(blackboard, field, action.Kind switch
                    {
                        BlackboardActionKind.Add => current + f,
                        BlackboardActionKind.Minus => current - f,
                        _ => f
                    }, character);
                }
                else if (action.StrValue is string s)
                {
                    tracker.SetString(blackboard, field, s, character);
                }
            }
        }

        /// <summary>
        /// The text with each "{Blackboard.Field}" replaced by that fact's value. Returns whether
        /// anything was replaced.
        /// </summary>
        public static bool FormatText(string text, FormatTextFlags flags, out string result)
        {
            result = text ?? string.Empty;
            if (Tracker is not BlackboardTracker tracker || result.IndexOf('{') < 0)
            {
                return false;
            }

            StringBuilder builder = new();
            bool replaced = false;
            int index = 0;
            while (index < result.Length)
            {
                int open = result.IndexOf('{', index);
                int close = open < 0 ? -1 : result.IndexOf('}', open);
                int dot = close < 0 ? -1 : result.IndexOf('.', open, close - open);
                if (open < 0 || close < 0 || dot < 0)
                {
                    builder.Append(result, index, result.Length - index);
                    break;
                }

                builder.Append(result, index, open - index);
                string blackboard = result[(open + 1)..dot], field = result[(dot + 1)..close];
                builder.Append(tracker.GetValue<object>(blackboard, field)?.ToString() ?? string.Empty);
                replaced = true;
                index = close + 1;
            }

            result = builder.ToString();
            return replaced;
        }

        public static bool FormatText(string text, out string result) => FormatText(text, FormatTextFlags.None, out result);

        private static bool Matches(BlackboardTracker tracker, Criterion criterion, Guid? character)
        {
            string blackboard = criterion.Fact.Blackboard, field = criterion.Fact.Name;

            if (criterion.BoolValue is bool b)
            {
                bool value = tracker.GetBool(blackboard, field, character);
                return criterion.Kind == CriterionKind.Different ? value != b : value == b;
            }

            if (criterion.StrValue is string s)
            {
                string value = tracker.GetString(blackboard, field, character);
                return criterion.Kind == CriterionKind.Different ? value != s : value == s;
            }

            float target = criterion.IntValue ?? criterion.FloatValue ?? 0;
            float current = criterion.IntValue is not null ? tracker.GetInt(blackboard, field, character) : tracker.GetFloat(blackboard, field, character);
            return criterion.Kind switch
            {
                CriterionKind.Is => current == target,
                CriterionKind.Different => current != target,
                CriterionKind.Less => current < target,
                CriterionKind.LessOrEqual => current <= target,
                CriterionKind.Bigger => current > target,
                CriterionKind.BiggerOrEqual => current >= target,
                _ => false
            };
        }
    }
}

namespace Murder.Services
{
    using Murder.Assets;
    using Murder.Utilities;

    public static class DialogueServices
    {
        public static CharacterRuntime? CreateCharacterFrom(Guid character, string situation) =>
            Game.Data.TryGetAsset<CharacterAsset>(character) is CharacterAsset asset ? new CharacterRuntime(asset, situation) : null;

        public static LineComponent CreateLine(Line line) => new(line, Game.NowUnscaled);

        /// <summary>Whether the situation has a dialog that would play now.</summary>
        public static bool HasDialogue(this World? world, Entity? e, SituationComponent situation) =>
            world is not null && CreateCharacterFrom(situation.Character, situation.Situation) is CharacterRuntime character &&
            character.HasContentOnNextDialogueLine(world, e);

        /// <summary>Whether the situation would play a dialog that was never played.</summary>
        public static bool HasNewDialogue(World world, Entity? e, SituationComponent situation)
        {
            if (Game.Data.TryGetAsset<CharacterAsset>(situation.Character) is not CharacterAsset asset ||
                asset.TryFetchSituation(situation.Situation) is not Situation s || s.Dialogs.IsDefaultOrEmpty)
            {
                return false;
            }

            foreach (Dialog dialog in s.Dialogs)
            {
                if (BlackboardHelpers.Match(world, BlackboardHelpers.Tracker, dialog.Requirements, asset.Owner))
                {
                    return (BlackboardHelpers.Tracker?.PlayCount(asset.Guid, s.Name, dialog.Id) ?? 0) == 0;
                }
            }

            return false;
        }

        /// <summary>Every line the situation would say now, without choosing, counting plays or doing actions.</summary>
        public static Line[] FetchAllLines(this World? world, Entity? e, SituationComponent situation)
        {
            if (Game.Data.TryGetAsset<CharacterAsset>(situation.Character) is not CharacterAsset asset)
            {
                return [];
            }

            CharacterRuntime character = new(asset, situation.Situation, preview: true);

            List<Line> lines = new();
            World w = world!;
            while (character.NextLine(w, e) is DialogLine next && next.Line is Line line)
            {
                lines.Add(line);
            }

            return lines.ToArray();
        }

        public static string FetchAllLinesSeparatedBy(World? world, Entity? e, SituationComponent situation, string separator) =>
            string.Join(separator, FetchAllLines(world, e, situation)
                .Select(l => LocalizationServices.TryGetLocalizedString(l.Text)).Where(t => t is not null));

        /// <summary>The text of the first line the situation would say now; empty when none.</summary>
        public static string FetchFirstLine(World? world, Entity? e, SituationComponent situation) =>
            FetchAllLines(world, e, situation).FirstOrDefault(l => l.IsText) is Line line && line.IsText
                ? LocalizationServices.GetLocalizedString(line.Text) : string.Empty;

        /// <summary>Puts <paramref name="situation"/> on top of the entity's situations, in place of any from the same origin.</summary>
        public static void SetOverrideSituation(Entity e, SituationOrigin origin, SituationComponent situation)
        {
            var stack = e.TryGetOverrideSituation()?.Stack ?? ImmutableArray<(SituationOrigin, SituationComponent)>.Empty;
            stack = [.. stack.Where(s => s.Origin != origin), (origin, situation)];
            e.SetOverrideSituation(new OverrideSituationComponent(stack));
        }

        /// <summary>Takes away the situations set from <paramref name="origin"/> (all of them when null).</summary>
        public static void RemoveOverrideSituation(this Entity e, SituationOrigin? origin = null)
        {
            if (e.TryGetOverrideSituation() is not OverrideSituationComponent current)
            {
                return;
            }

            var stack = origin is null ? [] : current.Stack.Where(s => s.Origin != origin).ToImmutableArray();
            if (stack.IsEmpty)
            {
                e.RemoveComponent(MurderComponentTypes.OverrideSituation);
            }
            else
            {
                e.SetOverrideSituation(new OverrideSituationComponent(stack));
            }
        }

        /// <summary>The portrait to show: <paramref name="portrait"/> when given, else the speaker's default, else its first.</summary>
        public static string GetPortraitName(SpeakerAsset speaker, string? portrait) =>
            portrait ?? speaker.DefaultPortrait ?? speaker.Portraits.Keys.FirstOrDefault() ?? string.Empty;
    }
}
