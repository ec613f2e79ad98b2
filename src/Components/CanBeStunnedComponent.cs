using Bang.Components;

namespace Road.Components;

///<summary>
/// This component is a flag and used to mark that this entity can be stunned.
///</summary>
public readonly struct CanBeStunnedComponent : IComponent {}
