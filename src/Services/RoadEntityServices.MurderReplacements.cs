using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Steamworks;

namespace Road.Services;

/// <summary>
/// Character helpers layered over the engine's entity services: health, stopping movement, player
/// refresh, NPC clothes and sprites, and worn cosmetics.
/// </summary>
public static class RoadEntityServices
{
    /// <summary>
    /// Destroys the entity a second from now, so what it started this frame can finish first.
    /// </summary>
    public static void DelayThenDestroy(this Entity e) => e.SetDestroyAtTime(Game.Now + 1);

    /// <summary>
    /// Modify the health of a health entity and its max value.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="health"></param>
    /// <param name="maxHealth"></param>
    /// <returns></returns>
    public static bool SetHealth(Entity e, int health, int maxHealth)
    {
        // Health lives on a child entity named "Health", not on e itself; without that child
        // nothing changes and the method returns false.
        if (e.TryFetchChild("Health") is Entity healthEntity)
        {
            // The record copy keeps every other field of the current health component and only
            // overwrites the current and max values.
            healthEntity.SetHealth(healthEntity.GetHealth() with { Health = health, MaxHealth = maxHealth });
            return true;
        }
        return false;
    }
    /// <summary>
    /// Is this entity moving or is this NPC waiting?
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool IsMoving(this Entity e) => Murder.Services.EntityServices.IsMoving(e) || e.HasIsNpcWaiting();

    /// <summary>
    /// Pathfinds the agent to <paramref name="target"/>; the wait ends once it stopped moving.
    /// </summary>
    public static Wait PathfindToAndWait(this Entity e, Vector2 target)
    {
        e.SetPathfind(target, Murder.Core.Ai.PathfindAlgorithmKind.Astar);
        return Wait.ForRoutine(WaitWhileMoving(e));
    }

