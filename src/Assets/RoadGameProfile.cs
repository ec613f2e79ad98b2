/*
 * Adds game-specific settings to the game profile: the road library asset id, which the attribute
 * does not allow to be empty, and three FMOD VCA ids for the music, sound and voice settings. It
 * also has a journey-recording switch that is off by default.
 */
using Murder.Assets;
using Murder.Core.Sounds;
using Murder.Attributes;
using System;
using Road.Attributes;
using System.Collections.Immutable;
using Murder.Core;

namespace Road.Assets;

public class RoadGameProfile : GameProfile
{
    [GameAssetId(typeof(RoadLibraryAsset), canBeEmpty: false)]
    public readonly Guid Library;
    
    [FmodId(FmodIdKind.Vca), Tooltip("This is the bus in fmod that translates to the music setting.")] 
    public readonly SoundEventId MusicVca;

    [FmodId(FmodIdKind.Vca), Tooltip("This is the bus in fmod that translates to the sound setting.")] 
    public readonly SoundEventId SoundVca;

    [FmodId(FmodIdKind.Vca), Tooltip("This is the bus in fmod that translates to the voice setting.")] 
    public readonly SoundEventId VoiceVca;

    public readonly bool RecordJourney = false;
}
