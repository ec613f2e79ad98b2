// Stand-in for the engine's preferences and blackboard tracker (Murder.Save), written from this game's calls.
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Murder.Assets.Localization;
using Murder.Core.Dialogs;
using Murder.Diagnostics;

namespace Murder.Save
{
    /// <summary>Settings of the player, kept apart from the save slots.</summary>
    public class GamePreferences
    {
        [JsonInclude] public float AllVolume { get; private set; } = 1;
        [JsonInclude] public float MusicVolume { get; private set; } = 1;
        [JsonInclude] public float SoundVolume { get; private set; } = 1;
        [JsonInclude] public bool Fullscreen { get; private set; }
        [JsonInclude] public LanguageId Language { get; internal set; }
        [JsonInclude] public Murder.Core.ScalingKind Scaling { get; private set; }
        /// <summary>Button bindings the player saved, by button id (see InputButton.ToString).</summary>
        [JsonInclude] public Dictionary<int, string[]> Bindings { get; private set; } = new();
        public float Haptics { get; set; } = 1;
        public float ScreenShake { get; set; } = 1;
        public bool CoopAssistMode { get; set; }
        public bool? LocalMP { get; set; } = false;
        public string? CurrentResolutionOption { get; set; }

        /// <summary>Applies the change and writes the preferences.</summary>
        public void OnPreferencesChanged()
        {
            OnPreferencesChangedImpl();
            SaveSettings();
        }

        public virtual void OnPreferencesChangedImpl() { }

        public void SaveSettings() => Game.Data.SavePreferences();

        public void SetBindings(Dictionary<int, string[]> bindings) { Bindings = bindings; OnPreferencesChanged(); }

        /// <summary>Keeps the volumes within [0, 1].</summary>
        public void Normalize()
        {
            AllVolume = System.Math.Clamp(AllVolume, 0, 1);
            MusicVolume = System.Math.Clamp(MusicVolume, 0, 1);
            SoundVolume = System.Math.Clamp(SoundVolume, 0, 1);
        }

        public float SetAllVolume(float value) { AllVolume = value; OnPreferencesChanged(); return value; }
        public float SetMusicVolume(float value) { MusicVolume = value; OnPreferencesChanged(); return value; }
        public float SetSoundVolume(float value) { SoundVolume = value; OnPreferencesChanged(); return value; }

        public bool SetFullScreen(bool value)
        {
            Fullscreen = value;
            Game.Instance.Fullscreen = value;
            OnPreferencesChanged();
            return value;
        }

        public Murder.Core.ScalingKind SetScalingKind(Murder.Core.ScalingKind kind, bool save = true)
        {
            Scaling = kind;
            if (save) OnPreferencesChanged();
            return kind;
        }

        /// <summary>How the interface is scaled: by the game's own scale.</summary>
        public GuiSettings GetGui() => new(Game.Instance?.Scale ?? 1);

        public LanguageId SetLanguage(LanguageId id)
        {
            Language = id;
            Game.Data.ChangeLanguage(id);
            OnPreferencesChanged();
            return id;
        }
    }

    public readonly record struct GuiSettings(float Scale);

    /// <summary>A blackboard instance and its type.</summary>
    public class BlackboardInfo
    {
        public readonly string Name;
        public readonly IBlackboard Blackboard;
        public Type Type => Blackboard.GetType();
        public BlackboardInfo(string name, IBlackboard blackboard) { Name = name; Blackboard = blackboard; }
    }

    /// <summary>A blackboard field waiting to be put back to its default.</summary>
    public readonly struct PendingBlackboardValueInfo
    {
        public readonly string BlackboardName;
        public readonly Guid? BlackboardGuid;
        public readonly string FieldName;
        public readonly Type Type;

        [JsonConstructor]
        public PendingBlackboardValueInfo(string blackboardName, Guid? blackboardGuid, string fieldName, Type type)
        {
            BlackboardName = blackboardName; BlackboardGuid = blackboardGuid; FieldName = fieldName; Type = type;
        }
    }

    /// <summary>
    /// Keeps the game's blackboards (classes marked with <see cref="BlackboardAttribute"/>): one of each, and one of each
    /// character blackboard per character. Facts are read and written by blackboard and field name.
    /// </summary>
    public class BlackboardTracker
    {
        private static Dictionary<string, (Type type, bool isDefault)>? _types;
        private readonly Dictionary<string, BlackboardInfo> _blackboards = new();
        private readonly Dictionary<(Guid, string), BlackboardInfo> _characterBlackboards = new();
        private readonly List<(Action notification, BlackboardKind kind)> _watchers = new();
        private Dictionary<string, JsonElement> _stored = new();

        /// <summary>How many times each dialogue of a situation played, by "character/situation/dialog".</summary>
        [JsonInclude] public Dictionary<string, int> PlayCounts { get; private set; } = new();

        /// <summary>The blackboards' fields as JSON, by name ("character/name" for character blackboards).</summary>
        [JsonInclude]
        public Dictionary<string, JsonElement> Blackboards
        {
            get
            {
                JsonSerializerOptions options = Game.Instance is null ? new() { IncludeFields = true } : Game.Data.FileManager.Options;
                Dictionary<string, JsonElement> all = new(_stored);
                foreach (var (name, info) in _blackboards) all[name] = JsonSerializer.SerializeToElement(info.Blackboard, info.Type, options);
                foreach (var ((guid, name), info) in _characterBlackboards) all[$"{guid}/{name}"] = JsonSerializer.SerializeToElement(info.Blackboard, info.Type, options);
                return all;
            }
            private set => _stored = value;
        }

