// Stand-in for the engine's editor and serialization attributes (Murder.Attributes, Murder.Utilities.Attributes,
// Murder.Diagnostics, Murder.Core.Dialogs), written from this game's calls. The save reads the persistence marks and
// [RuntimeOnly]; the rest only mark code.
namespace Murder.Attributes
{
    public class TooltipAttribute : Attribute { public readonly string Text; public TooltipAttribute(string tooltip) => Text = tooltip; }
    public class GameAssetIdAttribute : Attribute
    {
        public readonly Type AssetType; public readonly bool CanBeEmpty, IsGameAsset, DataEditor;
        public GameAssetIdAttribute(Type type, bool canBeEmpty = true, bool isGameAsset = true, bool dataEditor = true)
        { AssetType = type; CanBeEmpty = canBeEmpty; IsGameAsset = isGameAsset; DataEditor = dataEditor; }
    }
    public class GameAssetIdAttribute<T> : GameAssetIdAttribute { public GameAssetIdAttribute() : base(typeof(T)) { } }
    public class ShowInEditorAttribute : Attribute { }
    public class HideInEditorAttribute : Attribute { }
    public class FolderAttribute : Attribute { }
    public class DefaultAttribute : Attribute { public readonly string Text; public DefaultAttribute(string text) => Text = text; }
    public class SliderAttribute : Attribute { public readonly float Minimum, Maximum; public SliderAttribute(float minimum, float maximum) { Minimum = minimum; Maximum = maximum; } }
    public class DoNotPersistOnSaveAttribute : Attribute { }
    public class DoNotPersistEntityOnSaveAttribute : Attribute { }
    public class PersistOnSaveAttribute : Attribute { }
    public class OnlyPersistThisComponentForEntityOnSaveAttribute : Attribute { }
    public class KeepOnReplaceAttribute : Attribute { }
    public class MultilineAttribute : Attribute { }
    public class ShowFirstLineAttribute : Attribute { }
    public class TypeOfAttribute : Attribute { public readonly Type Type; public TypeOfAttribute(Type type) => Type = type; }
    public class IgnoreFromEditorAttribute : Attribute { }
    public class EditorSystemAttribute : Attribute { }
    public class StoryAttribute : Attribute { }
    public class DialogueEditorAttribute : Attribute { }
    public class EditorLabelAttribute : Attribute { public readonly string[] Labels; public EditorLabelAttribute(params string[] labels) => Labels = labels; }
    public class EditorTupleTooltipAttribute : Attribute
    {
        public readonly string? Item1, Item2;
        public EditorTupleTooltipAttribute(string? item1, string? item2) { Item1 = item1; Item2 = item2; }
    }
    [Flags] public enum EditorFieldFlags { None = 0, IgnoreWhenNoHeader = 1, IgnoreNames = 2 }
    public class EditorFieldPropertiesAttribute : Attribute { public readonly EditorFieldFlags Flags; public EditorFieldPropertiesAttribute(EditorFieldFlags flags) => Flags = flags; }
}

namespace Murder.Utilities.Attributes
{
    public class RuntimeOnlyAttribute : Attribute { }
    [Flags]
    public enum EventMessageAttributeFlags
    {
        None = 0, UseConstants = 1, IgnoreSingleState = 1 << 1, CheckDisplayOnly = 1 << 2, OnlyTriggersSfxIfValidEvent = 1 << 3,
        Signal = 1 << 4, CheckStateMachines = 1 << 5, Timestamp = 1 << 6, ApplyEvents = 1 << 7, FromEntity = 1 << 8,
        AnimationEvent = 1 << 9, DontRemoveOnHalt = 1 << 10
    }
    public class EventMessagesAttribute : Attribute
    {
        public readonly string[] Events; public readonly EventMessageAttributeFlags Flags;
        public EventMessagesAttribute(params string[] events) => Events = events;
        public readonly string[] Fields = [];
        public EventMessagesAttribute(EventMessageAttributeFlags flags, params string[] events) { Flags = flags; Events = events; }
        /// <param name="fields">Fields of the marked type that the events refer to.</param>
        public EventMessagesAttribute(EventMessageAttributeFlags flags, string[] events, string[] fields) { Flags = flags; Events = events; Fields = fields; }
    }
    public class TargetAttribute : Attribute { }
    public class AnchorAttribute : Attribute { }
    public class ChildIdAttribute : Attribute { }
    public class CustomNameAttribute : Attribute { public readonly string Name; public CustomNameAttribute(string name) => Name = name; }
    public class CollisionLayerAttribute : Attribute { }
    public class SpriteBatchReferenceAttribute : Attribute { }
    public class PaletteColorAttribute : Attribute { }
    public class FontAttribute : Attribute { }
    public class SoundPlayerAttribute : Attribute { }
    /// <summary>Marks a component that replacing with an equal value doesn't count as a change of.</summary>
    public interface IDoNotCheckOnReplaceTag { }
}

namespace Murder.Diagnostics
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public readonly string Help; public CommandAttribute(string help) => Help = help; }
}

namespace Murder.Core.Dialogs
{
    public class BlackboardAttribute : Attribute
    {
        public readonly string Name; public readonly bool IsDefault;
        public BlackboardAttribute(string name, bool isDefault = false) { Name = name; IsDefault = isDefault; }
    }
    public class TriggerAttribute : Attribute { }
    public class BlackboardFieldAttribute : Attribute { public readonly BlackboardKind Kind; public BlackboardFieldAttribute(BlackboardKind kind) => Kind = kind; }
}
