/*
 * Plain data rather than a component, pairing a list of criterion nodes with a localized message.
 * The list starts empty and the message starts as a new LocalizedString.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Services;
using System.Collections.Immutable;
using Murder.Diagnostics;
using Murder.Assets;
using Murder.Core.Geometry;
using Bang.Interactions;
using Road.Interactions;
using Murder.Components;
using Road.Core;
using Murder.Attributes;
using Murder.Utilities.Attributes;


namespace Road.Components;
public readonly struct RuleMatchRequirement
{
    [Tooltip("Requirements so that the interaction can be made")]
    public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

    [Tooltip("Message that will appear when requirements do not match")]
    public readonly LocalizedString LocalizedMessage = new();

    /// <summary>
    /// Declared so that new() runs the field initializers above instead of leaving the array
    /// default.
    /// </summary>
    public RuleMatchRequirement()
    {
    }
}
