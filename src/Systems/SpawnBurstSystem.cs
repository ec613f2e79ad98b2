/*
 * Spawns bursts of prefab instances from SpawnBurst entities, each instance flying outward in a
 * random direction at a random speed. A burst waits for SpawnAtTime if one is set, then spawns
 * Count instances at the emitter's global position. Each instance may get a facing, a random
 * destroy time with an optional shrink tween just before it, and an ignore window ending 0.7 after
 * spawn. Afterwards the component is rescheduled with a random RepeatDelay, or removed, so a burst
 * without a delay fires only once.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using System.Numerics;
using Murder.Core;

namespace Road.Systems;

[Filter(ContextAccessorFilter.AllOf, typeof(SpawnBurstComponent))]
class SpawnBurstSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var e in context.Entities)
        {
            var cmp = e.GetSpawnBurst();
            // The prefab is looked up every frame, even while the burst is still waiting for its
            // time.
            PrefabAsset asset = Game.Data.GetPrefab(cmp.Prefab);

            if (cmp.SpawnAtTime is float spawn1 &&
                Game.Now < spawn1)
            {
                continue;
            }

            for (int i = 0; i < cmp.Count; i++)
            {
                Entity spawnEntity = asset.CreateAndFetch(context.World);
                spawnEntity.SetGlobalPosition(e.GetGlobalPosition());

                float radians = Game.Random.NextFloat(MathF.Tau);
                // A random angle gives a unit direction, which is then scaled by a random speed
                // between MinSpeed and MaxSpeed. For example, an angle of PI/2 and a speed of 3
                // give a velocity of about (0, 3).
                spawnEntity.SetVelocity(new(MathF.Cos(radians), MathF.Sin(radians)));
                spawnEntity.SetVelocity(spawnEntity.GetVelocity() * Game.Random.NextFloat(cmp.MinSpeed, cmp.MaxSpeed));

                if (cmp.ApplyFacingRotation)
                {
                    spawnEntity.SetFacing(radians);
                }

                if (cmp.DestroyAfter is FloatRange after)
                {
                    float timeBeforeDestroy = after.GetRandom();
                    spawnEntity.SetDestroyAtTime(Game.Now + timeBeforeDestroy);

                    if (cmp.ScaleOnEnd is float scaleTime)
                    {
                        // The tween covers the last scaleTime before destruction and shrinks the
                        // scale from 1 to 0. For example, a lifetime of 2 with scaleTime 0.5 runs
                        // the tween from Game.Now + 1.5 to Game.Now + 2.
                        spawnEntity.SetTween(new(Game.Now + timeBeforeDestroy - scaleTime, Game.Now + timeBeforeDestroy)
                        {
                            Scale = new TweenComponent.Vector2FromTo(Vector2.One, Vector2.Zero)
                        });
                    }
                }

                spawnEntity.SetIgnoreUntil(Game.Now + 0.7f);
            }

            if (cmp.RepeatDelay is FloatRange delay)
            {
                // The copy keeps every other field and only moves SpawnAtTime, so the next burst
                // fires once Game.Now reaches the new time.
                e.SetSpawnBurst(cmp with
                {
                    SpawnAtTime = Game.Now + delay.GetRandom()
                });
            }
            else
            {
                e.RemoveSpawnBurst();
            }
        }
    }
}
