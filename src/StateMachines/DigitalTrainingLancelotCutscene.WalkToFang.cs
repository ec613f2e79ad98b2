using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Services;
using Murder.Utilities;

namespace Road.StateMachines;

public partial class DigitalTrainingLancelotCutscene
{
    /// <summary>
    /// The player walks up to the fallen Fang; the view zooms in and shakes the closer they get,
    /// and reaching the spot starts the transformation.
    /// </summary>
    private IEnumerator<Wait> WalkToFang()
    {
        Entity player = World.GetUniqueEntityPlayer();
        Vector2 goal = FetchRequiredAnchor("fiona-lancelot", nameof(WalkToFang));
        float maxDistance = MathF.Max(1f, goal.X - player.GetPosition().X);

        Coroutine zoom = CoroutineServices.RunCoroutine(World, ZoomAsItGetCloser(World, player, goal.X, maxDistance));
        SendFionaWait();

        while (player.GetPosition().X < goal.X)
        {
            yield return Wait.NextFrame;
        }

        zoom.Stop(World);
        yield return GoTo(TriggerTransformation);
    }
}
