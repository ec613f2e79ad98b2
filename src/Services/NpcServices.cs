/*
 * Static helpers that connect NPC ids, the entities that stand for them in a world, their profile
 * assets and the per-save gameplay blackboard. Entity lookups search active entities first and
 * then fall back to a scan of deactivated ones. Situation, clothing and initialization helpers all
 * go through that lookup. Switch tables map each NpcId to the value or field name of its
 * blackboard entries for charm, closeness, greetings and talks. The record methods read the
 * current value first and only write, by field name through SaveServices, when it was not yet set.
 * Initialization either reuses an entity already in the world or builds one from the save's
 * profile, choosing a prefab and clothes before activating it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Road.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Messages;
using Murder.Services;
using Murder.Assets.Graphics;
using Murder.Core.Geometry;
using Murder.Core;
using Murder.Utilities;
using Bang;
using Bang.Entities;
using Bang.Contexts;
using Bang.StateMachines;
using Murder.Core.Sounds;
using Bang.Components;
using Murder.Assets.Sounds;
using Murder.Core.Ai;
using System.Numerics;
using Road.Core;
using Road.Core.Inventory;
using Murder.Core.Graphics;

using MurderGame = Murder.Game;
using HoliSceneServices = Road.Services.RoadEntityServices;
using Road.Assets;
using Road.Components;
using Road.Interactions;
using Murder.Core.Dialogs;
using Road.Core.Dialogs;

namespace Road.Services;

public static class NpcServices
{
    /// <summary>
    /// Dialogue and interaction state lives on a child named "Interaction" when the entity has one.
    /// Without that child the entity itself is used, so the result is never null.
    /// </summary>
    public static Entity InteractionTarget(this Entity e) => e.TryFetchChild("Interaction") ?? e;

    /// <summary>
    /// Forwards unchanged to the SetPathfind extension on the entity.
    /// </summary>
    public static void SetPathfind(Entity e, Vector2 destination, PathfindAlgorithmKind algorithm)
    {
        e.SetPathfind(destination, algorithm);
    }

    /// <summary>
    /// Return the NPC with the <paramref name="target"/>.
    /// </summary>
    public static Entity? FindEntityWithNpcId(this World world, NpcId target)
    {
        // Only active entities that carry an NpcIdComponent are scanned here. The first one whose
        // id matches is returned, so with duplicates the earlier entity in the world's iteration
        // order wins.
        var entities = world.GetEntitiesWith(typeof(NpcIdComponent));
        foreach (var npc in entities)
        {
            if (npc.GetNpcId().Id == target)
            {
                return npc;
            }
        }

        // Falls back to the full scan of deactivated entities, so an NPC hidden with Deactivate is
        // still found and can be reactivated by callers such as TryFetchAndInitializeNpc.
        var deactivated = FindPossibleDeactivatedEntityWithNpcId(world, target);
        if (deactivated != null)
        {
            return deactivated;
        }

        return null;
    }

    /// <summary>
    /// Find deactivated guys -- since we don't have an easy index into them, let's just do a manual search. This better not be called often!
    /// </summary>
    public static Entity? FindPossibleDeactivatedEntityWithNpcId(World world, NpcId target)
    {
        // Deactivated entities are not filtered by component, so each one is checked with
        // TryGetNpcId and entities without the component are skipped.
        var entitiesDeactivated = world.GetAllDeactivatedEntities();
        foreach (var npcd in entitiesDeactivated)
        {
            if (npcd.TryGetNpcId() is {} npcIdComp && npcIdComp.Id == target)
            {
                return npcd;
            }
        }

        return null;
    }

    /// <summary>
    /// The entity of the world, active or not, that was made from the prefab <paramref name="asset"/>
    /// (its <see cref="PrefabRefComponent"/>); the first one found, or null when none was.
    /// </summary>
    public static Entity? TryGetUniqueEntityForAssetId(this World world, Guid asset)
    {
        // Active entities with a PrefabRefComponent are scanned before all deactivated ones, so an
        // active match wins over a deactivated entity made from the same prefab.
        foreach (Entity e in world.GetEntitiesWith(typeof(PrefabRefComponent)).Concat(world.GetAllDeactivatedEntities()))
        {
            // TryGetPrefabRef yields null for entities without the component, which makes the
            // comparison false instead of throwing.
            if (e.TryGetPrefabRef()?.AssetGuid == asset)
            {
                return e;
            }
        }

        return null;
    }

    /// <summary>
    /// Creates the NPC prefab <paramref name="npc"/> (its asset id) at <paramref name="offset"/> from
    /// <paramref name="relativeTo"/>, facing <paramref name="facing"/>; deactivated with <see cref="NpcInitializeFlags.DoNotActivate"/>.
    /// </summary>
    public static Entity SpawnNpcRelative(this World world, string npc, Vector2 offset, Murder.Helpers.Direction facing, Entity relativeTo, NpcInitializeFlags flags = NpcInitializeFlags.None)
    {
        // The npc string must parse as a Guid, and Guid.Parse throws otherwise. The spawn point is
        // the global position of relativeTo plus offset; for example (100, 50) plus (16, 0) spawns
        // at (116, 50).
        Entity e = SpawnUtility.SpawnPrefabWithId(world, relativeTo.GetGlobalPosition() + offset, Guid.Parse(npc));
        e.SetFacing(facing);
        if (flags.HasFlag(NpcInitializeFlags.DoNotActivate))
        {
            // Deactivation comes after spawning and facing, so the entity is fully set up but
            // hidden until something activates it.
            e.Deactivate();
        }

        return e;
    }

    /// <summary>
    /// Applies each (NpcId, routine) pair to the entity found by FindEntityWithNpcId. Ids with no
    /// entity, active or deactivated, are skipped silently.
    /// </summary>
    public static void ApplySituations(World world, ImmutableArray<(NpcId, NpcRoutineProperties)> situations)
    {
        foreach (var (npcId, routine) in situations)
        {
            var entity = FindEntityWithNpcId(world, npcId);
            if (entity is not null)
            {
                // Situation and speaker overrides go on the interaction child, while the UI flag
                // and clothes go on the NPC entity itself.
                var interactionTarget = InteractionTarget(entity);

                if (routine.Situation is {} situation)
                {
                    // A routine without a situation leaves any earlier override in place, because
                    // nothing is removed on this path.
                    DialogueServices.SetOverrideSituation(interactionTarget, SituationOrigin.Routine, situation);
                }

                if (routine.OtherSpeaker is {} otherSpeaker)
                {
                    interactionTarget.SetOverrideSpeaker(otherSpeaker);
                }
                else
                {
                    // Unlike the situation, the speaker override and the ignore-UI flag are
                    // cleared when the routine gives none, so a later routine undoes what an
                    // earlier one set.
                    interactionTarget.RemoveOverrideSpeaker();
                }
                if (routine.Properties is {} properties && properties.HasFlag(SituationProperties.IgnoreNpcUi))
                {
                    entity.SetIgnoreNpcUi();
                }
                else
                {
                    entity.RemoveIgnoreNpcUi();
                }

                // Clothes switch only when the routine names them; otherwise the current clothes
                // stay.
                if (routine.Clothes is {} clothes)
                {
                    entity.SwitchNpcClothes(world, npcId, clothes);
                }
            }
        }
    }

    /// <summary>
    /// Maps a status to a localized label from the resource table. Statuses other than the two
    /// handled give null, so callers must cope with a missing label.
    /// </summary>
    public static string? TryGetRelationshipStatus(Gender gender, RelationshipStatus status)
    {
        switch (status)
        {
            case RelationshipStatus.Single:
                return gender == Gender.Male ? RoadGame.Resources.Friends.SingleMale : RoadGame.Resources.Friends.SingleFemale;
            case RelationshipStatus.Divorced:
                return RoadGame.Resources.Friends.DivorcedMale;
            default:
                return null;
        }
    }

    /// <summary>
    /// Each origin pairs a localized name with its icon from the skin. An unlisted origin gives an
    /// empty name and a default Portrait.
    /// </summary>
    public static (string, Portrait) GetOriginNameAndIcon(UiSkinAsset skin, NpcOrigin origin)
    {
        switch (origin)
        {
            case NpcOrigin.Island:
                return (RoadGame.Resources.Friends.Villager, skin.Icons.Island);
            case NpcOrigin.City:
                return (RoadGame.Resources.Friends.City, skin.Icons.City);
            case NpcOrigin.Neverway:
                return (RoadGame.Resources.Friends.Neverway, skin.Icons.Neverway);
            case NpcOrigin.Thaumerian:
                return (RoadGame.Resources.Friends.Thaumerian, skin.Icons.Thaumerian);
            case NpcOrigin.Ykros:
                return (RoadGame.Resources.Friends.Ykros, skin.Icons.Ykros);
            case NpcOrigin.Cross:
                return (RoadGame.Resources.Friends.Cross, skin.Icons.Cross);
            default:
                return (string.Empty, default);
        }
    }

    public static Portrait? GetJobIcon(UiSkinAsset skin, JobKind job)
    {
        // When the skin has no icon for the job, the Computer job icon is used as a fallback. If
        // that is missing too, icon is left at its type's default.
        if (!skin.JobIcons.TryGetValue(job, out var icon))
        {
            skin.JobIcons.TryGetValue(JobKind.Computer, out icon);
        }
        return icon;
    }

    /// <summary>
    /// Returns the localized display name for each job. Unlisted jobs give an empty string.
    /// </summary>
    public static string GetJobName(JobKind job)
    {
        switch (job)
        {
            case JobKind.Sell:
                return RoadGame.Resources.Friends.Shopkeeper;
            case JobKind.Build:
                return RoadGame.Resources.Friends.Fixer;
            case JobKind.Research:
                return RoadGame.Resources.Friends.Whisperer;
            case JobKind.Computer:
                return RoadGame.Resources.Friends.Computer;
            case JobKind.Medic:
                return RoadGame.Resources.Friends.Medic;
            case JobKind.Barista:
                return RoadGame.Resources.Friends.Barista;
            case JobKind.Admin:
                return RoadGame.Resources.Friends.Admin;
            case JobKind.Gardener:
                return RoadGame.Resources.Friends.Gardener;
            case JobKind.Artist:
                return RoadGame.Resources.Friends.Artisan;
            case JobKind.Soldier:
                return RoadGame.Resources.Friends.Soldier;
            case JobKind.Guard:
                return RoadGame.Resources.Friends.Guard;
            case JobKind.Cat:
                return RoadGame.Resources.Friends.Cat;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Reads the charm value straight from the current save's blackboard, creating the save when
    /// none exists. NPCs without a charm field give 0.
    /// </summary>
    public static Int32 GetCharmForNpc(NpcId id)
    {
        var save = SaveServices.GetOrCreateSave();
        return id switch
        {
            NpcId.Cosmo => save.GameplayBlackboard.CosmoCharm,
            NpcId.Aurora => save.GameplayBlackboard.AuroraCharm,
            NpcId.Bianca => save.GameplayBlackboard.BiancaCharm,
            NpcId.Edgar => save.GameplayBlackboard.EdgarCharm,
            NpcId.Gunter => save.GameplayBlackboard.GunterCharm,
            NpcId.Thomas => save.GameplayBlackboard.ThomasCharm,
            NpcId.Monica => save.GameplayBlackboard.MonicaCharm,
            NpcId.Helena => save.GameplayBlackboard.HelenaCharm,
            NpcId.Jacques => save.GameplayBlackboard.JacquesCharm,
            NpcId.Laika => save.GameplayBlackboard.LaikaCharm,
            NpcId.Sword => save.GameplayBlackboard.SwordCharm,
            NpcId.Luna => save.GameplayBlackboard.LunaCharm,
            NpcId.Hunter => save.GameplayBlackboard.HunterCharm,
            NpcId.Moth => save.GameplayBlackboard.MothCharm,
            NpcId.Zealot => save.GameplayBlackboard.ZealotCharm,
            _ => 0
        };
    }

    /// <summary>
    /// Returns the blackboard field name of the NPC's charm value. GetNpcForCharmName is its
    /// inverse over the same fifteen NPCs, so a new charm field must be added here, there and in
    /// GetCharmForNpc.
    /// </summary>
    public static string GetCharmNameForNpc(NpcId id)
    {
        return id switch
        {
            NpcId.Cosmo => nameof(GameplayBlackboard.CosmoCharm),
            NpcId.Aurora => nameof(GameplayBlackboard.AuroraCharm),
            NpcId.Bianca => nameof(GameplayBlackboard.BiancaCharm),
            NpcId.Edgar => nameof(GameplayBlackboard.EdgarCharm),
            NpcId.Gunter => nameof(GameplayBlackboard.GunterCharm),
            NpcId.Thomas => nameof(GameplayBlackboard.ThomasCharm),
            NpcId.Monica => nameof(GameplayBlackboard.MonicaCharm),
            NpcId.Helena => nameof(GameplayBlackboard.HelenaCharm),
            NpcId.Jacques => nameof(GameplayBlackboard.JacquesCharm),
            NpcId.Laika => nameof(GameplayBlackboard.LaikaCharm),
            NpcId.Sword => nameof(GameplayBlackboard.SwordCharm),
            NpcId.Luna => nameof(GameplayBlackboard.LunaCharm),
            NpcId.Hunter => nameof(GameplayBlackboard.HunterCharm),
            NpcId.Moth => nameof(GameplayBlackboard.MothCharm),
            NpcId.Zealot => nameof(GameplayBlackboard.ZealotCharm),
            _ => string.Empty
        };
    }

    /// <summary>
    /// Unknown names give NpcId.None. For example, "LunaCharm" gives Luna, while "Luna" gives None.
    /// </summary>
    public static NpcId GetNpcForCharmName(string name)
    {
        return name switch
        {
            nameof(GameplayBlackboard.CosmoCharm) => NpcId.Cosmo,
            nameof(GameplayBlackboard.AuroraCharm) => NpcId.Aurora,
            nameof(GameplayBlackboard.BiancaCharm) => NpcId.Bianca,
            nameof(GameplayBlackboard.EdgarCharm) => NpcId.Edgar,
            nameof(GameplayBlackboard.GunterCharm) => NpcId.Gunter,
            nameof(GameplayBlackboard.ThomasCharm) => NpcId.Thomas,
            nameof(GameplayBlackboard.MonicaCharm) => NpcId.Monica,
            nameof(GameplayBlackboard.HelenaCharm) => NpcId.Helena,
            nameof(GameplayBlackboard.JacquesCharm) => NpcId.Jacques,
            nameof(GameplayBlackboard.LaikaCharm) => NpcId.Laika,
            nameof(GameplayBlackboard.SwordCharm) => NpcId.Sword,
            nameof(GameplayBlackboard.LunaCharm) => NpcId.Luna,
            nameof(GameplayBlackboard.HunterCharm) => NpcId.Hunter,
            nameof(GameplayBlackboard.MothCharm) => NpcId.Moth,
            nameof(GameplayBlackboard.ZealotCharm) => NpcId.Zealot,
            _ => NpcId.None
        };
    }

    /// <summary>
    /// Builds the name by prefixing "Met" to the enum member name, so Luna gives "MetLuna". Tigela
    /// is listed here but Zealot is not, and unlisted ids give null.
    /// </summary>
    public static string? GetMetNpcNameForNpc(NpcId id)
    {
        return id switch
        {
            NpcId.Cosmo => $"Met{nameof(NpcId.Cosmo)}",
            NpcId.Aurora => $"Met{nameof(NpcId.Aurora)}",
            NpcId.Bianca => $"Met{nameof(NpcId.Bianca)}",
            NpcId.Gunter => $"Met{nameof(NpcId.Gunter)}",
            NpcId.Edgar => $"Met{nameof(NpcId.Edgar)}",
            NpcId.Thomas => $"Met{nameof(NpcId.Thomas)}",
            NpcId.Monica => $"Met{nameof(NpcId.Monica)}",
            NpcId.Helena => $"Met{nameof(NpcId.Helena)}",
            NpcId.Jacques => $"Met{nameof(NpcId.Jacques)}",
            NpcId.Laika => $"Met{nameof(NpcId.Laika)}",
            NpcId.Sword => $"Met{nameof(NpcId.Sword)}",
            NpcId.Luna => $"Met{nameof(NpcId.Luna)}",
            NpcId.Hunter => $"Met{nameof(NpcId.Hunter)}",
            NpcId.Moth => $"Met{nameof(NpcId.Moth)}",
            NpcId.Tigela => $"Met{nameof(NpcId.Tigela)}",
            _ => null
        };
    }

    /// <summary>
    /// Returns the blackboard field name of the NPC's closeness value. Zealot and Tigela have no
    /// entry, and unlisted ids give an empty string.
    /// </summary>
    public static string GetClosenessNameForNpc(NpcId id)
    {
        var save = SaveServices.GetOrCreateSave();
        return id switch
        {
            NpcId.Cosmo => nameof(GameplayBlackboard.CosmoCloseness),
            NpcId.Aurora => nameof(GameplayBlackboard.AuroraCloseness),
            NpcId.Bianca => nameof(GameplayBlackboard.BiancaCloseness),
            NpcId.Edgar => nameof(GameplayBlackboard.EdgarCloseness),
            NpcId.Gunter => nameof(GameplayBlackboard.GunterCloseness),
            NpcId.Thomas => nameof(GameplayBlackboard.ThomasCloseness),
            NpcId.Monica => nameof(GameplayBlackboard.MonicaCloseness),
            NpcId.Helena => nameof(GameplayBlackboard.HelenaCloseness),
            NpcId.Jacques => nameof(GameplayBlackboard.JacquesCloseness),
            NpcId.Laika => nameof(GameplayBlackboard.LaikaCloseness),
            NpcId.Sword => nameof(GameplayBlackboard.SwordCloseness),
            NpcId.Luna => nameof(GameplayBlackboard.LunaCloseness),
            NpcId.Hunter => nameof(GameplayBlackboard.HunterCloseness),
            NpcId.Moth => nameof(GameplayBlackboard.MothCloseness),
            _ => string.Empty
        };
    }

    /// <summary>
    /// Three checks come before the per-NPC flag and make the NPC count as already greeted: the
    /// too-sad flag is set, the player is inside the simulation, or the last greeting was less than
    /// 20 ago by Game.Now.
    /// </summary>
    public static bool HasSaidHiToNpc(RoadSaveData save, NpcId id)
    {
        if (save.GameplayBlackboard.FionaTooSadToSayHi)
        {
            return true;
        }
        if (save.GameplayBlackboard.IsInsideSimulation)
        {
            return true;
        };

        // Example: if the last greeting was stored at 100, any Game.Now below 120 counts as
        // already greeted. This spaces out greetings even across different NPCs.
        if (Game.Now < save.Fiona_LastTimeBarkedHi + 20)
        {
            return true;
        }
        return HasSaidHiToNpcFromBlackboard(save, id);
    }

    /// <summary>
    /// Unlisted ids give true, so they count as already greeted and SaidHiToNpc never records them.
    /// Sword reads the SaidHiFang field.
    /// </summary>
    private static bool HasSaidHiToNpcFromBlackboard(RoadSaveData save, NpcId id)
    {
        return id switch
        {
            NpcId.Cosmo => save.GameplayBlackboard.SaidHiCosmo,
            NpcId.Aurora => save.GameplayBlackboard.SaidHiAurora,
            NpcId.Bianca => save.GameplayBlackboard.SaidHiBianca,
            NpcId.Gunter => save.GameplayBlackboard.SaidHiGunter,
            NpcId.Edgar => save.GameplayBlackboard.SaidHiEdgar,
            NpcId.Thomas => save.GameplayBlackboard.SaidHiThomas,
            NpcId.Monica => save.GameplayBlackboard.SaidHiMonica,
            NpcId.Helena => save.GameplayBlackboard.SaidHiHelena,
            NpcId.Jacques => save.GameplayBlackboard.SaidHiJacques,
            NpcId.Laika => save.GameplayBlackboard.SaidHiLaika,
            NpcId.Sword => save.GameplayBlackboard.SaidHiFang,
            _ => true
        };
    }

    /// <summary>
    /// Record that the NPC was greeted. Return true if this changed the save, false otherwise.
    /// </summary>
    public static bool SaidHiToNpc(RoadSaveData save, NpcId id)
    {
        // Only the blackboard flag is checked here, not the time and mode checks of
        // HasSaidHiToNpc, so a greeting is still recorded while those checks suppress it.
        if (HasSaidHiToNpcFromBlackboard(save, id))
        {
            return false;
        }

        // The greeting timestamp is written directly on the save object. The flag is written by
        // name through SaveServices.
        save.Fiona_LastTimeBarkedHi = Game.Now;

        var name = id switch
        {
            NpcId.Cosmo => nameof(GameplayBlackboard.SaidHiCosmo),
            NpcId.Aurora => nameof(GameplayBlackboard.SaidHiAurora),
            NpcId.Bianca => nameof(GameplayBlackboard.SaidHiBianca),
            NpcId.Gunter => nameof(GameplayBlackboard.SaidHiGunter),
            NpcId.Edgar => nameof(GameplayBlackboard.SaidHiEdgar),
            NpcId.Thomas => nameof(GameplayBlackboard.SaidHiThomas),
            NpcId.Monica => nameof(GameplayBlackboard.SaidHiMonica),
            NpcId.Helena => nameof(GameplayBlackboard.SaidHiHelena),
            NpcId.Jacques => nameof(GameplayBlackboard.SaidHiJacques),
            NpcId.Laika => nameof(GameplayBlackboard.SaidHiLaika),
            NpcId.Sword => nameof(GameplayBlackboard.SaidHiFang),
            _ => null
        };

        if (name == null)
        {
            return false;
        }

        // The flag is set by field name, so the strings in this table must match the properties
        // read in HasSaidHiToNpcFromBlackboard for the same id.
        SaveServices.SetGameplayValue(name, true);

        return true;
    }

    /// <summary>
    /// Unlisted ids count as talked to, so TalkedToNpcOnSlot returns false for them without
    /// writing. Tigela is listed here although it has no greeting flag.
    /// </summary>
    public static bool HasTalkedToNpcOnSlot(RoadSaveData save, NpcId id)
    {
        return id switch
        {
            NpcId.Cosmo => save.GameplayBlackboard.TalkedToCosmo,
            NpcId.Aurora => save.GameplayBlackboard.TalkedToAurora,
            NpcId.Bianca => save.GameplayBlackboard.TalkedToBianca,
            NpcId.Gunter => save.GameplayBlackboard.TalkedToGunter,
            NpcId.Edgar => save.GameplayBlackboard.TalkedToEdgar,
            NpcId.Thomas => save.GameplayBlackboard.TalkedToThomas,
            NpcId.Monica => save.GameplayBlackboard.TalkedToMonica,
            NpcId.Helena => save.GameplayBlackboard.TalkedToHelena,
            NpcId.Jacques => save.GameplayBlackboard.TalkedToJacques,
            NpcId.Laika => save.GameplayBlackboard.TalkedToLaika,
            NpcId.Sword => save.GameplayBlackboard.TalkedToFang,
            NpcId.Tigela => save.GameplayBlackboard.TalkedToTigela,
            _ => true
        };
    }

    /// <returns>True if we did change something</returns>
    public static bool TalkedToNpcOnSlot(RoadSaveData save, NpcId id)
    {
        // Returns false when the flag was already set, so callers can tell whether this call
        // changed the save.
        if (HasTalkedToNpcOnSlot(save, id))
        {
            return false;
        }

        var name = id switch
        {
            NpcId.Cosmo => nameof(GameplayBlackboard.TalkedToCosmo),
            NpcId.Aurora => nameof(GameplayBlackboard.TalkedToAurora),
            NpcId.Bianca => nameof(GameplayBlackboard.TalkedToBianca),
            NpcId.Gunter => nameof(GameplayBlackboard.TalkedToGunter),
            NpcId.Edgar => nameof(GameplayBlackboard.TalkedToEdgar),
            NpcId.Thomas => nameof(GameplayBlackboard.TalkedToThomas),
            NpcId.Monica => nameof(GameplayBlackboard.TalkedToMonica),
            NpcId.Helena => nameof(GameplayBlackboard.TalkedToHelena),
            NpcId.Jacques => nameof(GameplayBlackboard.TalkedToJacques),
            NpcId.Laika => nameof(GameplayBlackboard.TalkedToLaika),
            NpcId.Sword => nameof(GameplayBlackboard.TalkedToFang),
            NpcId.Tigela => nameof(GameplayBlackboard.TalkedToTigela),
            _ => null
        };

        if (name == null)
        {
            return false;
        }

        // Writes by field name through SaveServices; the name must match the property
        // HasTalkedToNpcOnSlot reads for the same id.
        SaveServices.SetGameplayValue(name, true);

        return true;
    }

    public static Entity? FindLocation(World world, WorldLocation targetLocation)
    {
        // Only active entities are scanned, unlike the NPC lookup, so a deactivated location is
        // not found. The first match in iteration order is returned.
        var entities = world.GetEntitiesWith(typeof(LocationIdComponent));
        foreach (var location in entities)
        {
            if (location.GetLocationId().Location == targetLocation)
            {
                return location;
            }
        }

        return null;
    }

    public static ClothesKind FetchNpcClothing(World world, NpcId id)
    {
        // An NPC with no entity anywhere in the world is reported as wearing casual clothes.
        var entity = FindEntityWithNpcId(world, id);
        if (entity is not null)
        {
            return FetchNpcClothing(entity);
        }
        return ClothesKind.Casual;
    }

    public static ClothesKind FetchNpcClothing(Entity e)
    {
        // Casual is also the result when the entity has no clothing component.
        return (e.TryGetNpcClothing() is { } npcClothing) ? npcClothing.Kind : ClothesKind.Casual;
    }

    public static Guid? GetSpeakerForNpc(NpcId id)
    {
        // Null when the library has no profile for the id or the profile asset cannot be loaded;
        // otherwise the result is the profile's speaker asset id.
        if (!LibraryServices.GetRoadLibrary().NpcProfiles.TryGetValue(id, out var npcProfileGuid) ||
            MurderGame.Data.TryGetAsset<NpcProfileAsset>(npcProfileGuid) is not {} npcProfileAsset)
        {
            return null;
        }

        return npcProfileAsset.SpeakerAsset;
    }

    /// <summary>
    /// Dialogue may be overridden unless the entity carries a skip component whose list contains
    /// this origin. With no component, every origin is allowed.
    /// </summary>
    public static bool CanOverrideDialogueWith(Entity e, SituationOrigin origin)
    {
        if (e.TryGetSkipOverridingDialogue() is not {} skip)
        {
            return true;
        }

        if (!skip.Skip.Contains(origin))
        {
            return true;
        }

        return false;
    }

    public static Entity FetchAndInitializeNpc(World world, NpcId id, ClothesKind clothes, NpcInitializeFlags flags = NpcInitializeFlags.None)
    {
        Entity? e = TryFetchAndInitializeNpc(world, id, clothes, flags);
        if (e is null)
        {
            // TryFetchAndInitializeNpc gives null only when the save has no profile for the id and
            // either no entity was found or ForceReset was set; this overload turns that case into
            // an exception.
            throw new InvalidStateMachineException($"Unable to initialize {id}");
        }
        return e;
    }

    /// <summary>
    /// Either reuses the NPC's existing entity or builds one from its profile in the save, then
    /// activates it unless DoNotActivate is set.
    /// </summary>
    public static Entity? TryFetchAndInitializeNpc(World world, NpcId id, ClothesKind clothes, NpcInitializeFlags flags = NpcInitializeFlags.None)
    {
        var entity = FindEntityWithNpcId(world, id);

        // The interaction child is activated whenever the entity exists, before any flag check,
        // even with DoNotActivate or ForceReset.
        entity?.TryFetchChild("Interaction")?.Activate();

        // Without ForceReset an existing entity is kept as it is; only its clothes and activation
        // are adjusted.
        if (entity != null && !flags.HasFlag(NpcInitializeFlags.ForceReset))
        {
            // A Casual request never switches clothes here, so an NPC already in other clothes
            // stays in them. A non-casual request switches when there is no clothing component or
            // its kind differs.
            if (clothes != ClothesKind.Casual && (entity.TryGetNpcClothing() is not {Kind: var kind} || kind != clothes))
            {
                entity.SwitchNpcClothes(world, id, clothes);
            }
            if (!flags.HasFlag(NpcInitializeFlags.DoNotActivate))
            {
                entity.Activate();
            }

            return entity;
        }

        // Reached when no entity was found or ForceReset was given. The profile comes from the
        // save, which is created if needed.
        var profile = SaveServices.GetOrCreateSave().GetProfile(id);
        if (profile is null)
        {
            return null;
        }

        // Casual uses no clothes info and the profile's base prefab. Other clothes use the info's
        // replacement prefab when it has one; missing info or a missing replacement falls back to
        // the base prefab.
        var info = clothes == ClothesKind.Casual ? null : profile.FetchClothesInfo(clothes);
        var prefab = info?.ReplacePrefab ?? profile.Prefab;

        if (entity is not null)
        {
            // With ForceReset the found entity is replaced in place with the chosen prefab instead
            // of a new entity being created.
            AssetServices.ReplaceEntity(world, entity, prefab);
        }
        else
        {
            entity = AssetServices.Create(world, prefab);
        }

        // Sprite-based clothes are applied only when the clothes info exists and gave no
        // replacement prefab; a replacement prefab takes the place of this path.
        if (info is not null && info.Value.ReplacePrefab == null)
        {
            ApplyClothesWithSprite(profile, entity, info.Value);
        }

        if (!flags.HasFlag(NpcInitializeFlags.DoNotActivate))
        {
            entity.Activate();
        }

        return entity;
    }

    /// <summary>
    /// Sets or clears the cosmetic, swaps the agent sprite when the info has one, and always
    /// records the clothes kind on the entity.
    /// </summary>
    public static void ApplyClothesWithSprite(NpcProfileAsset profile, Entity e, NpcClothesInfo info)
    {
        if (info.Cosmetic is { } cosmetic &&
            profile.FetchCosmeticInfo(cosmetic) is { } cosmeticInfo)
        {
            e.UseCosmetic(cosmeticInfo);
        }
        else
        {
            // Clothes without a cosmetic, or with one the profile does not know, clear any
            // cosmetic sprite left from earlier clothes.
            e.RemoveCosmeticSprite();
        }

        if (info.SpriteInfo is {} spriteInfo)
        {
            // When the info has no sprite info, the current agent sprite is kept.
            var agentSprite = HoliSceneServices.GetAgentSpriteForNpc(spriteInfo);
            e.SetAgentSprite(agentSprite);
        }

        e.SetNpcClothing(info.Clothes);
    }

    public static void SendReaction(World world, Entity npc, SituationComponent situation)
    {
        // The balloon coroutine runs on the NPC's reaction target, which RoadDialogueServices
        // fetches or creates, rather than on the NPC itself.
        CoroutineServices.RunCoroutine(RoadDialogueServices.FetchOrCreateReactionTarget(world, npc), RoadTalkToInteraction.FireBalloon(world, npc, situation));
    }

    public static void ShowNpcGiveItemPrompt(World world, NpcId id, Guid itemGuid)
    {
        var item = MurderGame.Data.GetAsset<ItemAsset>(itemGuid).Item;
        // The prompt shows the item's small inventory icon with a quantity of 1.
        var info = new MessagePromptInfo(MessageStyle.NpcGaveItem, id, item.SmallInventoryIcon, [new RoadSaveData.ItemInfo(itemGuid, 1)]);
        UiServices.ShowMessagePrompt(world, info);
    }

    public static void SpeakAndSendEvent(Entity e, string @event)
    {
        // Sends the animation event, clears the balloon highlight, then plays the emote target
        // once through appear, idle and hide.
        e.SendAnimationEventMessage(@event);
        RoadDialogueServices.RemoveDialogueBalloonHighlight(e);

        if (RoadDialogueServices.FetchEmoteTarget(e) is {} emoteTarget)
        {
            emoteTarget.Activate();
            emoteTarget.PlaySpriteAnimation(["appear", "idle", "hide"]);
            // The emote entity destroys itself when the animation ends, so it does not linger
            // after the sequence.
            emoteTarget.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.DestroyEntity);
        }
    }
    /// <summary>
    /// Follows the chain profile, speaker asset, speaker events asset, event entry by id, then
    /// sound. Any missing link gives null.
    /// </summary>
    public static SoundEventId? FindNpcEvent(NpcId npcId, string id)
    {
        if (LibraryServices.TryGetNpcProfile(npcId) is {} profile &&
            MurderGame.Data.TryGetAsset<SpeakerAsset>(profile.SpeakerAsset) is {} speaker &&
            speaker.Events?.TryAsset is {} events &&
            events.Events.TryGetValue(id, out var spriteEventInfo) &&
            spriteEventInfo.Sound is {} sound)
        {
            return sound;
        }

        return null;
    }

    /// <summary>
    /// The first matching check wins, so Important outranks Dialogue. An OnlyOnce routine or a
    /// completable quest gives Important, new important dialogue gives Dialogue, and anything else
    /// gives None.
    /// </summary>
    public static NpcContentKind DoesNpcHaveContent(World world,
                                                 Entity npc,
                                                 NpcProfileAsset profile,
                                                 Dictionary<NpcId, RoutineSchedule> allRoutines)
    {
        if (allRoutines.TryGetValue(profile.Id, out var routine) &&
            routine.Properties.HasFlag(RoutineScheduleProperties.OnlyOnce))
        {
            return NpcContentKind.Important;
        }

        if (SaveServices.GetOrCreateSave().CanCompleteNpcQuest(world, profile))
        {
            return NpcContentKind.Important;
        }

        if (DialogueServices.HasNewDialogue(world, npc, profile.ImportantDialogue))
        {
            return NpcContentKind.Dialogue;
        }

        return NpcContentKind.None;
    }


    /// <summary>
    /// Plays a single animation on the Emote child and lets it destroy itself afterwards. Without
    /// that child nothing happens.
    /// </summary>
    public static void PlayEmote(Entity e, string animationName)
    {
        if (e.TryFetchChild("Emote") is { } emote)
        {
            emote.Activate();
            emote.PlaySpriteAnimation([animationName]);
            emote.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.DestroyEntity);
        }
    }

    /// <summary>
    /// Stops movement, removes the animation and facing overrides, drops the state machine
    /// situation override and deactivates the follow child.
    /// </summary>
    public static void PauseActorFollowing(Entity npc)
    {
        npc.StopMoving();
        npc.RemoveAnimationOverload();
        npc.RemoveKeepFacing();

        if (NpcServices.InteractionTarget(npc) is {} interactionTarget)
        {
            DialogueServices.RemoveOverrideSituation(interactionTarget, SituationOrigin.StateMachine);
        }

        // Deactivate the follow child
        if (npc.TryFetchChild("Follow") is {} follow)
        {
            follow.Deactivate();
        }
    }

    public static NpcMood GetNpcMood(World world, RoadSaveData save, NpcId id)
    {
        // NPCs without a profile in the save are Neutral.
        var profile = save.GetProfile(id);
        if (profile is null)
        {
            return NpcMood.Neutral;
        }
        return GetNpcMood(world, profile);
    }

    public static NpcMood GetNpcMood(World world, NpcProfileAsset profile)
    {
        // Upset is checked before Sad, so when both conditions hold the NPC is Upset.
        if (profile.IsUpsetWhen is {} isUpsetWhen && BlackboardHelpers.IsSatisfied(world, isUpsetWhen))
        {
            return NpcMood.Upset;
        }

        if (profile.IsSadWhen is {} isSadWhen && BlackboardHelpers.IsSatisfied(world, isSadWhen))
        {
            return NpcMood.Sad;
        }

        return NpcMood.Neutral;
    }

    public static NpcId? TryMatchNpcId(RoadLibraryAsset library, Guid speakerGuid)
    {
        // Null when the speaker id is not mapped to an NPC in the library.
        if (library.SpeakerGuidToNpcId.TryGetValue(speakerGuid, out var npcId))
        {
            return npcId;
        }
        return null;
    }

    public static NpcProfileAsset? TryMatchNpcProfile(RoadLibraryAsset library, NpcId id)
    {
        // Null when the library has no profile id for the NPC or the asset cannot be loaded.
        if (!library.NpcProfiles.TryGetValue(id, out var npcProfileGuid))
        {
            return null;
        }

        return MurderGame.Data.TryGetAsset<NpcProfileAsset>(npcProfileGuid);
    }


    /// <summary>
    /// Values rise with priority, from None at 0 to Important at 2, so the kinds can be compared
    /// numerically.
    /// </summary>
    public enum NpcContentKind
    {
        None = 0,         // NPC has no interactions or news
        Dialogue = 1,     // NPC has a dialogue interaction for the player
        Important = 2,    // NPC has something the player needs to do
    }
}
