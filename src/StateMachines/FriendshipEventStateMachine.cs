/*
 * Registers ShowEvent as the starting state of this partial state machine.
 */
using Bang.StateMachines;

namespace Road.StateMachines
{
    public partial class FriendshipEventStateMachine : StateMachine
    {
        public FriendshipEventStateMachine()
        {
            State(ShowEvent);
        }
    }
}
