using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road;
using Road.Components;
using Road.Components.Damage;
using Road.Components.Interactions;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

/// <summary>
/// Handles tracking the amount of ticks inflicted.
/// </summary>
[Filter(ContextAccessorFilter.AllOf, typeof(DamageOverTimeRuntimeComponent), typeof(DamageReceiverComponent))]
internal class DamageOverTimeSystem : IFixedUpdateSystem
{ 
}
