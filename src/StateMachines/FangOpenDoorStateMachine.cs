/*
 * Runs a scripted scene at a lab door, with every step driven by timers, animation events or
 * characters finishing their moves, so the order of the yields is the scene's timeline. It looks
 * up the player and a fixed set of characters by asset id, opens the door and walks one character
 * out under a freeze. It then removes characters with a poof effect, counting each removal into
 * the save's progress entry. Next it brings in a newcomer, gathers three cops at a car anchor,
 * plays a dialogue and sends two cops away. Every lookup uses the null-forgiving operator, so the
 * scene assumes all these entities exist when it starts.
 */
using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder.Messages;
using Murder.Utilities;
using Murder.Services;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Utilities.Attributes;
using System.Numerics;
using System.Runtime.InteropServices;
using System.ComponentModel.DataAnnotations;
using Road.Services;
using Bang.Entities;
using Murder.Assets;
using Road.Core;
using Murder.Core.Graphics;

namespace Road.StateMachines;

public class FangOpenDoorStateMachine : CutsceneStateMachine
{
    /// <summary>The entry of the save's <see cref="Road.Assets.RoadSaveData.Progress"/> this scene counts into.</summary>
    private const string saveState = nameof(FangOpenDoorStateMachine);

    public FangOpenDoorStateMachine()
    {
        State(WaitUntilOpenDoor);
    }

    public IEnumerator<Wait> WaitUntilOpenDoor()
    {
        // The save is fetched once and reused for both progress increments below.
        var save = Road.Services.SaveServices.GetOrCreateSave();
        var player = World.TryGetUniqueEntityPlayer()!;
        var fang = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Fang))!;
        // The door entity receives the open and close animations, and the routine waits on its
        // animation events.
        var fangDoor = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.FangLabDoor))!; 

        var vara = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Vara))!;

        var banger = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Banger))!;
        var cop1 = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Finnegan))!;
        var cop2 = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Coop))!;
        var cop3 = World.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.HomeBoy))!;
        var empty = World.AddEntity();
        yield return Wait.ForSeconds(0.2f);

        EntityServices.TurnFaceTowards(fang, player, 0.5f);
        EntityServices.PlaySpriteAnimation(fangDoor, "open");
        // The door plays "open", and the switch to the held "opened" pose waits for the door's own
        // animation event; the close sequence below uses the same pattern with "close" and
        // "default".
        yield return Wait.ForMessage<AnimationEventMessage>(fangDoor);
        EntityServices.PlaySpriteAnimation(fangDoor, "opened");
        // The point lies 37% of the way from "banger_start" to "banger_move": with those anchors
        // at (0,0) and (100,0), it is (37,0).
        var banger_room_pos = Vector2.Lerp(FetchRequiredAnchor("banger_start"), FetchRequiredAnchor("banger_move"), 0.37f);
        // Spawned at a zero offset from fang without activation, then moved straight to the
        // interpolated point.
        var premove_banger = World.SpawnNpcRelative(RoadNpcIds.Banger, Vector2.Zero, Direction.Left, fang, NpcInitializeFlags.DoNotActivate);
        premove_banger.SetGlobalPosition(banger_room_pos);
        yield return Wait.ForSeconds(1.15f);

        // The freeze is disposed as soon as fang's walk routine finishes, so the removals and the
        // newcomer's entry run unfrozen.
        using (_ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopFocusable)){
            yield return Wait.ForRoutine(Walk("fang_move", fang, 2.25f, Direction.Down));
        }
        EntityServices.TurnFaceTowards(banger, cop1, 0.3f);
        yield return Wait.ForSeconds(0.3f);
        SpawnUtility.SpawnPrefabWithId(World, prefab: Road.Services.LibraryServices.GetPoofVfx(), position: banger.GetGlobalPosition());
        // Each removed character adds 1 to saveState progress.
        save.Progress[saveState] = save.Progress.GetValueOrDefault(saveState) + 1f;
        banger.Destroy();
        empty.Destroy();
        // The activation is only queued, and the flustered animation follows after a 0.2-second
        // turn toward vara.
        EntityServices.QueueActivation(cop3);
        EntityServices.TurnFaceTowards(cop3, vara, 0.2f);
        yield return Wait.ForSeconds(0.2f);
        RoadEntityServices.PlayAnimationOrSprite(cop3, "flustered");
        yield return Wait.ForSeconds(0.4f);

        EntityServices.PlaySpriteAnimation(fangDoor, "close");
        yield return Wait.ForMessage<AnimationEventMessage>(fangDoor);
        EntityServices.PlaySpriteAnimation(fangDoor, "default");

        // Olio comes and flusters
        var olio = World.SpawnNpcRelative(RoadNpcIds.Olio, Vector2.Zero, Direction.Right, fang);
        olio.SetGlobalPosition(FetchRequiredAnchor("olio_start"));
        yield return Wait.NextFrame;
        EntityServices.SetMoveTo(olio, FetchRequiredAnchor("olio_flustered"));
        yield return Wait.ForSeconds(2.15f);
        using (_ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopFocusable)){
            RoadEntityServices.PlayAnimationOrSprite(olio, "flustered");
            // This waits for an animation-complete message from olio specifically, and the freeze
            // covers only this animation.
            yield return Wait.ForMessage<AnimationCompleteMessage>(olio);
        }

        var copCarPosition = FetchRequiredAnchor("copcar_move");
        // The offsets spread the cops around the car anchor: with the anchor at (100,50), cop1
        // goes to (90,60), cop3 to (100,62) and cop2 to (110,60).
        var cop1_pos = copCarPosition + new Point(-10, 10);
        var cop3_pos = copCarPosition + new Point(0, 12);
        var cop2_pos = copCarPosition + new Point(10, 10);

        EntityServices.SetMoveTo(cop1, cop1_pos);
        EntityServices.SetMoveTo(cop2, cop2_pos);
        EntityServices.SetMoveTo(cop3, cop3_pos);

        // Polls every frame until none of the three cops still has a move-to component.
        while (cop3.TryGetMoveTo() != null || 
            cop1.TryGetMoveTo() != null ||
            cop2.TryGetMoveTo() != null)
        {
            yield return Wait.NextFrame;
        }
        yield return Wait.ForSeconds(0.35f);
        SpawnUtility.SpawnPrefabWithId(World, prefab: Road.Services.LibraryServices.GetPoofVfx(), position: cop3.GetGlobalPosition());
        save.Progress[saveState] = save.Progress.GetValueOrDefault(saveState) + 1f;
        cop3.Destroy();

        // Plays the first configured dialogue and resumes only when it ends.
        yield return Wait.ForRoutine(Talk(_dialogs[0]));
        EntityServices.SetMoveTo(cop1, FetchRequiredAnchor("cop1_exit"));
        EntityServices.SetMoveTo(cop2, FetchRequiredAnchor("cop2_exit"));
        yield return Wait.ForSeconds(0.75f);
        // Both exiting cops receive a "rotated" animation event; the final wait takes an
        // animation-complete message without naming an entity.
        cop1.SendAnimationEventMessage("rotated");
        cop2.SendAnimationEventMessage("rotated");
        yield return Wait.ForMessage<AnimationCompleteMessage>();

    }
}
