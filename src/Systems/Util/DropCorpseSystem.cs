/*
 * Spawns a corpse when an entity loses its corpse component, except for blocked and player
 * entities. It may first send a die animation event. Then, if the corpse prefab exists and the
 * cell's layers allow it, it spawns that prefab or, on a chance, an exploding prefab. It copies
 * position, death day, velocity, facing, animation, health and faction onto the new entity. When
 * the cell's layers include 16, the corpse plays a fall animation and is destroyed.
 */
using System.Collections.Immutable;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Characters;
using Road.Messages;
using Road.Services;
using Bang;

namespace Road.Systems.Util;

[Watch(typeof(HasCorpseComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(BlockCorpseComponent), typeof(PlayerComponent))]
public class DropCorpseSystem : IReactiveSystem
{
    /// <summary>
    /// Only removal of the watched component spawns a corpse; additions and changes are ignored.
    /// </summary>
    public void OnAdded(World world, ImmutableArray<Entity> entities) { }

    public void OnModified(World world, ImmutableArray<Entity> entities) { }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (Entity e in entities)
        {
            if (e.TryGetHasCorpse() is HasCorpseComponent c)
            {
                // The die event is sent even when no corpse ends up being spawned, unless the flag
                // suppresses it.
                if (!c.Flags.HasFlag(HasCorpseFlags.SkipSendDieEvent))
                {
                    e.SendAnimationEventMessage("die");
                }

                // Create normal corpse
                if (Game.Data.TryGetAsset<PrefabAsset>(c.Corpse) is PrefabAsset prefab)
                {
                    var savedPos = e.GetGlobalPosition();
                    var map = world.GetUniqueMap().Map;
                    Point cell = savedPos.ToCellPoint();
                    // The map value at the entity's cell is a layer bit set. It is tested against
                    // the corpse's excluded layers and against 16.
                    int layers = map.At(cell.X, cell.Y);
                    
                    // A DontSpawnOnLayers of zero or less turns the layer check off. Otherwise no
                    // corpse is spawned when the cell's layers match the excluded value.
                    if (c.DontSpawnOnLayers <= 0 || !layers.HasFlag(c.DontSpawnOnLayers))
                    {
                        RoadSaveData save = SaveServices.GetOrCreateSave();
                        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
                        Entity? health = e.TryFetchChild("Health");
                        bool falls = layers.HasFlag(16);
                        
                        Entity corpse;

                        // All five conditions must hold: no fall, a Health child, the buff in the
                        // save, a drop with positive Xp, and a 75% roll. The roll comes last, so a
                        // random number is drawn only when the rest already hold.
                        bool explodes = !falls && health != null && save.HasBuff(library.SoulbondInfo.JacquesRedBuff) && e.TryGetDropOnDeath() is { Xp: > 0 } && Game.Random.TryWithChanceOf(0.75f);
                        if (explodes)
                        {
                            corpse = AssetServices.Create(world, library.SoulbondInfo.ExplodingPrefab);
                            // The exploding corpse takes the health component of the dying
                            // entity's Health child.
                            if (health?.TryGetHealth() is HealthComponent hp)
                            {
                                corpse.SetHealth(hp);
                            }
                        }
                        else
                        {
                            corpse = world.GetEntity(prefab.Create(world));
                        }

                        // Particles are emitted only for a regular corpse that does not fall.
                        if (!explodes && !falls && c.EmmitParticles != Guid.Empty)
                        {
                            Game.Data.GetAsset<ParticleSystemAsset>(c.EmmitParticles).CreateAt(world, savedPos);
                        }

                        corpse.SetGlobalPosition(savedPos);
                        
                        // Stamps the corpse with the current in-game day from the save.
                        corpse.SetEnemyDeathInfo(save.Time.Day);

                        // Velocity is scaled onto the corpse: a TransferVelocity of 0.5 turns (10,
                        // 0) into (5, 0). Friction is set low so the corpse keeps sliding.
                        if (c.TransferVelocity > 0)
                        {
                            if (e.TryGetVelocity() is VelocityComponent v)
                            {
                                if (c.TransferVelocity > 0)
                                {
                                    corpse.SetVelocity(v.Velocity * c.TransferVelocity);
                                    corpse.SetFriction(0.1f); // so make it slide
                                }
                            }
                        }

                        if (explodes)
                        {
                            // An exploding corpse keeps its position, day and velocity but skips
                            // the animation, fall, health and faction steps below.
                            continue;
                        }

                        if (c.Flags.HasFlag(HasCorpseFlags.PlayDieAnimation))
                        {
                            // When a facing exists and flipping is not locked, the corpse copies
                            // the facing and horizontal flip, and the animation names get a
                            // cardinal suffix.
                            if (!c.Flags.HasFlag(HasCorpseFlags.LockFlipping) && e.TryGetFacing() is FacingComponent f)
                            {
                                corpse.SetFacing(f);
                                corpse.SetFlipSprite(f.Direction.GetFlippedHorizontal());
                                var (cardinal, _) = f.Direction.ToCardinalFlipped();
                                if (c.Flags.HasFlag(HasCorpseFlags.HasDeathAnimation))
                                {
                                    corpse.PlaySpriteAnimation("die_" + cardinal, "dead_" + cardinal);
                                }
                                else
                                {
                                    corpse.PlaySpriteAnimation("dead_" + cardinal);
                                }
                            }
                            else
                            {
                                // Without a facing, or with flipping locked, the plain unsuffixed
                                // animation names are used.
                                if (c.Flags.HasFlag(HasCorpseFlags.HasDeathAnimation))
                                {
                                    corpse.PlaySpriteAnimation("die", "dead");
                                }
                                else
                                {
                                    corpse.PlaySpriteAnimation("dead");
                                }
                            }
                        }
                        else
                        {
                            if (e.TryGetFacing() is FacingComponent f)
                            {
                                corpse.SetFacing(f);
                                corpse.SetFlipSprite(f.Direction.GetFlippedHorizontal());
                            }
                        }

                        if (falls)
                        {
                            // A corpse with no fall animation is destroyed at once; otherwise it
                            // is destroyed when the fall animation completes.
                            if (corpse.TryPlaySpriteAnimation("fall") != null)
                            {
                                corpse.SetDestroyOnAnimationComplete();
                            }
                            else
                            {
                                corpse.Destroy();
                            }
                        }

                        // copy over health stuff
                        if (health != null && health.HasHealthHud())
                        {
                            // The corpse gets a UI render component and the child's health only
                            // when the Health child shows a health HUD.
                            corpse.SetRenderUi(default);
                            corpse.SetHealth(health.GetHealth());
                        }

                        if (e.TryGetFaction() is FactionComponent faction)
                        {
                            corpse.SetFaction(faction);
                            // Each named child of the corpse that exists in the world gets the
                            // same faction, so the whole corpse shares it.
                            foreach (var child in corpse.FetchChildrenWithNames)
                            {
                                if (world.TryGetEntity(child.Key) is Entity cEntity)
                                {
                                    cEntity.SetFaction(faction);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
