/*
 * Asset holding the game's sound event and parameter references, grouped into plain nested classes
 * for the editor, plus per-world sound actions to run when a map loads or unloads. The serialized
 * load and unload arrays are indexed lazily into two dictionaries keyed by world Guid, built
 * together the first time either lookup runs. OnModified drops both dictionaries, so an edited
 * asset is re-indexed on the next query. A static helper applies a selector to the interface sound
 * database and wraps the chosen event and a volume in a playable UiSoundInfo.
 */
using Bang;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Utilities.Attributes;
using Road.Core;
using Road.Core.Sounds;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Road.Components;

namespace Road.Assets
{
    public class SoundDatabaseAsset : GameAsset
    {
        public readonly SoundEventId MainSong;
        public readonly SoundEventId DefaultAcquireItem;
        public readonly SoundEventId Item;
        public readonly SoundEventId ItemFound;
        public readonly SoundEventId ServerAlarm;

        /// <summary>
        /// Each blackboard fact is a dictionary key, so a fact maps to exactly one global parameter
        /// id.
        /// </summary>
        [Folder]
        [SoundParameter(SoundParameterKind.Global)]
        [EditorLabel("\xF2A2", "\xF001")]
        [EditorTupleTooltip("Field defined in SoundBlackboard.cs", null)]
        [Tooltip("Blackboard variables <-> parameters")]
        public readonly ComplexDictionary<SoundFact, ParameterId> Parameters = new();

        /// <summary>
        /// Keyed by ambience type, so each type holds a single event.
        /// </summary>
        [Folder]
        [Tooltip("Ambience sound on the screen. It will be played once regardless on the amount on the screen.")]
        public readonly ComplexDictionary<AmbienceSoundInScreenType, SoundEventId> MonstersAmbientSounds = new();

        public readonly ParameterId SwordSpeakerGlitch = new();

        public readonly SoundEventId MenuTyping;
        public readonly ParameterId MenuTypingParamInput = new();
        public readonly ParameterId MenuTypingParamPosition = new();

        [Folder]
        public readonly DigitalWorldSounds Digital = new();

        [Folder]
        public readonly BuffsSounds Buff = new();

        [Folder]
        public readonly MusicEvents Music = new();

        [Folder]
        public readonly CutsceneSoundEffects Cutscenes = new();

        [Folder]
        public readonly NpcEvents Npcs = new();

        [Folder]
        public readonly ItemEvents Items = new();

        /// <summary>
        /// The private load and unload arrays are only read through the Guid-keyed caches built by
        /// BuildOnMapLoadActions.
        /// </summary>
        [Folder]
        [Serialize]
        [Tooltip("Events triggered every time this map is loaded")]
        private readonly ImmutableArray<EventsForWorld> _onMapLoad = ImmutableArray<EventsForWorld>.Empty;

        [Folder]
        [Serialize]
        [Tooltip("Events triggered every time this map is unloaded")]
        private readonly ImmutableArray<EventsForWorld> _onMapUnload = ImmutableArray<EventsForWorld>.Empty;

        public override string EditorFolder => "#\xF7A6Sounds";
        public override char Icon => '\xF7A6';
        public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(0.5f, 1f, 0.2f, 1f);

        /// <summary>
        /// Null means the cache is not built yet or was cleared by OnModified.
        /// </summary>
        private Dictionary<Guid, EventsForWorld>? _onMapLoadCache = null;
        /// <summary>
        /// Returns null when no load entry exists for this world.
        /// </summary>
        /// <summary>
        /// The interface sound that <paramref name="sound"/> picks, played at <paramref name="volume"/>;
        /// null when the interface sounds have none.
        /// </summary>
        public static UiSoundInfo? TryGetUiSoundInfo(Func<UiSoundDatabaseAsset, SoundEventId> sound, float volume = 1)
        {
            // The selector runs against the interface sound database fetched at call time; for
            // example, passing UiSoundDatabaseAsset.Close yields its GenericClose event.
            SoundEventId id = sound(Road.Services.LibraryServices.GetUiSoundDatabase());
            // An event with an empty Guid counts as unset and gives null; otherwise the volume is
            // kept with the event, so volume 0.5 gives UiSoundInfo(id, 0.5).
            return id.IsGuidEmpty ? null : new UiSoundInfo(id, volume);
        }

