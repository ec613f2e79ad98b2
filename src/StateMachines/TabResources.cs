/*
 * Immutable pairing of a pause-menu tab with the situation dialogues tied to it.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

public readonly struct TabResources
{
    /// <summary>
    /// Defaults to the Tasks tab and an empty array; default(TabResources) skips this constructor,
    /// leaving Dialogues as an uninitialized default ImmutableArray.
    /// </summary>
    public TabResources()
    {
        Tab = PauseMenu.Tab.Tasks;
        Dialogues = ImmutableArray<SituationComponent>.Empty;
    }

    public readonly PauseMenu.Tab Tab;
    public readonly ImmutableArray<SituationComponent> Dialogues;
}
