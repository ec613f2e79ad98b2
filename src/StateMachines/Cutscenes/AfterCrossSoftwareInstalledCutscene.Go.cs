using Bang.StateMachines;
using Road.Services;

namespace Road.StateMachines.Cutscenes;

public partial class AfterCrossSoftwareInstalledCutscene
{
    /// <summary>
    /// The software is installed, so the todo asking to install the disc is done; the cutscene then
    /// records itself as played and finishes.
    /// </summary>
    protected override IEnumerator<Wait> Go()
    {
        ToDoServices.CompleteTodo(World, InstallCD, force: false);
        RecordPlayed = true;

        yield return GoTo(Finish);
    }
}