        public EventsForWorld? GetWorldLoadEvents(Guid guid)
        {
            // Ensures both caches exist; the MemberNotNull attributes on the builder let the
            // compiler treat the cache as non-null after this call.
            BuildOnMapLoadActions();

            // A world with no load entry returns null, including a world listed only in the unload
            // array.
            if (_onMapLoadCache.TryGetValue(guid, out var world))
            {
                return world;
            }

            return null;
        }

        private Dictionary<Guid, EventsForWorld>? _onMapUnloadCache = null;
        public EventsForWorld? GetWorldUnloadEvents(Guid guid)
        {
            // This is the same builder as the load path. It fills both dictionaries, so whichever
            // lookup runs first also builds the other cache.
            BuildOnMapLoadActions();

            if (_onMapUnloadCache.TryGetValue(guid, out var world))
            {
                return world;
            }

            return null;
        }


        /// <summary>
        /// Builds both caches in one pass. The early return needs both to be non-null, so if only
        /// one is missing, both are rebuilt from scratch.
        /// </summary>
        [MemberNotNull(nameof(_onMapLoadCache))]
        [MemberNotNull(nameof(_onMapUnloadCache))]
        private void BuildOnMapLoadActions()
        {
            // Already built
            if (_onMapLoadCache is not null && _onMapUnloadCache is not null) return;

            // A new dictionary replaces any old one, so rebuilding never mixes stale entries with
            // fresh ones.
            _onMapLoadCache = new();
            foreach (var a in _onMapLoad)
            {
                // For duplicate world entries, the first in array order wins and later ones are
                // skipped with a warning. For example, two load entries for one world keep only
                // the first entry's actions.
                if (_onMapLoadCache.ContainsKey(a.World))
                {
                    GameLogger.Warning($"Inserting {a.World} actions twice?");
                    continue;
                }

                _onMapLoadCache[a.World] = a;
            }

            // The unload cache is filled independently, so a world may appear in both arrays with
            // different actions.
            _onMapUnloadCache = new();
            foreach (var a in _onMapUnload)
            {
                if (_onMapUnloadCache.ContainsKey(a.World))
                {
                    GameLogger.Warning($"Inserting {a.World} actions twice?");
                    continue;
                }

                _onMapUnloadCache[a.World] = a;
            }
        }

        /// <summary>
        /// Clearing both caches here means edits to the load or unload arrays take effect on the
        /// next lookup.
        /// </summary>
        protected override void OnModified()
        {
            base.OnModified();

            // Reset the key cache so it needs rebuilding
            _onMapLoadCache = null;
            _onMapUnloadCache = null;
        }

    }

    /// <summary>
    /// Sound actions for one world. Start and Stop are nullable arrays, so each may be absent
    /// altogether.
    /// </summary>
    /// <summary>
    /// An interface sound and the volume it plays at.
    /// </summary>
    public readonly record struct UiSoundInfo(SoundEventId Event, float Volume)
    {
        /// <summary>
        /// Starts the event and then sets the volume for that event id, so the stored Volume is
        /// applied after playback begins.
        /// </summary>
        public void Play()
        {
            Murder.Services.SoundServices.Play(Event);
            Murder.Game.Sound.SetVolume(Event, Volume);
        }
    }

