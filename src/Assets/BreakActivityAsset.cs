/*
 * Editor-authored data for a break activity: icon, localized name and description, category,
 * flags, player effect, required item stacks, an optional NPC job duration and other requirements.
 * It can run in the morning and afternoon unless changed. It holds only data and defines no
 * behavior.
 */
using Bang;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Core;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Assets;

public class BreakActivityAsset : GameAsset
{
    public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(0.73f, 0.45f, 0.40f, 1f);
    public override string EditorFolder => "#\uF494BreakActivities";
    public readonly Portrait SmallIcon = new Portrait();

    public readonly LocalizedString? LocalizedActivityName;
    public readonly LocalizedString? LocalizedDescription;
    public readonly Inventory.OtherRequirements? OtherRequirements;
    public readonly TimeSlotFlags AvailableAtTime = TimeSlotFlags.Morning | TimeSlotFlags.Afternoon;
    public readonly BreakActivityCategory Category;
    public readonly BreakActivityFlags Flags;
    public readonly PlayerEffect? Effect;
    public readonly ImmutableArray<Core.Inventory.ItemStack> Requirements = [];
    public readonly Murder.Core.Smart.SmartInt? NpcJobDuration;
}
