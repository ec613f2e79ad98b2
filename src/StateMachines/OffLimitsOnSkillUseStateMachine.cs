/*
 * Two polling states track whether the player is inside this entity's area. On entry it stops the
 * player's selected skills with the map origin and switches state, and on exit it resumes them and
 * switches back. While the player is inside, a press of input 2 plays the first dialogue under a
 * freeze and cinematic borders. The state is not saved.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Diagnostics;
using Murder.Assets;
using Road.Services;
using Murder.Services;
using Murder.Utilities.Attributes;
using Murder.Attributes;

namespace Road.StateMachines;

public class OffLimitsOnSkillUseStateMachine : CutsceneStateMachine
{
    protected override bool PersistStateOnSave => false;

    public OffLimitsOnSkillUseStateMachine()
    {
        State(WaitUntilInteracted);
    }

    protected IEnumerator<Wait> WaitUntilInteracted()
    {
        // The player is looked up once on entering the state; if there is none, the loop only
        // waits frames.
        var player = World.TryGetUniqueEntityPlayer();

        while (true)
        {
            if (player is not null && Entity.HasPlayerInside())
            {
                player.StopSelectedSkills(Road.Components.StopSelectedSkillOrigin.Map, Road.Components.StopSelectedFlags.All);
                yield return GoTo(PlayerInside);
            }

            yield return Wait.NextFrame;
        }
    }

    protected IEnumerator<Wait> PlayerInside()
    {
        var player = World.TryGetUniqueEntityPlayer();

        while (true)
        {
            if(player is not null && !Entity.HasPlayerInside())
            {
                player.ResumeSelectedSkills(Road.Components.StopSelectedSkillOrigin.Map);
                yield return GoTo(WaitUntilInteracted);
            }

            // The freeze and border live until the end of this if block, so they cover the
            // half-second pause and the whole dialogue.
            if(Entity.HasPlayerInside() && Game.Input.Pressed(2))
            {
                using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
                using var border = new CinematicBorder(World);

                yield return Wait.ForSeconds(0.5f);
                
                yield return Wait.ForRoutine(Talk(_dialogs[0]));
            }

            yield return Wait.NextFrame;
        }
    }
}
