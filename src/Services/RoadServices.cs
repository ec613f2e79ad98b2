using Bang;
using Murder;

namespace Road.Services;

/// <summary>
/// Handles that the game's screens share across the active world.
/// </summary>
public static class RoadServices
{
    private static ButtonTutorial? _buttonTutorial;

    /// <summary>
    /// The button hints panel of the active world, made (and drawn in that world) the first time a
    /// screen asks for it there.
    /// </summary>
    public static ButtonTutorial FetchButtonTutorial()
    {
        World world = Game.Instance.ActiveScene!.World!;
        if (_buttonTutorial is null || _buttonTutorial.World != world)
        {
            _buttonTutorial = new ButtonTutorial(world);
        }

        return _buttonTutorial;
    }
}
