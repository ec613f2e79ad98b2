/*
 * Asset holding interface sound references: grouped sets for menus, dialogue, crafting, shop,
 * calendar and other screens, plus single event ids. It maps speakers to letter sounds through a
 * lazily built dictionary that OnModified clears. It also picks a random build sound with a
 * fallback, and exposes static selectors that SoundDatabaseAsset.TryGetUiSoundInfo applies to this
 * asset.
 */
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Utilities.Attributes;
using Road.Core.Sounds;
using System.Collections.Immutable;
using Road.Core;
using Murder.Diagnostics;

namespace Road.Assets
{
    public class UiSoundDatabaseAsset : GameAsset
    {
        /// <summary>
        /// These entries are indexed by Speaker into _letterSoundsCache the first time
        /// TryGetLetterSoundForSpeaker runs.
        /// </summary>
        [Folder]
        public readonly ImmutableArray<LetterSound> LetterSounds = ImmutableArray<LetterSound>.Empty;

        [Folder]
        public readonly MessagePromptSounds MessagePrompt;

        [Folder]
        public readonly MenuSounds BaseMenu;

        /// <summary>
        /// Initialized here so this class-typed group is not null on a freshly constructed asset;
        /// Notification and Calendar are handled the same way.
        /// </summary>
        [Folder]
        public readonly MainMenuSounds MainMenu = new();

        [Folder]
        public readonly DialogueSounds DialogueSounds;

        [Folder]
        public readonly ComputerSounds ComputerSounds;

        [Folder]
        public readonly EndOfDaySounds EndOfDaySounds;

        [Folder]
        public readonly ChestSounds ChestSounds;

        [Folder]
        public readonly TodoSounds TodoSounds;

        [Folder]
        public readonly HudSounds HudSounds;

        [Folder]
        public readonly TakeABreakSounds TakeABreakSounds;
        
        [Folder]
        public readonly LaikaJobMenuSounds LaikaJob;

        [Folder]
        public readonly ChooseEquipmentWheel EquipWheel;

        [Folder]
        public readonly InventorySounds Inventory;

        [Folder]
        public readonly NotificationSounds Notification = new();
        
        [Folder]
        public readonly ConversationReactionsSounds Reactions;
        
        [Folder]
        public readonly FarmingResources Farming;

        [Folder]
        public readonly SwordResources Sword;
        
        [Folder]
        public readonly CalendarSounds Calendar = new();
        
        public readonly ParameterId NpcFootsteps = new();

        public readonly SoundEventId Back;
        public readonly SoundEventId StartGame;
        public readonly SoundEventId ContinueGame;
        public readonly SoundEventId LoadingGame;

        public readonly SoundEventId TypingText;
        public readonly SoundEventId OnError;
        
        [Tooltip("Played when a npc has not been specified a dialogue sound")] 
        public readonly SoundEventId FallbackDialogueSound;

        public readonly SoundEventId Pause;
        public readonly SoundEventId Unpause;

        public readonly SoundEventId SkippingCutscene;
        public readonly SoundEventId CinematicsSnapshot;
        public readonly SoundEventId FadeScreenWithSolidColorSnapshot;
        public readonly SoundEventId PauseSnapshot;

        public readonly SoundEventId LoadingSnapshot;

        public readonly SoundEventId BorderStart;
        public readonly SoundEventId BorderEnd;

        public readonly SoundEventId HarvestError;

        public readonly SoundEventId CraftUiOpen;
        public readonly SoundEventId CraftUiSelect;
        public readonly SoundEventId CraftUiClose;
        public readonly SoundEventId CraftPlace;
        public readonly SoundEventId CraftError;
        public readonly SoundEventId CraftBuildComplete;
        public readonly SoundEventId CraftHover;
        public readonly SoundEventId CraftDisassemble;

        /// <summary>
        /// One of these plays when a blueprint is built; with none, <see cref="CraftBuildComplete"/> plays.
        /// </summary>
        public readonly ImmutableArray<SoundEventId> Build = ImmutableArray<SoundEventId>.Empty;

        public readonly SoundEventId ShopUiOpen;
        public readonly SoundEventId ShopUiClose;
        public readonly SoundEventId ShopSell;
        public readonly SoundEventId ShopSellTotal;
        public readonly SoundEventId ShopBuy;
        public readonly SoundEventId ShopMenuSound;
        public readonly SoundEventId ShopQuantityChange;
        public readonly SoundEventId ShopConfirmSelected;
        public readonly SoundEventId ShopError;
        public readonly SoundEventId ShopCancel;

        public readonly SoundEventId LevelUp;
        public readonly SoundEventId LevelUpSkill;

        public readonly SoundEventId NewItemFound;