    private static IEnumerator<Wait> WaitWhileMoving(Entity e)
    {
        while (e.IsMoving())
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Stops the agent, only stops pathfinding and route navigation.
    /// </summary>
    /// <param name="e"></param>
    public static void StopMoveTo(this Entity e)
    {
        // Velocity is left in place, so any momentum already gained carries on; StopMoving is the
        // variant that also clears it.
        e.RemoveMoveTo();
        e.RemovePathfind();
        e.RemovePathfindStatus();
        e.RemoveRoute();
        e.RemoveMoveToPerfect();
        e.RemoveAgentImpulse();
    }
    /// <summary>
    /// Completely stops the agent.
    /// </summary>
    /// <param name="e"></param>
    public static void StopMoving(this Entity e)
    {
        // Unlike StopMoveTo, this also drops velocity so the agent halts at once.
        e.RemoveVelocity();
        e.RemoveAgentImpulse();
        e.RemoveMoveTo();
        e.RemovePathfind();
        e.RemovePathfindStatus();
        e.RemoveRoute();
        e.RemoveMoveToPerfect();
    }

    /// <summary>
    /// The unique player entity is reported only while active; an inactive player gives false and a
    /// null out value.
    /// </summary>
    public static bool GetActivePlayer(Bang.World world, [NotNullWhen(true)] out Entity? player)
    {
        player = world.TryGetUniqueEntityPlayer();
        if (player is not null && player.IsActive)
        {
            return true;
        }
        player = null;
        return false;
    }

    /// <summary>
    /// Refills stamina and health to their modifier-adjusted maximums, without a stamina alert. The
    /// save is used even when no player entity exists, so the values are stored regardless.
    /// </summary>
    internal static void RefreshPlayer(Bang.World world)
    {
        var save = SaveServices.GetOrCreateSave();
        if (world.TryGetUniqueEntityPlayer() is Entity player)
        {
            // The refresh message goes out only when a player entity is present.
            player.SendRefreshMessage();
        }
        save.SetStamina(world, save.MaxStaminaWithModifiers, StaminaAlertStyle.NoAlert);
        save.SetPlayerHealth(world, save.MaxHealthWithModifier);
    }
    /// <summary>
    /// Play an animation on the agent overloading whatever it is running, using the sprite of the NPC clothes if available.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="id"></param>
    /// <param name="kind"></param>
    /// <param name="animation"></param>
    /// <param name="properties"></param>
    /// <param name="offset"></param>
    public static void PlayNpcAnimationOverload(this Entity e, NpcId id, ClothesKind kind, string animation, AnimationOverloadProperties properties = AnimationOverloadProperties.Default, int offset = 0)
    {
        // With no clothes sprite found, info stays default and its Sprite is passed through, so
        // the overload uses whatever sprite the default carries.
        AgentSpriteInfo info = default;
        
        // The original instance never looks up a profile; it always plays with the default sprite
        // info.
        if (kind != ClothesKind.TheOriginalInstance && SaveServices.GetOrCreateSave().GetProfile(id) is NpcProfileAsset profileAsset &&
            profileAsset.FetchClothesInfo(kind) is NpcClothesInfo npcClothesInfo &&
            npcClothesInfo.SpriteInfo is AgentSpriteInfo npcSpriteInfo)
        {
            info = npcSpriteInfo;
        }

        e.PlayAnimationOverload(animation, properties, offset, info.Sprite);
    }

    /// <summary>
    /// Retrieve the agent sprite for the specified clothes, if none is found use its original.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="kind"></param>
    /// <returns></returns>
    public static AgentSpriteComponent? GetAgentSpriteForNpc(NpcId id, ClothesKind kind)
    {
        bool found = false;
        AgentSpriteInfo info = default;
        if (kind != ClothesKind.TheOriginalInstance && SaveServices.GetOrCreateSave().GetProfile(id) is NpcProfileAsset profileAsset &&
            profileAsset.FetchClothesInfo(kind) is NpcClothesInfo npcClothesInfo &&
            npcClothesInfo.SpriteInfo is AgentSpriteInfo npcSpriteInfo)
        {
            found = true;
            info = npcSpriteInfo;
        }
        // Returns null both for the original instance and when the profile, clothes entry or
        // sprite info is missing.
        if (!found)
        {
            return null;
        }
        return GetAgentSpriteForNpc(info);
    }

    public static AgentSpriteComponent GetAgentSpriteForNpc(AgentSpriteInfo info)
    {
        // Clothes without their own animation prefixes fall back to "idle_" and "walk_".
        return new(info.Sprite, idle: info.Idle ?? "idle_", walk: info.Walk ?? "walk_");
    }
    /// <summary>
    /// Retrieve the Guid for a metaagent sprite for any given NPC.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="kind"></param>
    /// <returns></returns>
    public static Guid? GetSpriteGuidForNpc(NpcId id, ClothesKind kind)
    {
        bool found = false;
        AgentSpriteInfo info = default;
        if (kind != ClothesKind.TheOriginalInstance && SaveServices.GetOrCreateSave().GetProfile(id) is NpcProfileAsset profileAsset &&
            profileAsset.FetchClothesInfo(kind) is NpcClothesInfo npcClothesInfo &&
            npcClothesInfo.SpriteInfo is AgentSpriteInfo npcSpriteInfo)
        {
            found = true;
            info = npcSpriteInfo;
        }
        // Null means no clothes sprite exists for this id and kind, including the original
        // instance.
        if (!found)
        {
            return null;
        }
        return info.Sprite;
    }
    /// <summary>
    /// See if the entity has any available clothes for this character and replace its prefab if found. (Use only for cutscenes)
    /// </summary>
    /// <param name="e"></param>
    /// <param name="id"></param>
    /// <param name="kind"></param>
    public static bool SwitchNpcClothes(this Entity e, Bang.World world, NpcId id, ClothesKind kind)
    {
        var save = SaveServices.GetOrCreateSave();
        // Asking for the kind already worn changes nothing and returns false.
        if (e.TryGetNpcClothing() is { Kind: var currentKind } && currentKind == kind)
        {
            // No changes were made
            return false;
        }
      
        // An unknown profile or a kind with no clothes entry also returns false before anything is
        // touched.
        if (save.GetProfile(id) is not NpcProfileAsset profile ||
            profile.FetchClothesInfo(kind) is not NpcClothesInfo info)
        {
            return false;
        }

        Entity parent = e.InteractionTarget();

        // If the replace prefab is available we will switch entities entirely
        if (info.ReplacePrefab is Guid newPrefab && Game.Data.TryGetAsset<PrefabAsset>(newPrefab) is not null)
        {
            // These components would be lost when the entity is rebuilt from the new prefab, so
            // they are read here and restored afterwards.
            var ignoreNpcUi = e.TryGetIgnoreNpcUi();
            var overrideAgentSpeed = e.TryGetOverrideAgentSpeed();
            // Dialogue-related overrides sit on the interaction target rather than on e.
            var overrideSituation = parent.TryGetOverrideSituation();
            var overrideSpeaker = parent.TryGetOverrideSpeaker();
            var faceSpeaker = parent.TryGetFaceSpeakerWhileTalking();
            var noOverrideDialogue = parent.TryGetSkipOverridingDialogue();

            // The prefab is only used when it resolves to a real PrefabAsset; otherwise the
            // sprite-only path below runs.
            AssetServices.ReplaceEntity(world, e, newPrefab);

            // The interaction target is fetched again because the replacement can change it; the
            // saved overrides must land on the new target.
            parent = e.InteractionTarget();
            if (overrideAgentSpeed is OverrideAgentSpeedComponent speedValue)
            {
                e.SetOverrideAgentSpeed(speedValue);
            }
            if (ignoreNpcUi is IgnoreNpcUiComponent ignoreUi)
            {
                e.SetIgnoreNpcUi(ignoreUi);
            }
            if (overrideSituation is OverrideSituationComponent overrideSituationValue)
            {
                parent.SetOverrideSituation(overrideSituationValue);
            }
            if (overrideSpeaker is OverrideSpeakerComponent overrideSpeakerValue)
            {
                parent.SetOverrideSpeaker(overrideSpeakerValue);
            }
            if (faceSpeaker is FaceSpeakerWhileTalkingComponent faceSpeakerValue)
            {
                parent.SetFaceSpeakerWhileTalking(faceSpeakerValue);
            }
            if (noOverrideDialogue is SkipOverridingDialogueComponent noOverrideDialogueValue)
            {
                parent.SetSkipOverridingDialogue(noOverrideDialogueValue);
            }
        }
        else
        {
            // Otherwise we simply replace its sprite and keep the entity the same (more efficient)
            profile.ApplyClothesWithSprite(e, info);
        }
        return true;
    }

    /// <summary>
    /// Play an agent overload if the agent has a sprite, otherwise simply play the animation on its sprite component if available.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="animation"></param>
    /// <param name="properties"></param>
    public static void PlayAnimationOrSprite(this Entity e, string animation, AnimationOverloadProperties properties = AnimationOverloadProperties.None)
    {
        // Agents get an overload that returns to their normal animation; plain sprites get a
        // direct animation instead.
        if (e.HasAgentSprite())
        {
            e.PlayAnimationOverload(animation, properties);
            return;
        }
        
        // An entity with neither an agent sprite nor a sprite component is left unchanged.
        if (e.TryGetSprite() is SpriteComponent sprite)
        {

            // Loop wins over Once when both flags are set; with neither, the animation plays and
            // then returns to "idle".
            if (properties.HasFlag(AnimationOverloadProperties.Loop))
            {
                e.PlaySpriteAnimation(animation);
            }
            else if (properties.HasFlag(AnimationOverloadProperties.Once))
            {
                e.PlaySpriteAnimationOnce(animation);
            }
            else
            {
                e.PlaySpriteAnimation(animation, "idle");
            }
        }

    }

    /// <summary>
    /// Play a specific array of animations through the desired properties.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="animations"></param>
    /// <param name="properties"></param>
    /// <param name="offset"></param>
    public static void PlayAnimationOrSprite(this Entity e, ImmutableArray<string> animations, AnimationOverloadProperties properties = AnimationOverloadProperties.None, int offset = 0)
    {
        if (e.HasAgentSprite())
        {
            e.PlayAnimationOverload(animations, properties, offset);
            return;
        }

        if (e.TryGetSprite() is SpriteComponent sprite)
        {
            // For plain sprites, properties and offset are ignored; the sequence plays with
            // default settings.
            e.PlaySpriteAnimation(animations);
        }
    }
    #region Cosmetics

    /// <summary>
    /// The first cosmetic creates the component from info; later ones are added to the existing
    /// component.
    /// </summary>
    public static void UseCosmetic(this Entity e, CosmeticInfo info)
    {
        CosmeticSpriteComponent cosmeticSprite;
        if (e.TryGetCosmeticSprite() is CosmeticSpriteComponent newCosmeticSprite)
        {
            cosmeticSprite = newCosmeticSprite;
        }
        else
        {
            e.SetCosmeticSprite(info);
            return;
        }

        e.SetCosmeticSprite(cosmeticSprite.Add(info));
    }
    public static void RemoveCosmetic(Entity e, Cosmetic cosmetic)
    {
        CosmeticSpriteComponent cosmeticSprite;
        if (e.TryGetCosmeticSprite() is CosmeticSpriteComponent newCosmeticSprite)
        {
            cosmeticSprite = newCosmeticSprite;
        }
        else
        {
            return;
        }

        // A null result from Remove means nothing is left worn, so the component is dropped
        // instead of being stored empty.
        if (cosmeticSprite.Remove(cosmetic) is not CosmeticSpriteComponent newCosmeticSpriteValue)
        {
            e.RemoveCosmeticSprite();
            return;
        }
        e.SetCosmeticSprite(newCosmeticSpriteValue);

    }
    #endregion  

    /// <summary>
    /// Shows <paramref name="text"/> where the entity stands, in its tint (white without one), until
    /// replaced or the entity is gone.
    /// </summary>
    public static void SetText(this Entity e, string text) =>
        e.SetCustomDraw(render => render.GameUiBatch.DrawText(11, text, e.GetGlobalPosition(),
            new Murder.Core.Graphics.DrawInfo(0.4f) { Color = e.TryGetComponent(out TintComponent tint) ? tint.TintColor : Murder.Core.Graphics.Color.White }));
} //class RoadEntityServices