    /// <summary>
    /// These values are indexed by World in SoundDatabaseAsset's caches. Layer is nullable, so the
    /// distortion setting may be absent.
    /// </summary>
    public readonly struct EventsForWorld
    {
        [GameAssetId<WorldAsset>]
        [Tooltip("World where this applies")]
        public readonly Guid World;

        [Tooltip("Reality layer type, which optionally applies distortion to the sounds")]
        public readonly RealityLayer? Layer;

        [Tooltip("Events that will be played on trigger")]
        public readonly ImmutableArray<StartSoundEventAction>? Start;

        [Tooltip("Events that will be stopped on trigger")]
        public readonly ImmutableArray<StopSoundEventAction>? Stop;

        public EventsForWorld() { }
    }

    public readonly struct StartSoundEventAction
    {
        /// <summary>
        /// With Event null, the action applies to Layer instead.
        /// </summary>
        [Default("Start specific...")]
        public readonly SoundEventId? Event;

        /// <summary>
        /// Layer defaults to AmbienceMusic, so an action with neither an event nor a chosen layer
        /// targets that layer.
        /// </summary>
        [Tooltip("Only used if event is not specified and it should be applied to the layer instead")]
        public readonly SoundLayer Layer = SoundLayer.AmbienceMusic;
        public readonly SoundProperties Properties = SoundProperties.None;

        public StartSoundEventAction() { }
    }

    public readonly struct StopSoundEventAction
    {
        [Default("Stop specific...")]
        public readonly SoundEventId? Event;

        [Tooltip("Only used if event is not specified and it should be applied to the layer instead")]
        public readonly SoundLayer? Layer;
        /// <summary>
        /// Defaults to true on a constructed value, so stops fade unless this is turned off.
        /// </summary>
        public readonly bool FadeOut = true;

        public StopSoundEventAction() { }
    }

    /// <summary>
    /// Holder classes like this one group related event ids under one editor folder of
    /// SoundDatabaseAsset and carry no logic.
    /// </summary>
    public class DigitalWorldSounds
    {
        public readonly SoundEventId Load;
        public readonly SoundEventId Unload;

        public readonly SoundEventId TextboxAppear;
        public readonly SoundEventId TextboxDisappear;

        public readonly SoundEventId ExitSimulation;

        /// <summary>
        /// Keyed by disk kind, so each kind has one event.
        /// </summary>
        public readonly ComplexDictionary<DiskKind, SoundEventId> Disks = new();
    }

    public class BuffsSounds
    {
        public readonly SoundEventId BubbleAppear;
        public readonly SoundEventId BubbleUse;
        public readonly SoundEventId LongRangeAttack;
    }

    public class MusicEvents
    {
        public readonly SoundEventId EndOfDay;

        public readonly SoundEventId BarducTitle;
        public readonly SoundEventId BarducGameplay;
        public readonly SoundEventId BarducWin;
        public readonly SoundEventId BarducDraw;
        public readonly SoundEventId BarducLose;


        public readonly SoundEventId Mort;
        public readonly SoundEventId Apartment;
        public readonly SoundEventId IntroBreakup;
        public readonly SoundEventId ApartmentTrain;

        public readonly SoundEventId LobbyMuzak;

        public readonly SoundEventId TrainingSword;
        public readonly SoundEventId TrainingDash;

        public readonly SoundEventId TrainingHookshotIntro;
        public readonly SoundEventId TrainingHookshot;
        public readonly SoundEventId TrainingHookshotBoss;
        public readonly SoundEventId TrainingHookshotShadows;

        public readonly SoundEventId SecondTitle;
        public readonly SoundEventId ThanksForPlaying;
    }

    public class NpcEvents
    {
        public readonly SoundEventId BiancaScooter;
        public readonly SoundEventId BiancaScooterHonk;
    }

    public class CutsceneSoundEffects
    {
        public readonly SoundEventId FionaWontMove;

        public readonly SoundEventId FirstDeathTitleAppears;
        public readonly SoundEventId FirstDeathFionaDescends;
        public readonly SoundEventId DemoEndingTitleAppears;
        public readonly ParameterId CosmoMotorEngine;
    }
    
    public class ItemEvents
    {
        public readonly SoundEventId NewDishEaten;
    }
}
