/*
 * Plays the bed sleep sequence. It freezes the player under cinematic borders and anchors the
 * camera above the bed. It then waits for a NextMessage from the bed before zooming in, switching
 * the bed's animations and stopping the world and UI sounds. Finally it fades to solid, persists
 * the world, records it in the save and switches to the Neverway death world.
 */
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

/// <summary>
/// Cutscene that plays when the player goes to sleep in a bed.
/// </summary>

[DoNotPersistEntityOnSave]
public class SleepUntilNeverwayCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Set only by the constructor that takes a bed. With the parameterless constructor it stays
    /// null, and GoToSleep reports an invalid target and ends.
    /// </summary>
    private readonly Entity _bed;

    public SleepUntilNeverwayCutscene()
    {
        State(GoToSleep);
    }

    public SleepUntilNeverwayCutscene(Entity bed) : this()
    {
        _bed = bed;
    }
        
    public IEnumerator<Wait> GoToSleep()
    {
        if (_bed is null)
        {
            OnInvalidTarget(nameof(_bed));
            yield break;
        }

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);

        RoadEffectServices.SetGlitch(0);
        
        var pos = _bed.GetPosition().ToVector2();
        var camera = World.GetUniqueEntityCameraFollow();
        camera.SetCameraFollow(true, CameraStyle.AnchorPosition);
        // The camera is anchored at the bed's X and 48 units above its Y.
        camera.SetPosition(pos.X, pos.Y - 48);
        
        yield return Wait.ForMessage<NextMessage>(_bed);
        
        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();


        RoadEffectServices.StartZoomFromCurrent(World, 1f, 1f);
        _bed.PlaySpriteAnimation("no-sleep-loop");

        yield return Wait.ForSeconds(3);
        
        _bed.PlaySpriteAnimation("sleeping");
        
        SoundServices.Stop(SoundLayer.World);
        SoundServices.Stop(SoundLayer.UI);
        // A slower second zoom starts once the bed shows "sleeping", and the fade begins 7 seconds
        // later.
        RoadEffectServices.StartZoomFromCurrent(World, 1.4f, 15);
        
        yield return Wait.ForSeconds(7);
        
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.TransparentToSolid, 0.0f, 0.91f);
        // The world is persisted and its guid is tracked in the save before the scene switch, so
        // the save records this world before it is left.
        SaveServices.PersistWorld(World);
        save.TrackCurrentWorld(World.Guid());
        LevelServices.SwitchScene(library.NeverwayDeathWorld);
        
        // This loop never exits, so GoToSleep keeps yielding frames and never reaches its end to
        // release the freeze and border.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }
}
