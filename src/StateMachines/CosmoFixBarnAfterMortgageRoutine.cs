/*
 * Runs Cosmo's barn repair as a chain of states. Go destroys the root damageable entities touching
 * the "entrance" target, then moves Cosmo to the "fence" anchor, walking if he is in camera and
 * placing him there otherwise. WaitForFionaToShowUp poses him and blocks press-to-interact until
 * the player steps inside his interaction target. StartScene plays one dialog under a movement
 * freeze and cinematic borders. Fix lifts the interaction block and waits for the save to hold a
 * job status for Cosmo before Finish. Skip clears the animation overload and the interaction block
 * these states leave behind.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines
{
    public class CosmoFixBarnAfterMortgageRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            Entity entrance = FetchRequiredTarget("entrance", nameof(Go));
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            // First destroy old barn
            if (entrance.TryGetCollisionCache() is CollisionCacheComponent collisionCache)
            {
                // The cache holds entity ids; an id that no longer resolves gives null and is
                // passed over by the check below.
                foreach (int c in collisionCache.CollidingWith)
                {
                    Entity candidate = World.TryGetEntity(c);
                    // Only entities with no parent that can receive damage are destroyed, so child
                    // entities and scenery without a damage receiver stay in place.
                    if (candidate is not null && !candidate.Parent.HasValue && candidate.HasDamageReceiver())
                    {
                        candidate.Destroy();
                    }
                }
            }

            // Walk to that point
            if (cosmo.HasInCamera())
            {
                cosmo.SetPathfind(FetchRequiredAnchor("fence", nameof(Go)), PathfindAlgorithmKind.Astar);
                while (cosmo.IsMoving())
                {
                    yield return Wait.NextFrame;
                }
            }
            else
            {
                // Off camera the walk cannot be seen, so Cosmo is placed directly and no frames
                // are spent moving.
                cosmo.SetPosition(FetchRequiredAnchor("fence", nameof(Go)));
            }

            yield return GoTo(WaitForFionaToShowUp);
        }
        
        protected IEnumerator<Wait> WaitForFionaToShowUp()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(WaitForFionaToShowUp));
            
            // Set facing towards the door, and start watching.
            cosmo.SetFacing(Direction.Up);
            cosmo.PlayAnimationOverload("observe_n", AnimationOverloadProperties.OverridePrevious);

            Entity interaction = cosmo.InteractionTarget();
            // With button interaction off, the scene is started only by the player standing inside
            // the target; Fix and Skip turn it back on.
            interaction.SetDisableInteractOnButtonPress();

            while (true)
            {
                if (interaction.HasPlayerInside())
                {
                    break;
                }

                yield return Wait.NextFrame;
            }

            yield return GoTo(StartScene);
        }

        protected IEnumerator<Wait> StartScene()
        {
            {
                // Both scopes end with the inner block, before GoTo(Fix), so movement and borders
                // come back while the routine carries on.
                using var freezeMovement = new FreezeForCutscene(World);
                using var cinematicBorder = new CinematicBorder(World);

                yield return Wait.ForSeconds(0.5f);

                // The cutscene ends when this dialog finishes, and lasts at least 0.5 seconds.
                float talkStart = Game.Now;
                yield return TalkOnce("npc_intro_cosmo_01");

                // Example: a dialog that took 0.2 seconds leaves 0.3 seconds to wait; one that
                // took 1 second gives a negative value, which Max clamps to 0.
                yield return Wait.ForSeconds(MathF.Max(0, 0.5f - (Game.Now - talkStart)));
            }

            yield return GoTo(Fix);
        }

        protected IEnumerator<Wait> Fix()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Fix));

            // Set facing towards the door, and start watching.
            cosmo.SetFacing(Direction.Up);
            cosmo.PlayAnimationOverload("observe_n", AnimationOverloadProperties.OverridePrevious);

            Entity interaction = cosmo.InteractionTarget();
            interaction.RemoveDisableInteractOnButtonPress();

            // The save is fetched once, and its job status is checked on every frame of the loop.
            RoadSaveData save = SaveServices.GetOrCreateSave();
            while (true)
            {
                // Any job status for Cosmo, whatever its value, ends the wait.
                if (save.TryFetchJobStatus(NpcId.Cosmo).HasValue)
                {
                    break;
                }

                yield return Wait.NextFrame;
            }

            yield return GoTo(Finish);
        }

        protected override void Skip()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
            // Clears the "observe_n" overload that both WaitForFionaToShowUp and Fix start.
            cosmo.RemoveAnimationOverload();

            Entity interaction = cosmo.InteractionTarget();
            interaction.RemoveDisableInteractOnButtonPress();
        }
    }
}