        public readonly SoundEventId UseItem;

        public readonly SoundEventId GlitchedAmbience;
        public readonly SoundEventId GlitchNoiseEffect;

        public readonly SoundEventId StaminaNudge;

        public readonly SoundEventId GenericOpen;
        /// <summary>
        /// The static Close selector returns this event.
        /// </summary>
        public readonly SoundEventId GenericClose;

        /// <summary>
        /// Picks the sound a screen plays when it opens on a confirm; see <see cref="SoundDatabaseAsset.TryGetUiSoundInfo"/>.
        /// </summary>
        public static readonly Func<UiSoundDatabaseAsset, SoundEventId> Confirm = sounds => sounds.BaseMenu.MenuSubmit;

        /// <summary>
        /// Picks the sound a screen plays when it closes.
        /// </summary>
        public static readonly Func<UiSoundDatabaseAsset, SoundEventId> Close = sounds => sounds.GenericClose;

        /// <summary>
        /// Null means the index is not built yet or was cleared by OnModified.
        /// </summary>
        private Dictionary<Guid, LetterSound>? _letterSoundsCache = null;

        public override string EditorFolder => "#\xF7A6Sounds";

        public override char Icon => '\xF7A6';
        public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(0.5f, 1f, 0.2f, 1f);

        /// <summary>
        /// Plays a random <see cref="Build"/> sound at <paramref name="position"/> of the running world.
        /// </summary>
        public void PlayBuild(Random random, System.Numerics.Vector2 position)
        {
            // With three Build entries, random.Next(3) picks index 0, 1 or 2. A default or empty
            // array falls back to CraftBuildComplete, and IsDefaultOrEmpty also guards the Length
            // read on an uninitialized array.
            SoundEventId sound = Build.IsDefaultOrEmpty ? CraftBuildComplete : Build[random.Next(Build.Length)];
            // With no active scene or world, nothing is requested.
            if (Murder.Game.Instance?.ActiveScene?.World is Bang.World world)
            {
                Murder.Services.SoundServices.RequestSound(world, sound, position);
            }
        }

        public SoundEventId? TryGetLetterSoundForSpeaker(Guid roadSpeakerGuid)
        {
            // Built once on the first lookup and reused until OnModified clears it.
            if (_letterSoundsCache == null)
            {
                _letterSoundsCache = new();
                foreach (var l in LetterSounds)
                {
                    // Uses indexer assignment, so a speaker listed twice keeps its later entry,
                    // unlike SoundDatabaseAsset's world caches, which keep the first.
                    _letterSoundsCache[l.Speaker] = l;
                }
            }

            // Returns the entry's Event, which can itself be null, so a null result means either
            // no entry or an entry without an event.
            if (_letterSoundsCache.TryGetValue(roadSpeakerGuid, out var sound))
            {
                return sound.Event;
            }

            return null;
        }

        protected override void OnModified()
        {
            // Clearing the index makes letter-sound edits visible on the next speaker lookup.
            base.OnModified();

            // Reset the key cache so it needs rebuilding
            _letterSoundsCache = null;
        }
    }
    
    public readonly struct LetterSound
    {
        [GameAssetId<RoadSpeakerAsset>]
        public readonly Guid Speaker = Guid.Empty;
        /// <summary>
        /// Nullable, so a speaker can be listed without an event.
        /// </summary>
        public readonly SoundEventId? Event;

        public LetterSound()
        {
        }

        /// <summary>
        /// Sets only the speaker and leaves Event null.
        /// </summary>
        public LetterSound(Guid speaker)
        {
            Speaker = speaker;
        }
    }

    public readonly struct MessagePromptSounds
    {
        public readonly SoundEventId Gift;
        public readonly SoundEventId Book;
        public readonly SoundEventId Close;

        /// <summary>
        /// Every style other than Book maps to Gift, and Close is never returned by this method.
        /// </summary>
        public SoundEventId Sound(MessageStyle style) => style switch
        {
            MessageStyle.Book => Book,
            _ => Gift
        };
    }

    /// <summary>
    /// Menu is a nested set, separate from the asset-level BaseMenu.
    /// </summary>
    public class MainMenuSounds
    {
        public readonly SoundEventId LogoClick;
        public readonly SoundEventId LogoShimmer;
        public readonly MenuSounds Menu;
        public readonly SoundEventId Back;
    }
    
    public class NotificationSounds
    {
        public readonly SoundEventId InventorySpace;
        public readonly SoundEventId SocialInfo;
    }
    
    public class CalendarSounds
    {
        public readonly SoundEventId Open;
        public readonly SoundEventId Close;
        public readonly SoundEventId Scroll;
    }
}
