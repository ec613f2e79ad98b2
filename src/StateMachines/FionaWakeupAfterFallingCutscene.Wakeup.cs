using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Messages;
using Murder.Services;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class FionaWakeupAfterFallingCutscene
{
    /// <summary>
    /// The player comes to after the fall: lying down, then standing up, then the lines of this
    /// scene play before control comes back.
    /// </summary>
    private IEnumerator<Wait> Wakeup()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            yield break;
        }

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);

        Guid fallen = LibraryServices.TryGetAnimation(PlayerAnimation.FallSide);
        player.PlayAnimationOverload("fallen_e", AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress, 0, fallen);
        yield return Wait.ForSeconds(1f);

        player.PlayAnimationOverload("stand_e", AnimationOverloadProperties.IgnoreProgress, 0, fallen);
        yield return Wait.ForMessage<AnimationCompleteMessage>(player, 1f);
        player.RemoveAnimationOverload();

        foreach (var dialog in _dialogs)
        {
            yield return Wait.ForRoutine(Talk(dialog));
        }
    }
}
