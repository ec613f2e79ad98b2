/*
 * Holds a list of dialog criteria together with a situation component as one serializable rule.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core;
using Murder.Save;
using System.Collections.Immutable;
using Murder.Attributes;
using System.Numerics;
using Murder.Serialization;

using System.Text.Json.Serialization;

using Murder.Utilities;
using Murder.Messages;
using Murder.Components;
using System.Runtime.CompilerServices;
using Road.Services;
using Bang.Contexts;

using System.Text.Json;

using Murder.Diagnostics;


namespace Road.StateMachines;


public readonly struct DisableRule
{
    /// <summary>
    /// Sets an empty criteria list and a fresh reaction; default(DisableRule) bypasses this
    /// constructor and leaves Conditions as a default ImmutableArray.
    /// </summary>
    public DisableRule()
    {
        Conditions = ImmutableArray<Murder.Core.Dialogs.CriterionNode>.Empty;
        Reaction = new SituationComponent();
    }

    public readonly ImmutableArray<Murder.Core.Dialogs.CriterionNode> Conditions;
    public readonly SituationComponent Reaction;
}
