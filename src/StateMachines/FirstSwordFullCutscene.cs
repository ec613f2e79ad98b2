/*
 * Plays a two-scene full-screen cutscene made of named image layers, panning a camera tween across
 * each scene and fading to solid between them. Start is the only state: it freezes the player and
 * hides the UI through disposable scopes, shows layers, and advances on each StartMessage. The
 * _cameraTween field is replaced for each scene with a new start time and range.
 */
using System.Numerics;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

public class FirstSwordFullCutscene : FullCutsceneStateMachine
{
    public FirstSwordFullCutscene()
    {
        State(Start);
    }
    
    public IEnumerator<Wait> Start()
    {
        InitializeOnScreen();

        // Both scopes are released when Start reaches its end after the final half-second wait.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var hideUi = new HideUiForCutscene(World);

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.SolidToTransparent, 0.5f, 0.91f);
                
        /* FADE INTO SCENE */
        Entity.SetFullCutsceneShown(-50);

        /* SHUT UP AND TAKE MY SWORD */
        Show("sword_pickup_bg_1");
        Show("sword_pickup_fiona_1");
        Show("sword_pickup_sword_1");
            
        // Pans from x=10 to x=-10 with a duration of 3. The start time is stamped from the
        // unscaled clock, so the pan does not depend on game time scale.
        _cameraTween = new CutsceneCameraTween
        {
            CameraStartTime = Game.NowUnscaled,
            CameraDestination = new Vector2(-10, 0),
            CameraStartPosition = new Vector2(10, 0),
            CameraDuration = 3
        };

        // One frame passes before the wait for StartMessage begins, so the new layers are shown
        // for at least a frame before the scene can advance.
        yield return Wait.NextFrame;

        yield return Wait.ForMessage<StartMessage>();

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.TransparentToSolid, 0.5f, 0.91f);
        // Gives the fade to solid one second before the first scene's layers are hidden, so the
        // swap happens under the solid color.
        yield return Wait.ForSeconds(1f);

        Hide("sword_pickup_bg_1");
        Hide("sword_pickup_fiona_1");
        Hide("sword_pickup_sword_1");
        
        /* LOSE MY SWORD */

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.SolidToTransparent, 0.5f, 0.91f);
        Entity.SetFullCutsceneShown(-50);

        _cameraTween = new CutsceneCameraTween
        {
            CameraStartTime = Game.NowUnscaled,
            CameraDestination = new Vector2(-20, 0),
            CameraStartPosition = new Vector2(-30, 0),
            CameraDuration = 6
        };
        
        Show("sword_pickup_bg_2");
        Show("sword_pickup_fiona_2");
        Show("sword_pickup_sword_2");

        yield return Wait.NextFrame;
        
        yield return Wait.ForMessage<StartMessage>();
        // The second background stays shown while its foreground layers are swapped for the _3
        // set, and it is hidden only at the final fade.
        Hide("sword_pickup_fiona_2");
        Hide("sword_pickup_sword_2");

        Show("sword_pickup_sword_3");
        Show("sword_pickup_fiona_3");

        yield return Wait.NextFrame;
        
        yield return Wait.ForMessage<StartMessage>();

        // Unlike the first transition, this fade passes 0 instead of 0.5, and only 0.1 seconds
        // pass before the layers are hidden.
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.TransparentToSolid, 0f, 0.91f);
        yield return Wait.ForSeconds(0.1f);

        Hide("sword_pickup_bg_2");
        Hide("sword_pickup_sword_3");
        Hide("sword_pickup_fiona_3");

        /* EXIT CUTSCENE */

        Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.SolidToTransparent, 0f, 0.9f);
        yield return Wait.ForSeconds(0.5f);
    }
}
