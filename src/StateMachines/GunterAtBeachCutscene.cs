/*
 * Plays a scripted beach scene as one coroutine. Go fetches the Gunter actor, the player and the
 * named scene targets, then hides both characters. It gives the player dream_eat sprites and
 * spawns a sprite-only entity at Gunter's spot. Gunter's lines play, the screen fades while props
 * are swapped, and then sprites and drop shadows are restored and the player gets a buff. The
 * freeze and border objects are using declarations, so they are disposed when the coroutine ends.
 * Skip puts Gunter, the props and the player's sprite into an end state without waiting.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Numerics;
using Bang;
using Murder.Components;
using Murder;
using Murder.Messages;
using Murder.Services;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class GunterAtBeachCutscene : RoutineStateMachine
{
    /// <summary>
    /// Serialized but hidden in the editor. When it holds a value, Go's cleanup and Skip give it to
    /// the player as the drop shadow; otherwise Go uses an override offset of (3, 0).
    /// </summary>
    [Bang.Serialize]
    [HideInEditor]
    private DropShadowComponent? _dropShadow = null;

    /// <summary>
    /// Buff asset id given to the player near the end of Go; it stays Guid.Empty unless
    /// serialization assigns it.
    /// </summary>
    [GameAssetId<BuffAsset>()]
    [Bang.Serialize]
    private readonly Guid _sweetBuff = Guid.Empty;

    protected override IEnumerator<Wait> Go()
    {
        // Fetched with DoNotActivate; the scene activates Gunter itself, right after the fade and
        // prop swap.
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        using FreezeForCutscene freeze = new(World);

        // Captured before any change so cleanup can put Gunter's own shadow back; if he had none,
        // no shadow is restored.
        DropShadowComponent? oldDropShadow = gunter.TryGetDropShadow();

        using CinematicBorder border = new(World);

        Entity saturn = FetchRequiredTarget("saturn");
        Entity symbol = FetchRequiredTarget("symbol");

        Entity player = World.GetUniqueEntityPlayer()!;

        Entity fire = FetchRequiredTarget("fire");

        gunter.SetInvisible();
        player.SetDropShadow(new DropShadowComponent(new Point(7, 0)));

        // The symbol sits at the player's position plus (2, 9), with its S child shown and D
        // hidden.
        symbol.SetGlobalPosition(player.GetGlobalPosition() + new Vector2(2, 9));

        symbol.TryFetchChild("S")!.Activate();
        symbol.TryFetchChild("D")!.Deactivate();

        player.SetInvisible();
        // The player is hidden but switched to dream_eat idle and walk animations; both the
        // cleanup and Skip restore the regular sprite.
        player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(false).WithIdleAndWalkPrefix("dream_eat", "dream_eat"));

        // New entity carrying only Gunter's animation with the "cutscene" clip at his current
        // position; cleanup destroys it.
        Entity dreamGunter = World.AddEntity();
        dreamGunter.SetPosition(gunter.GetGlobalPosition());
        dreamGunter.SetSprite(new SpriteComponent(gunter.GetAgentSprite().AnimationGuid, "cutscene"));

        Entity white = FetchRequiredTarget("white");

        Entity box = FetchRequiredTarget("box");
        Entity blanket = FetchRequiredTarget("blanket");

        Entity gunter1Pos =  FetchRequiredTarget("gunter1");

        // The target fetched as gunter1 serves as the shower thought entity and is activated so
        // its animation can play.
        Entity showerThought = gunter1Pos;
        showerThought.Activate();

        // The scene only moves on once the shower thought's animation has finished.
        yield return Wait.ForMessage<AnimationCompleteMessage>(showerThought);

        yield return Wait.NextFrame;

        // Gunter gets a zero-offset drop shadow, and the coroutine resumes only after his
        // pathfinding to gunter2 completes.
        gunter.SetDropShadow(new DropShadowComponent(new Point(0, 0)));
        yield return gunter.PathfindToAndWait(FetchRequiredAnchor("gunter2"));

        gunter.SetFacing(Direction.Right);
        yield return Wait.NextFrame;

        yield return Wait.ForSeconds(1);
        yield return SayWithAnimation(gunter, "sit_wonder", "sit_wonder_talk", "sit_wonder_idle", "chap01.gunter_beachCutscene_0_00");

        // Fades out with palette color 6. The two one-second waits around it put the box/blanket
        // swap inside the faded period.
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[6], FadeType.FadeOut);

        yield return Wait.ForSeconds(1f);

        box.Activate();
        blanket.Deactivate();

        yield return Wait.ForSeconds(1f);

        // Gunter becomes active and visible only now, together with saturn and fire, and is then
        // teleported to gunter3.
        gunter.Activate();
        gunter.RemoveInvisible();

        saturn.Activate();

        fire.Activate();

        gunter.SetPosition(FetchRequiredAnchor("gunter3"));

        yield return Wait.NextFrame;

        // Facing is set one frame after the teleport.
        gunter.SetFacing(Direction.Left);

        white.Activate();

        yield return Wait.ForSeconds(0.2f);

        yield return SayWithAnimation(gunter, "sleep_idle", "sleep", "sleep_idle", "chap01.gunter_beachCutscene_0_0");

        // Moves the symbol to Gunter's balloon target, or to Gunter himself when
        // FetchBalloonTarget returns null.
        symbol.SetGlobalPosition((RoadDialogueServices.FetchBalloonTarget(gunter) ?? gunter).GetGlobalPosition());
        symbol.TryFetchChild("S")!.Deactivate();

        // S is hidden while idle plays; once its completion message arrives, S and D are both
        // shown.
        symbol.PlaySpriteAnimation("idle");
        yield return Wait.ForMessage<AnimationCompleteMessage>(symbol);

        symbol.TryFetchChild("S")!.Activate();
        symbol.TryFetchChild("D")!.Activate();

        yield return Wait.ForSeconds(1f);

        gunter.Deactivate();
        yield return Wait.NextFrame;

        // cleanup
        gunter.SetAgentSprite(gunter.GetAgentSprite().AnimationGuid);
        dreamGunter.Destroy();

        if (oldDropShadow.HasValue)
        {
            gunter.SetDropShadow(oldDropShadow.Value);
        }

        gunter.RemoveAnimationOverload();
        gunter.RemoveInvisible();

        // Two frames and then one second pass before the player's shadow is restored.
        yield return Wait.ForFrames(2);
        yield return Wait.ForSeconds(1);

        if (_dropShadow is { } dropShadow)
        {
            player.SetDropShadow(dropShadow);
        }
        else
        {
            player.SetOverrideDropShadow(new Point(3, 0));
        }

        // Fire and saturn both get DestroyAtTime components; saturn's second call passes Game.Now
        // + 0.8 seconds.
        fire.SetDestroyAtTime(new DestroyAtTimeComponent());

        saturn.SetDestroyAtTime(new DestroyAtTimeComponent());
        saturn.SetDestroyAtTime(new DestroyAtTimeComponent(Game.Now + 0.8f));
        
        // The regular player sprite is back before the buff and the pickup animation.
        player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(false));

        // The buff's message shows before the pickup effect plays.
        SaveServices.GetOrCreateSave().AddBuff(World, player, _sweetBuff, notifyOnAdded: true);

        yield return Wait.ForSeconds(0.5f);

        // Plays pickup_n on the player, ignoring facing, half a second after the buff.
        EntityServices.PlayAnimationOverload(player, "pickup_n", AnimationOverloadProperties.IgnoreFacing, 0, LibraryServices.TryGetAnimation(PlayerAnimation.Pickup));
    }

    /// <summary>
    /// Switches Gunter to Work clothes, clears his overload and drop-shadow disable, and restores
    /// the player's sprite. Also applies _dropShadow when it is set. Saturn, symbol, white and the
    /// sprite-only entity are not touched here.
    /// </summary>
    protected override void Skip()
    {
        Entity ngeneGunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        ngeneGunter.SwitchNpcClothes(World, NpcId.Gunter, ClothesKind.Work);

        ngeneGunter.RemoveAnimationOverload();
        ngeneGunter.RemoveDisableDropShadow();

        Entity player = World.GetUniqueEntityPlayer()!;

        if (_dropShadow is { } dropShadow)
        {
            player.SetDropShadow(_dropShadow.Value);
        }

        Entity box = FetchRequiredTarget("box");
        Entity blanket = FetchRequiredTarget("blanket");
        Entity fire = FetchRequiredTarget("fire");

        // Deactivates all three props, including box, which Go leaves active.
        box.Deactivate();
        blanket.Deactivate();
        fire.Deactivate();

        player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(false));
    }
}
