using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Services;
using Murder.Utilities;

namespace Road.StateMachines;

public partial class ShadowMonsterSpawner
{
    /// <summary>
    /// Creates a shadow where the spawner stands, unless the spawn limit has been reached, and goes
    /// back to waiting for the rule.
    /// </summary>
    private IEnumerator<Wait> Spawn()
    {
        bool underLimit = _spawnLimit is not int limit || _spawned < limit;
        if (underLimit && _shadow.TryAsset is PrefabAsset prefab)
        {
            Entity shadow = prefab.CreateAndFetch(World);
            shadow.SetGlobalPosition(Entity.GetGlobalPosition());
            _spawned++;
        }

        yield return GoTo(WaitForRule);
    }
}
