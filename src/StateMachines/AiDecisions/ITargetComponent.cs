/*
 * Exposes a target as an int id through the read-only Target property.
 */
namespace Road.StateMachines.AiDecisions;

internal interface ITargetComponent
{
    int Target { get; }
}
