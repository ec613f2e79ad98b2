namespace Road.Core;

/// <summary>
/// A disk whose sound a cutscene triggers (<see cref="Road.Services.DiskSoundServices"/>).
/// </summary>
public enum DiskKind
{
    Disk4
}
