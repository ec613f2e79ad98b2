using Bang.Entities;
using Murder.Components;
using Murder.Utilities;

namespace Road.StateMachines.Skills
{
    public partial class RicochetBullet
    {
        /// <summary>
        /// Shows the impact effect at the hit location, as the first shot does.
        /// </summary>
        private void CreateHit(FacingComponent facing)
        {
            if (_onHitPrefab is null || _hitLocation is not { } location)
            {
                return;
            }

            Entity vfx = _onHitPrefab.CreateAndFetch(World);
            vfx.SetGlobalPosition(location);
            vfx.SetFacing(facing);
        }
    }
}
