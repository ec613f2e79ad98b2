/*
 * Carries one ambience type for its entity, ShadowMonster when built with new().
 */
using Bang.Components;

namespace Road.Components;

public readonly struct AmbienceSoundInScreenComponent : IComponent
{
    public readonly AmbienceSoundInScreenType Type = AmbienceSoundInScreenType.ShadowMonster;

    public AmbienceSoundInScreenComponent()
    {
    }
}
