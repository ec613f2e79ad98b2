/*
 * Drives entities with DashingComponent that lack FreeMovement. When a dash is added, the system
 * disables the AI agent, stops sword and pocket skills and enables the dash particle child. It
 * also squishes the entity, briefly protects its Health child and sends a "dash" animation event.
 * Removal undoes these steps. Each fixed step sets velocity from an eased curve over the dash time
 * and lets the player steer. It spawns after images on every third step and removes the dash once
 * it completes. Entities with FreeMovement only have their dash and scale removed.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Murder.Save;
using Road;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

[Watch(typeof(DashingComponent))]
[Filter(ContextAccessorFilter.AllOf, typeof(DashingComponent))]
internal class DashSystem : IFixedUpdateSystem, IReactiveSystem
{
    /// <summary>
    /// Static and shared by all entities, and decremented once per fixed step. It counts 3, 2, 1, 0
    /// and then wraps to 2, so the first after image spawns on the fourth step and then every third
    /// step.
    /// </summary>
    private static int _frameCount = 3;
    
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        foreach (var entity in entities)
        {
            // Some characters don't have free movement, but can still dash
            // They do that with squish instead
            if (!entity.HasFreeMovement())
            {
                // The cost is 30% of max stamina. For example, a max of 10 gives a cost of 3, and
                // the zoom plays only when stamina exceeds 3 while temporary stamina is below it.
                // Nothing here deducts stamina.
                float dashCost = save.MaxStaminaWithModifiers * 0.3f;
                if (save.Stamina > dashCost && save.TempStamina < dashCost)
                {
                    RoadEffectServices.StartZoom(world, 1, 1.01f, 0.15f);
                }

                // Disable their AI controller for the duration of the squish.
                EntityServices.AddDisableAgent(entity);
                SkillServices.StopSelectedSkills(entity, StopSelectedSkillOrigin.Dash, StopSelectedFlags.Sword | StopSelectedFlags.Pocket);

                // The child name depends on the current floor, either "Dash-snow" on snow or
                // "Dash".
                Entity? child = entity.TryFetchChild(GetDashChildName());
                if (child is not null)
                {
                    child.RemoveDisableParticleSystem();
                }

                entity.SetSquish(EaseKind.CubeOut, EaseKind.CubeInOut, Game.Now, 0.5f, 0.2f);

                Entity? healthBar = entity.TryFetchChild("Health");
                // Only the "Health" child gets the short invulnerability, not the dashing entity
                // itself.
                healthBar?.SetTemporaryInvulnerability(0.15f);

                entity.SendAnimationEventMessage("dash");

                if (entity.HasPlayer())
                {
                    HapticsServices.Vibrate(0.25f, 0.5f, 0.1f, Microsoft.Xna.Framework.PlayerIndex.One);
                }
            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities) { }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            // This runs without the FreeMovement check, so entities skipped in OnAdded also go
            // through these restore steps.
            EntityServices.RemoveDisableAgent(entity);

            // Resume the dashing skill
            SkillServices.ResumeSelectedSkills(entity, StopSelectedSkillOrigin.Dash);
            entity.RemoveScale();
            
            Entity? child = entity.TryFetchChild(GetDashChildName());
            if (child is not null)
            {
                child.SetDisableParticleSystem();
            }
        }
    }

    public void FixedUpdate(Context context)
    {
        foreach (var entity in context.Entities)
        {
            if (entity.HasFreeMovement())
            {
                // The entity probably doesn't have dash related code because
                // they don't have a movement system. So our job here is to
                // make sure it's always disabled.
                entity.RemoveScale();
                entity.RemoveDashing();
                continue;
            }

            var dash = entity.GetDashing();
            float time = (dash.End - dash.Start);
            // The result is used as progress through the dash: the ease input falls from 1 to 0,
            // and the dash ends at 1.
            float timeRemoved = Calculator.ClampTime(Game.FixedNow - dash.Start, time);
            float speedMultiplier = 1.0f; // Here we can add modifiers.

            Vector2 extraSpeed = Vector2.Zero;
            if(entity.HasPlayer())
            {
                // Players can steer mid-motion.
                Vector2 move = Game.Input.GetAxis(MurderInputAxis.Movement).Value;
                if (move.HasValue())
                {
                    // dot is 0 when the input is parallel to the dash and 1 when it is
                    // perpendicular. The steering speed is therefore 0.5 to 1, which becomes 70 to
                    // 140 after the multiplier of 140.
                    float dot = 1f - MathF.Abs(Vector2.Dot(move.Normalized(), dash.Direction));
                    extraSpeed = Vector2.Normalize(move) * (0.5f + 0.5f * dot);
                }
            }
            // The dash speed follows CubeOut of the remaining progress, so it is fastest at the
            // start and eases to the end value.
            entity.SetVelocity(dash.Direction * Ease.CubeOut(1f - timeRemoved) * dash.Speed * speedMultiplier + extraSpeed * 140);
            // Friction is removed every step so it does not eat into the set velocity.
            entity.RemoveFriction();

            // Create some after images!
            if (_frameCount == 0)
            {
                RoadEffectServices.SpawnAfterImage(context.World, entity);
            }

            if (timeRemoved >= 1)
            {
                entity.RemoveScale();
                // Removing Dashing triggers OnRemoved, which restores the agent, skills and
                // particles.
                entity.RemoveDashing();
            }
        }

        // Decremented once per FixedUpdate, after all entities, not once per entity.
        _frameCount--;
        if (_frameCount < 0)
        {
            _frameCount = 2;
        }
    }

    private string GetDashChildName()
    {
        if (SaveServices.GetSoundBlackboard().Floor == FloorKind.Snow)
        {
            return "Dash-snow";
        }
        return "Dash";
    }
}
