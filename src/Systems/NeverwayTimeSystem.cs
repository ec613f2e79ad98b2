/*
 * At startup, puts the save into Neverway time; the system matches no entities.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Systems;
using Road;
using Road.Services;

namespace Road.Systems;

[Filter(ContextAccessorFilter.None)]
public class NeverwayTimeSystem : IStartupSystem
{
    #region Lifecycle
    public void Start(Context context)
    {
        SaveServices.GetOrCreateSave().IntoNeverwayTime();
    }
    #endregion
}
