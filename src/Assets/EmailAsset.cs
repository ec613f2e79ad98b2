/*
 * Describes in-game emails as data. An EmailAsset holds the sender, subject and body situation, an
 * optional EmailButton with its actions, an optional AfterRead list of interactions, and a
 * received day. EmailManagerAsset lists EmailSchedule entries, each pairing a reference to an
 * EmailAsset with an optional AdvancedSchedule. EmailReceivedInfo records one received email by
 * asset id, day and position when added.
 */
using Bang.Components;
using Bang.Interactions;
using System.Collections.Immutable;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using System.Numerics;
using Murder.Utilities;
using Road.Core;

namespace Road.Assets
{
    public class EmailAsset : GameAsset
    {
        public override char Icon => '\uF0E0';
        public override Vector4 EditorColor => new(0.23f, 0.9f, 0.4f, 1);
        /// <summary>
        /// Builds a nested folder path where each segment is prefixed with "#" and the Icon
        /// character, placing emails in a Webmails folder inside an Email folder.
        /// </summary>
        public override string EditorFolder => "#" + Icon + "Email\\#" + Icon + "Webmails";

        public readonly EmailButton? EmailButton;
        public readonly ImmutableArray<IInteractiveComponent>? AfterRead;
        public readonly int ReceivedAtDay;

        public readonly LocalizedString LocalizedSender = new();
        public readonly LocalizedString LocalizedSubject = new();

        [ShowFirstLine]
        public readonly SituationComponent Body = new();
    }

    public readonly struct EmailReceivedInfo
    {
        public readonly Guid Id;
        /// <summary>
        /// ReceivedDay is an init property rather than a readonly field, so a with expression can
        /// copy the struct with another day while Id and IndexWhenAdded stay as set.
        /// </summary>
        public int ReceivedDay { get; init; }
        public readonly int IndexWhenAdded;

        public EmailReceivedInfo(Guid id, int receivedDate, int indexWhenAdded)
        {
            Id = id;
            ReceivedDay = receivedDate;
            IndexWhenAdded = indexWhenAdded;
        }

    }

    public readonly struct EmailButton
    {
        // If this is null, no answer/button is required
        public readonly LocalizedString? Button = new();

        // This will be used if this is not null, it'll use the one above otherwise.
        public readonly LocalizedString? ButtonAfterPressed = new();

        public readonly ImmutableArray<IInteractiveComponent>? Actions = null;

        /// <summary>
        /// Field initializers run only through this constructor; default(EmailButton) leaves all
        /// three fields null.
        /// </summary>
        public EmailButton() { }
    }

    public readonly struct EmailSchedule
    {
        public readonly AssetRef<EmailAsset> Email = new();

        [Tooltip("When the email will be sent.")]
        public readonly AdvancedSchedule? When = null;

        public EmailSchedule() { }
    }

    /// <summary>
    /// Write emails with answers, events whe reading them, and when to send.
    /// </summary>
    public class EmailManagerAsset : GameAsset
    {
        public override char Icon => '\uF0E0';
        public override Vector4 EditorColor => new(0.23f, 0.9f, 0.4f, 1);
        public override string EditorFolder => "#" + Icon + "Email\\#" + Icon + "Manager";

        public ImmutableArray<EmailSchedule> Emails = ImmutableArray<EmailSchedule>.Empty;
    }
}
