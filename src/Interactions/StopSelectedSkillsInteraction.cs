/*
 * Stops the interactor's selected skills through SkillServices, tagging the request as coming from
 * the story and passing the configured flags. The interacted entity is not used.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Core.Dialogs;
using Road.Components;
using Road.Services;
using Bang;
using System;
using System.Collections.Immutable;
using Murder;
using Murder.Diagnostics;
using Road.Core;
using Murder.Services;
using Murder.Save;

namespace Road.Interactions
{
    public readonly struct StopSelectedSkillsInteraction : IInteraction
    {
        /// <summary>
        /// None by default. Setting flags changes how StopSelectedSkills handles the request.
        /// </summary>
        public readonly StopSelectedFlags Flags = StopSelectedFlags.None;

        public StopSelectedSkillsInteraction() { }

        public void Interact(Bang.World world, Entity interactor, Entity? interacted)
        {
            SkillServices.StopSelectedSkills(interactor, StopSelectedSkillOrigin.Story, Flags);
        }
    }
}
