/*
 * Polls this entity's toggle-door component each frame until its style is Open. It then plays the
 * parent's "open" animation followed by "opened", waits 1.8 seconds, destroys the parent's "Solid"
 * child and finally destroys itself. If there is no parent, it ends at once.
 */
using Bang.Entities;
using Bang.StateMachines;

using Murder.Data;
using Murder.Serialization;
using Murder.Services;

using Road.Components;

using Road.Services;

using System.Runtime.CompilerServices;

namespace Road.StateMachines;
public class BugDoor : StateMachine
{
    public BugDoor()
    {
        State(Start);
    }

    public IEnumerator<Wait> Start()
    {
        Entity? target = Entity.TryFetchParent();
        if (target == null)
        {
            yield break;
        }

        while (true)
        {
            if (Entity.TryGetToggleDoor() is ToggleDoorComponent t && t.Style == ToggleDoorStyle.Open)
            {
                break;
            }
            yield return Wait.NextFrame;
        }

        EntityServices.PlaySpriteAnimation(target, "open", "opened");

        yield return Wait.ForSeconds(1.8f);

        target.TryFetchChild("Solid")?.Destroy();

        Entity.Destroy();
    }
}
