/*
 * Introduces a boss fight. It finds the "Boss" target, and if there is none it ends before setting
 * anything up. Otherwise it freezes the world under cinematic borders, aims the camera at the
 * boss, moves the boss vertically, starts music, and sends up to seven mushroom friends to two
 * hideaway anchors. A separate world coroutine later stops and turns those friends. DoScene shares
 * _text with the Title draw callback, which shows the title. At the end the camera follows the
 * boss directly and the boss receives an InteractMessage.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

/// <summary>
/// Cutscene that plays when the player fights the Luminous King for the first time.
/// </summary>
[SoundPlayer]
public class FirstTimeLuminousKing : CutsceneStateMachine
{
    /// <summary>
    /// Played once the boss has been moved and 0.75 seconds have passed.
    /// </summary>
    public readonly SoundEventId Music;

    /// <summary>
    /// Title is installed as the custom draw before this is set, and it draws nothing while the
    /// string is empty. The text appears 1.25 seconds after the friends are dispatched.
    /// </summary>
    private string _text = string.Empty;

    public FirstTimeLuminousKing() : base()
    {
        State(DoScene);
    }

    public IEnumerator<Wait> DoScene()
    {
        var boss = Murder.Services.EntityServices.TryFindTarget(Entity, World, "Boss");
        if (boss is null)
        {
            yield break;
        }

        Entity.SetCustomDraw(Title);

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.Cutscene);
        using var border = new CinematicBorder(World);

        var cameraFollow = World.GetUniqueEntityCameraFollow();
        cameraFollow.SetIdTarget(boss.EntityId);
        cameraFollow.SetCameraFollow(true, CameraStyle.ElasticEaseOut);

        yield return Wait.ForSeconds(1.25f);

        boss.SetVerticalPosition(0, -100, true);
        yield return Wait.ForSeconds(0.75f);

        SoundServices.PlayMusic(Music);

        var offset = CinematicServices.GetAnchorPosition(Entity, "Hideaway");
        var offset2 = CinematicServices.GetAnchorPosition(Entity, "Hideaway2");

        var friends = FetchAllMushroomFriends();
        int currentIndex = 0;
        foreach (var friend in friends)
        {
            // Friends alternate between the two anchors: indices 0, 2, 4 and 6 go to Hideaway, and
            // indices 1, 3 and 5 go to Hideaway2. If Mushroom2 is missing, Mushroom3 gets index 1
            // and goes to Hideaway2.
            int i = currentIndex++;

            friend.SetPathfind(new PathfindComponent(i % 2 != 0 ? offset2 : offset, Murder.Core.Ai.PathfindAlgorithmKind.Direct));
        }

        // Runs on the world rather than in this state, so it outlives DoScene. DoScene ends about
        // 5.25 seconds later, while this coroutine runs for 8.75 seconds.
        World.RunCoroutine( ControlFriends(friends) );

        yield return Wait.ForSeconds(1.25f);

        _text = "The Last Luminous King";
        
        yield return Wait.ForSeconds(3.0f);

        // Removing the custom draw hides the title, so it stays on screen for 3 seconds.
        Entity.RemoveCustomDraw();

        yield return Wait.ForSeconds(1f);

        GameLogger.Log("The luminous king is ready to fight!");
        
        // Drops the id target and switches the camera to following the boss entity itself.
        cameraFollow.RemoveIdTarget();
        cameraFollow.SetCameraFollow(true, boss);

        boss.SendMessage<InteractMessage>();
    }

    /// <summary>
    /// Looks up Mushroom1 through Mushroom7 in that order and skips any that are missing. The list
    /// holds 0 to 7 entries, and its order decides which anchor each friend is sent to.
    /// </summary>
    private List<Entity> FetchAllMushroomFriends()
    {
        List<Entity> entities = new ();
        var e = EntityServices.TryFindTarget(Entity, World, "Mushroom1");
        if (e is not null)
        {
            entities.Add(e);
        }

        e = EntityServices.TryFindTarget(Entity, World, "Mushroom2");
        if (e is not null)
        {
            entities.Add(e);
        }

        e = EntityServices.TryFindTarget(Entity, World, "Mushroom3");
        if (e is not null)
        {
            entities.Add(e);
        }
        
        e = EntityServices.TryFindTarget(Entity, World, "Mushroom4");
        if (e is not null)
        {
            entities.Add(e);
        }
        
        e = EntityServices.TryFindTarget(Entity, World, "Mushroom5");
        if (e is not null)
        {
            entities.Add(e);
        }
        
        e = EntityServices.TryFindTarget(Entity, World, "Mushroom6");
        if (e is not null)
        {
            entities.Add(e);
        }
        
        e = EntityServices.TryFindTarget(Entity, World, "Mushroom7");
        if (e is not null)
        {
            entities.Add(e);
        }

        return entities;
    }

    /// <summary>
    /// After 8 seconds it strips move-to and pathfind from every friend, so each stops where it is.
    /// After 0.75 seconds more it turns them all to face right.
    /// </summary>
    private static IEnumerator<Wait> ControlFriends(List<Entity> friends)
    {
        yield return Wait.ForSeconds(8f);

        foreach (var friend in friends)
        {
            friend.RemoveMoveTo();
            friend.RemovePathfind();
        }

        yield return Wait.ForSeconds(0.75f);

        foreach (var friend in friends)
        {
            friend.SetFacing(Murder.Helpers.Direction.Right);
        }
    }

    /// <summary>
    /// Text is centered horizontally at a quarter of the camera height. For a 320x180 camera, pos
    /// starts at (160, 90) and becomes (160, 45).
    /// </summary>
    private void Title(RenderContext render)
    {
        Vector2 pos = render.Camera.Size / 2f;
        pos -= new Vector2(0, pos.Y / 2);

        if (!string.IsNullOrEmpty(_text))
        {
            RenderServices.DrawText(render.UiBatch, 12, _text, pos,
                new DrawInfo(0.1f) with
                {
                    Origin = Vector2Helper.Center,
                    Scale = Vector2.One * 2,
                    Color = Palette.Colors[6]
                });
        }
    }
}
