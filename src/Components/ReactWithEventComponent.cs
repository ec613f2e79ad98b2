/*
 * Holds three runtime-only components that are not saved: one holds an IReactWithEvent reaction,
 * one a float time, and one an integer romance value. Each has a parameterless constructor, so
 * new() leaves its field null or zero, and each has a second constructor that sets the field.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components
{
    [RuntimeOnly, DoNotPersistOnSave]
    public readonly struct ReactWithEventComponent : IComponent
    {
        public readonly IReactWithEvent Reaction;
       
        public ReactWithEventComponent()
        {
        }

        public ReactWithEventComponent(IReactWithEvent reaction)
        {
            Reaction = reaction;
        }
    }
    
    [RuntimeOnly, DoNotPersistOnSave]
    public readonly struct ReactedAtComponent : IComponent
    {
        public readonly float At;
       
        public ReactedAtComponent()
        {
        }

        public ReactedAtComponent(float at)
        {
            At = at;
        }
    }
    
    [RuntimeOnly, DoNotPersistOnSave]
    public readonly struct RomanceChoiceComponent : IComponent
    {
        public readonly int RomanceAt;
       
        public RomanceChoiceComponent()
        {
        }

        public RomanceChoiceComponent(int romanceAt)
        {
            RomanceAt = romanceAt;
        }
    }
}
