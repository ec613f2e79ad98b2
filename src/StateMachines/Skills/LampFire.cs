/*
 * Fires a burst of six fire prefabs from the entity's position along its facing, 0.15 s apart,
 * after starting a 1 s cooldown. A missing prefab logs an error and ends the burst at that shot.
 */
using Murder.Assets;
using Murder.Components.Graphics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;
using System.Numerics;
using Murder.Diagnostics;
using System.Text.Json.Serialization;
using Road.Assets;
using Road.Components;
using Murder.Core;
using Road.Services;
using Road.Messages;
using Road.Components.Skills;
using Murder.Core.Sounds;
using Road.Systems;

namespace Road.StateMachines.Skills;

public class LampFire : SkillStateMachine
{
    public AssetRef<PrefabAsset> FirePrefab = default!;

    /// <summary>
    /// Private but serialized; it is multiplied per component by the facing vector.
    /// </summary>
    [JsonInclude]
    Vector2 _speed;

    public LampFire()
    {
        State(Fire);
    }

    IEnumerator<Wait> Fire()
    {
        var myPosition = Entity.GetGlobalPosition();
        Direction facing = Entity.TryGetFacing()?.Direction ?? Direction.None;

        StartCooldown(1f);

        for (int i = 0; i < 6; i++)
        {
            var prefab = FirePrefab.TryAsset;
            if (prefab is null)
            {
                GameLogger.Error("Fire prefab not assigned");
                yield break;
            }

            Entity fire = prefab.CreateAndFetch(World);
            fire.SetGlobalPosition(myPosition);
            fire.SetFacing(facing);
            // Speed scales across the burst: Remap(i/6, 0.8, 1) gives 0.8 for the first shot and
            // about 0.97 for the sixth.
            fire.SetVelocity(facing.ToVector() * _speed * Calculator.Remap(i / 6f, 0.8f, 1f));

            yield return Wait.ForSeconds(0.15f);
        }
    }
}
