/*
 * Defines two plain groups of localized UI strings: popup texts about equipping, and button
 * labels. UiLocalizationResourcesAsset nests them as its Popups and Buttons folders.
 */
using Murder.Assets;
using Murder.Attributes;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    public class PopupLocalizationResources
    {
        public readonly LocalizedString EquippedAlready;
        public readonly LocalizedString EquipAtComputerDisclaimer;
        public readonly LocalizedString EquipAtUnknownDisclaimer;
    }

    public class ButtonsLocalizationResources
    {
        public readonly LocalizedString ChangeTabs;
        public readonly LocalizedString Close;
        public readonly LocalizedString SelectLocation;
        public readonly LocalizedString MoveOne;
        public readonly LocalizedString MoveStack;
    }
}
