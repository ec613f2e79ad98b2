/*
 * Declares a skill state machine that registers no states; the constructor only runs the base
 * constructor, so any behavior comes from SkillStateMachine.
 */
using Murder.Assets;
using Murder.Components.Graphics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Diagnostics;
using System.Text.Json.Serialization;
using Road.Assets;
using Road.Components;
using Murder.Core;
using Road.Services;
using Road.Messages;
using Road.Components.Skills;
using Road.StateMachines.Enemies;

namespace Road.StateMachines.Skills;

public class Jump : SkillStateMachine
{
    public Jump() : base()
    {
    }
}
