/*
 * Once base.OnStart has run, moves the unique player entity onto the anchor named "computer" and
 * turns it to face up. Skip does nothing.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Road.Assets;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Road.Components;
using Road.Core;
using Road.Core.Graphics;
using Road.Messages;
using Road.Services;
using System.Numerics;
using Bang.Contexts;
using Bang.Entities;
using Murder.Attributes;
using Murder.Core;
using Bang.Components;
using Murder.Utilities;
using Murder.Core.Geometry;
using Murder.Helpers;
using Bang.Systems;
using Murder.Messages;

namespace Road.StateMachines.Cutscenes;

public partial class AfterCrossSoftwareInstalledCutscene : RoutineStateMachine
{
    [GameAssetId<TodoAsset>]
    public readonly Guid InstallCD;

    protected override void OnStart()
    {
        base.OnStart();

        Entity player = World.GetUniqueEntityPlayer();
        player.SetPosition(FetchRequiredAnchor("computer"));
        player.SetFacing(Direction.Up);
    }

    /// <summary>
    /// Skipping leaves the player where OnStart put it and neither undoes nor fast-forwards
    /// anything.
    /// </summary>
    protected override void Skip()
    {
    }
}
