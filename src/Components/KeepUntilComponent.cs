/*
 * Runtime pairing of a RoadComponentKind with a float Until value; both are set only by its
 * constructor, and the component is left out of saves.
 */
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Interactions;
using Murder.Utilities.Attributes;
using System.Text.Json.Serialization;

namespace Road.Components;

[RuntimeOnly, DoNotPersistOnSave]
public readonly struct KeepUntilComponent : IComponent
{
    public readonly RoadComponentKind ComponentType;
    public readonly float Until;
    public KeepUntilComponent(RoadComponentKind component, float until) 
    {
        ComponentType = component;
        Until = until;
    }
}
