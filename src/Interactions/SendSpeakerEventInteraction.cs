using System.Collections.Immutable;

using Bang.Entities;
using Bang.Interactions;

using Murder.Assets;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Utilities;

using Bang;

namespace Road.Interactions
{
    /// <summary>
    /// Sends a sound event to the SFX actors on a given entity.
    /// </summary>
    /// <param name="Speaker">Speaker to use.</param>
    /// <param name="Id">Id of the speaker</param>
    public readonly struct SendSpeakerEventInteraction : IInteraction
    {
        /// <summary>
        /// Both fields are stored, but Interact currently performs no action with them.
        /// </summary>
        public readonly AssetRef<SpeakerAsset> Speaker = new();

        public readonly string Id = string.Empty;

        public SendSpeakerEventInteraction() { }
        
        /// <summary>
        /// Lets code build the event without going through the serialized defaults.
        /// </summary>
        public SendSpeakerEventInteraction(AssetRef<SpeakerAsset> speaker, string id)
        {
            (Speaker, Id) = (speaker, id);
        }

        /// <summary>
        /// Does nothing when triggered; the configured speaker and id are not used here.
        /// </summary>
        public void Interact(World world, Entity interactor, Entity? interacted)
        {
        }
    }
}
