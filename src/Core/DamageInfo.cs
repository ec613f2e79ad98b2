/*
 * Holds the settings of one hit: damage amount, stun chance and duration, poison increase, recoil,
 * hit animation prefab, damage type and whether to freeze frames. Stun values are only set through
 * the constructors.
 */
using Murder.Assets;
using Murder.Utilities;
using Road.Services;
using System.Text.Json.Serialization;

namespace Road.Core;

[field: DataOptions(HideConstructor = true)]
public struct DamageInfo
{
    /// <summary>
    /// JsonIgnore keeps both stun fields out of JSON, so a value loaded from data always has zero
    /// stun.
    /// </summary>
    [JsonIgnore]
    public readonly float StunChance;
    [JsonIgnore]
    public readonly float StunDuration;
    public readonly AssetRef<PrefabAsset> HitAnimation;
    public int Damage { get; init; }
    public float PoisonIncrease { get; init; }
    public float RecoilOnHit { get; init; }
    public DamageType Type { get; init; } = DamageType.None;
    
    public bool FreezeFrame { get; init; } = false;

    public DamageInfo() { }

    public DamageInfo(int damage)
    {
        Damage = damage;
    }

    public DamageInfo(int damage, float stunChance, float stunDuration)
    {
        Damage = damage;
        StunChance = stunChance;
        StunDuration = stunDuration;
    }

    public DamageInfo(int damage, float stunChance, float stunDuration, AssetRef<PrefabAsset> hitAnimation, DamageType type)
    {
        Damage = damage;
        StunChance = stunChance;
        StunDuration = stunDuration;
        HitAnimation = hitAnimation;
        Type = type;
    }

}
