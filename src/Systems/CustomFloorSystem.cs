/*
 * Keeps track of which custom floor an agent stands on as it enters and leaves areas carrying a
 * CustomFootstepsAreaComponent, storing the overlapping areas in the agent's
 * FootstepOverrideComponent. On enter the area is added, and if the effective floor kind changes,
 * the old kind's exit effects run before the new kind's enter effects. On exit the area is
 * removed, and the override is dropped once it is empty. Entering deep or shallow water clips and
 * lowers the sprite, spawns a splash and may unequip a pocket skill; leaving water undoes the clip
 * and offset and spawns another splash.
 */
using Murder;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Messages.Physics;
using Murder.Messages;
using Murder.Utilities;
using Road.Components;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(CustomFootstepsAreaComponent))]
[Messager(typeof(OnCollisionMessage))]
class CustomFloorSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var collision = (OnCollisionMessage)message;
        // The collision names the other entity by id; if that entity no longer exists, there is
        // nothing to update.
        if (world.TryGetEntity(collision.EntityId) is not Entity actor)
        {
            return;
        }

        if (entity.TryGetCustomFootstepsArea() is not CustomFootstepsAreaComponent area)
        {
            return;
        }
        
        if (!actor.HasAgent())
        {
            // Only handle agents.
            return;
        }
        if (collision.Movement == Murder.Utilities.CollisionDirection.Enter)
        {
            // The area's own id is stored so that the matching exit can remove exactly this entry
            // later.
            FloorInformation information = new(entity.EntityId, area.FloorType, area.Priority, Game.Now);

            // Stays null when the agent had no override, so the first area entered always counts
            // as a floor change.
            Core.FloorKind? originalKind = null;
            FootstepOverrideComponent newOverrideComponent;
            if (actor.TryGetFootstepOverride() is FootstepOverrideComponent footstepOverride)
            {
                originalKind = footstepOverride.Floor.FloorKind;
                newOverrideComponent = footstepOverride.AddFootstep(information);
            }
            else
            {
                newOverrideComponent = new(information);
            }
            var currentFloorKind = newOverrideComponent.Floor.FloorKind;

            actor.SetFootstepOverride(newOverrideComponent);

            // Effects run only when the effective kind differs, so entering an area that does not
            // change the effective kind leaves the clipping and splashes alone.
            if (originalKind != currentFloorKind)
            {
                if (originalKind is Core.FloorKind kind)
                {
                    OnRemovedAreaFloor(world, actor, kind);
                }

                if (originalKind != currentFloorKind)
                {
                    OnAddedAreaFloor(world, actor, currentFloorKind);
                }
            }
        }
        else
        {
            if (actor.TryGetFootstepOverride() is not FootstepOverrideComponent footstepOverride)
            {
                return;
            }

            // False means this area had no entry in the override, so the exit is ignored.
            if (!footstepOverride.RemoveFootstep(entity.EntityId, out FootstepOverrideComponent? newFootstepOverride))
            {
                return;
            }

            Core.FloorKind? newKind = null;
            // Starts true so that losing the last area always counts as a floor change.
            bool changed = true;
            if (newFootstepOverride == null)
            {
                actor.RemoveFootstepOverride();
            }
            else
            {
                // If another remaining area still has this floor type, leaving this one changes
                // nothing visible.
                changed = !newFootstepOverride.Value.Has(area.FloorType);
                newKind = newFootstepOverride.Value.Floor.FloorKind;
                actor.SetFootstepOverride(newFootstepOverride.Value);
            }

            if (changed)
            {
                // Exit effects use the leaving area's own floor type, not the effective kind from
                // before.
                OnRemovedAreaFloor(world, actor, area.FloorType);

                if (newKind != null)
                {
                    OnAddedAreaFloor(world, actor, newKind.Value);
                }
            }
        }
    }

    private void OnAddedAreaFloor(World world, Entity actor, Core.FloorKind kind)
    {
        if (kind == Core.FloorKind.DeepWater)
        {
            // The two water kinds differ only in the clip value and the downward sprite offset
            // passed to EnterWater.
            EnterWater(world, actor, 8, 4);
        }
        else if (kind == Core.FloorKind.ShallowWater)
        {
            EnterWater(world, actor, 10, 1);
        }
    }

    private static void EnterWater(World world, Entity actor, int waterDepth, int offset)
    {
        // Only the last edge gets a real value here; the other three are passed as -1.
        actor.SetSpriteClippingRect(-1f, -1f, -1f, waterDepth, SpriteClippingRectComponent.ClippingStyle.Cut);
        actor.SetSpriteOffset(0, offset); // +Y to show the player sinking on the water
        // The splash spawns only if the library's WaterSplashEffect resolves to a prefab;
        // otherwise only the sprite changes apply.
        if (Murder.Game.Data.TryGetAsset<Murder.Assets.PrefabAsset>(LibraryServices.GetRoadLibrary().WaterSplashEffect) is Murder.Assets.PrefabAsset prefab)
        {
            var splashEffect = prefab.CreateAndFetch(world);
            // Without a velocity component the direction is zero, which takes the else branch and
            // places the splash exactly at the actor.
            var normVelocity = actor.TryGetVelocity() is Murder.Components.VelocityComponent velocity
                ? velocity.Velocity.NormalizedWithSanity()
                : System.Numerics.Vector2.Zero;
            // Worked example: moving straight down, normalized (0, 1), gives a position offset of
            // (0, 2) and a velocity of (0, 10); moving straight up, (0, -1), gives an offset of
            // (0, 1) and a velocity of (0, -16).
            if (normVelocity.Y > 0)
            {
                splashEffect.SetPosition(actor.GetGlobalPosition() + new System.Numerics.Vector2(0, normVelocity.Y * 2));
                splashEffect.SetVelocity(normVelocity.X * 20, normVelocity.Y * 10);
            }
            else
            {
                splashEffect.SetPosition(actor.GetGlobalPosition() - new System.Numerics.Vector2(0, normVelocity.Y));
                splashEffect.SetVelocity(normVelocity.X * 20, normVelocity.Y * 16);
            }
        }
        if (actor.TryGetSkillEquipped() is SkillEquippedComponent equippedComponent)
        {
            // Only skills flagged UnequipOnInteractWithRange are unequipped, and the call goes
            // through the world rather than the actor.
            if (equippedComponent.Flags.HasFlag(SkillEquippedFlags.UnequipOnInteractWithRange))
            {
                SkillServices.UnequipPocketSkill(world);
            }
        }
    }

    private void OnRemovedAreaFloor(World world, Entity actor, Core.FloorKind kind)
    {
        if (kind == Core.FloorKind.DeepWater || kind == Core.FloorKind.ShallowWater)
        {
            // Both water kinds undo the same clip and offset, since EnterWater sets them for
            // either kind.
            actor.RemoveSpriteClippingRect();
            actor.RemoveSpriteOffset();
            if (Murder.Game.Data.TryGetAsset<Murder.Assets.PrefabAsset>(LibraryServices.GetRoadLibrary().WaterSplashEffect) is Murder.Assets.PrefabAsset prefab)
            {
                var splashEffect = prefab.CreateAndFetch(world);
                splashEffect.SetPosition(actor.GetGlobalPosition());

                // Leaving shallow water squashes the splash to 35 percent height; deep water keeps
                // full scale.
                if (kind == Core.FloorKind.ShallowWater)
                {
                    splashEffect.SetScale(1f, 0.35f);
                }
            }
        }
    }
}
