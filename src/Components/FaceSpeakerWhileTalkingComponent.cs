using Bang.Components;

namespace Road.Components;

/// <summary>
/// The npc turns to face whoever speaks while talking.
/// </summary>
public readonly struct FaceSpeakerWhileTalkingComponent : IComponent { }
