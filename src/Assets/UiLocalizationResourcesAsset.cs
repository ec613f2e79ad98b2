/*
 * Collects the UI's localized strings into one editor asset. It holds grouped resource objects,
 * each shown as a folder, plus loose strings for common prompts and the layout of the
 * village-naming keyboard. KeyboardReferenceSize is recomputed on every read: rows "abc" and "de"
 * give X = 2 and Y = 3, and an empty layout gives 0 and 0. The length counts characters, and
 * spaces marking empty slots count too.
 */
using Bang.Contexts;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    public class UiLocalizationResourcesAsset : GameAsset
    {

        /// <summary>
        /// The group fields are mutable and start as new instances, so a freshly constructed asset
        /// has none of them null.
        /// </summary>
        [Folder]
        public MenuLocalizationResources Menu = new ();

        [Folder]
        public ItemLocalizationResources Items = new ();

        [Folder]
        public BuffLocalizationResources Buffs = new();

        [Folder]
        public ButtonsLocalizationResources Buttons = new();

        [Folder]
        public TimeLocalizationResources Time = new();

        [Folder]
        public PopupLocalizationResources Popups = new();

        [Folder]
        public ComputerResources Computer = new();

        [Folder]
        public SoulbondResources Soulbond = new();

        [Folder]
        public ShopResources Shop = new();

        [Folder]
        public FriendResources Friends = new();

        [Folder]
        public TaskResources Tasks = new();

        [Folder]
        public NotificationResources Notifications = new();

        [Folder]
        public TakeABreakResources TakeABreak = new();

        [Folder]
        public TutorialResources Tutorial = new();

        [Folder]
        public GenericNpcResources GenericNpcs = new();

        [Folder]
        public CraftingResources Crafting = new();

        [Folder]
        public InteractionResources Interaction = new();

        [Folder]
        public BarducResources Barduc = new();

        [Folder]
        public MapResources MapResources = new();

        [Folder]
        public FarmResources Farm = new();

        /// <summary>
        /// The loose strings are readonly and have no initializer, so they keep LocalizedString's
        /// default until they are filled in.
        /// </summary>
        public readonly LocalizedString Unknown;
        public readonly LocalizedString Stop;
        public readonly LocalizedString Interrupt;
        public readonly LocalizedString Pickup;
        public readonly LocalizedString LevelUp;
        public readonly LocalizedString YouFound;
        public readonly LocalizedString YouBought;
        public readonly LocalizedString YouMade;
        public readonly LocalizedString Nevermind;
        public readonly LocalizedString GotIt;
        public readonly LocalizedString Or;
        public readonly LocalizedString DefaultVillageName;
        public readonly LocalizedString WriteTheNameOfVillage;

        /// <summary>
        /// Rows of the on-screen keyboard used to name the village; a space marks an empty slot.
        /// </summary>
        public readonly ImmutableArray<string> KeyboardReference = ImmutableArray<string>.Empty;

        /// <summary>
        /// Rows in X and the longest row's length in Y.
        /// </summary>
        public Murder.Core.Geometry.Point KeyboardReferenceSize => new(KeyboardReference.Length, KeyboardReference.IsEmpty ? 0 : KeyboardReference.Max(r => r.Length));
      
        /// <summary>
        /// Files this asset under the Ui editor folder, apart from the tracker assets.
        /// </summary>
        public override string EditorFolder => "#\uF566Ui";
 
        public override char Icon => '\uF566';
        public override Vector4 EditorColor => new Vector4(1, 0.8f, 0.25f, 1);
    }
}