        private IBlackboard Create(string key, Type type)
        {
            if (_stored.Remove(key, out JsonElement json))
            {
                JsonSerializerOptions options = Game.Instance is null ? new() { IncludeFields = true } : Game.Data.FileManager.Options;
                if (json.Deserialize(type, options) is IBlackboard restored) return restored;
            }
            return (IBlackboard)Activator.CreateInstance(type)!;
        }

        public int PlayCount(Guid character, string situation, int dialog) => PlayCounts.GetValueOrDefault($"{character}/{situation}/{dialog}");

        public void Track(Guid character, string situation, int dialog) =>
            PlayCounts[$"{character}/{situation}/{dialog}"] = PlayCount(character, situation, dialog) + 1;

        private static Dictionary<string, (Type type, bool isDefault)> Types => _types ??= AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>().ToArray(); } })
            .Where(t => typeof(IBlackboard).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => (t, attr: t.GetCustomAttribute<BlackboardAttribute>()))
            .Where(p => p.attr is not null)
            .ToDictionary(p => p.attr!.Name, p => (p.t, p.attr!.IsDefault));

        /// <summary>The blackboard named <paramref name="name"/> (the default one when null), for <paramref name="character"/> when it is a character blackboard.</summary>
        public BlackboardInfo? FindBlackboard(string? name, Guid? character = null)
        {
            name ??= Types.FirstOrDefault(kv => kv.Value.isDefault).Key;
            if (name is null || !Types.TryGetValue(name, out var entry)) return null;

            if (typeof(ICharacterBlackboard).IsAssignableFrom(entry.type))
            {
                if (character is not Guid guid) return null;
                if (!_characterBlackboards.TryGetValue((guid, name), out BlackboardInfo? c))
                    _characterBlackboards[(guid, name)] = c = new(name, Create($"{guid}/{name}", entry.type));
                return c;
            }

            if (!_blackboards.TryGetValue(name, out BlackboardInfo? info))
                _blackboards[name] = info = new(name, Create(name, entry.type));
            return info;
        }

        private static FieldInfo? Field(BlackboardInfo info, string fieldName) =>
            info.Type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public bool HasVariable(string? name, string fieldName, Guid? character = null) =>
            FindBlackboard(name, character) is BlackboardInfo info && Field(info, fieldName) is not null;

        public T GetValue<T>(string? name, string fieldName, Guid? character = null)
        {
            if (FindBlackboard(name, character) is BlackboardInfo info && Field(info, fieldName) is FieldInfo f && f.GetValue(info.Blackboard) is T value)
                return value;
            return default!;
        }

        public bool GetBool(string? name, string fieldName, Guid? character = null) => GetValue<bool>(name, fieldName, character);
        public int GetInt(string? name, string fieldName, Guid? character = null) => GetValue<int>(name, fieldName, character);
        public float GetFloat(string? name, string fieldName, Guid? character = null) => GetValue<float>(name, fieldName, character);
        public string GetString(string? name, string fieldName, Guid? character = null) => GetValue<string>(name, fieldName, character) ?? string.Empty;

        public void SetValue<T>(string? name, string fieldName, T value, Guid? character = null)
        {
            if (FindBlackboard(name, character) is not BlackboardInfo info)
            {
                GameLogger.Error($"No blackboard {name} to set {fieldName}.");
                return;
            }
            SetValue(info, fieldName, value, false, character);
        }

        /// <summary>Sets a field of <paramref name="info"/>; <paramref name="isRevertingTrigger"/> marks a reset that doesn't count as a change.</summary>
        public void SetValue<T>(BlackboardInfo info, string fieldName, T value, bool isRevertingTrigger = false, Guid? character = null)
        {
            if (Field(info, fieldName) is not FieldInfo field)
            {
                GameLogger.Error($"No field {fieldName} in blackboard {info.Name}.");
                return;
            }
            object? v = value is string s ? ValidateStringField(fieldName, s) : (object?)value;
            Type target = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
            if (v is not null && target != v.GetType() && v is IConvertible)
                v = target.IsEnum ? Enum.ToObject(target, v) : Convert.ChangeType(v, target);
            if (Equals(field.GetValue(info.Blackboard), v)) return;
            field.SetValue(info.Blackboard, v);
            if (isRevertingTrigger) return;

            OnFieldModified(info.Name, character, field, fieldName, value);
            BlackboardKind kind = info.Blackboard.Kind;
            foreach (var (notification, watched) in _watchers.ToArray())
                if ((watched & kind) != 0) notification();
        }

        public void SetInt(string? name, string fieldName, BlackboardActionKind kind, int value, Guid? character = null)
        {
            int current = GetInt(name, fieldName, character);
            SetValue(name, fieldName, kind switch
            {
                BlackboardActionKind.Add => current + value,
                BlackboardActionKind.Minus => current - value,
                _ => value
            }, character);
        }

        public void SetBool(string? name, string fieldName, BlackboardActionKind kind, bool value, Guid? character = null) =>
            SetValue(name, fieldName, kind == BlackboardActionKind.Toggle ? !GetBool(name, fieldName, character) : value, character);

        public void SetString(string? name, string fieldName, string value, Guid? character = null) => SetValue(name, fieldName, value, character);

        /// <summary>Calls <paramref name="notification"/> whenever a field of a blackboard of <paramref name="kind"/> changes.</summary>
        public void Watch(Action notification, BlackboardKind kind) => _watchers.Add((notification, kind));

        public void ResetWatcher(BlackboardKind kind, Action notification) => _watchers.Remove((notification, kind));

        protected virtual void OnFieldModified<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T>(
            string blackboardName, Guid? blackboardGuid, FieldInfo fieldInfo, string fieldName, T value) { }

        /// <summary>The text to keep for a string field; as given unless a derived tracker says otherwise.</summary>
        public virtual string ValidateStringField(string fieldName, string @string) => @string;
    }
}
