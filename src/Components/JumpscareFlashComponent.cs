/*
 * Holds editor-set settings for a jumpscare flash: a list of conditions, a delay and a flash
 * duration, a sprite asset as the image, and a maximum glitch and alpha. It also chooses whether
 * an interaction triggers never, on start or on end.
 */
using Bang.Components;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Components;

public readonly struct JumpscareFlashComponent : IComponent
{
    public enum TriggerInteractionStyle
    {
        Never,
        OnStart,
        OnEnd,
    }

    public readonly ImmutableArray<ICondition> Conditions = ImmutableArray<ICondition>.Empty;
    public readonly float MaxGlitch = 0.2f;
    public readonly float DelayDuration = 0.8f;
    public readonly float FlashDuration = 0.2f;

    [GameAssetId<SpriteAsset>]
    public readonly Guid Image = Guid.Empty;

    public readonly float MaxAlpha = 0;
    public readonly TriggerInteractionStyle TriggerInteraction = TriggerInteractionStyle.Never;

    public JumpscareFlashComponent()
    {
    }
}
