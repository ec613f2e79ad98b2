/*
 * Shoots a fan of knife projectiles spread evenly across an arc in front of the entity's facing,
 * one every KnifeInterval milliseconds, then destroys itself. Each knife's angle and sideways
 * start position come from the same 0-to-1 fraction.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines.Skills;

public class FanOfKnives : StateMachine
{
    /// <summary>
    /// Half-width of the arc in degrees, so the knives spread from -AngleRange to +AngleRange.
    /// </summary>
    public float AngleRange;
    public int KnivesCount;

    [GameAssetId(typeof(PrefabAsset))]
    public Guid KnifePrefab = Guid.Empty;

    [Tooltip("In miliseconds")]
    public int KnifeInterval = 30;

    public FanOfKnives()
    {
        State(Start);
    }

    IEnumerator<Wait> Start()
    {
        Vector2 position = Entity.GetGlobalPosition();

        FacingComponent facing = Entity.GetFacing();
        Vector2 direction = DirectionHelper.ToVector(facing.Direction);
        Vector2 perpendicular = direction.Rotate(MathF.PI / 2);

        for (int i = 0; i < KnivesCount; i++)
        {
            // Centres each knife in its slice. With 3 knives and AngleRange 30, the fractions are
            // 1/6, 1/2 and 5/6, which give angles of -20, 0 and 20 degrees and sideways offsets of
            // about -10.7, 0 and +10.7.
            float normalized = (i + 0.5f) / KnivesCount;
            float angle = Calculator.Lerp(-AngleRange, AngleRange, normalized) * MathF.PI/180;
            // Starts 12 units forward, spread along a 32-unit line across the facing.
            PositionComponent projectilePosition = new(position + Vector2.Lerp(-perpendicular * 16, perpendicular * 16, normalized) + direction * 12);

            SkillServices.ShootProjecile(
                World,
                KnifePrefab,
                projectilePosition.ToVector2(),
                Entity.GetFaction().Faction,
                Entity.GetOwner().Owner,
                DirectionHelper.ToVector(facing.Direction).Rotate(angle));

            yield return Wait.ForMs(KnifeInterval);
        }

        // If KnivesCount is zero or less, nothing is shot and the entity is removed at once.
        Entity.Destroy();
    }
}
