/*
 * Wraps an FMOD Studio VCA with a volume property, plus a path and GUID read from FMOD on first
 * access and cached afterwards. VcaComparer makes two wrappers equal when their GUIDs match.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FMOD.Studio;
using GUID = FMOD.GUID;

namespace Road.Core.Sounds.Fmod;

public class Vca : System.IDisposable
{
    private readonly global::FMOD.Studio.VCA _vca;
    private string? _path;
    private GUID? _id;

    public Vca(global::FMOD.Studio.VCA vca)
    {
        _vca = vca;
    }

    public float Volume
    {
        get
        {
            _vca.GetVolume(out var value);
            return value;
        }
        set => _vca.SetVolume(value);
    }

    /// <summary>
    /// Id combines the GUID and path, so its first read may call into FMOD twice.
    /// </summary>
    public Murder.Core.Sounds.SoundEventId Id => Guid.ToSoundId().WithPath(Path);
    public string Path
    {
        get
        {
            if (_path == null)
            {
                _vca.GetPath(out var path);
                _path = path;
            }
            return _path;
        }
    }

    public GUID Guid
    {
        get
        {
            // A null _id means not fetched yet; once set, later reads skip GetID.
            if (_id == null)
            {
                _vca.GetID(out var id);
                _id = id;
            }
            return _id.Value;
        }
    }

    public void Dispose()
    {
    }
}

public class VcaComparer : IEqualityComparer<Vca>
{
    public static readonly VcaComparer Default = new();
    public bool Equals(Vca? x, Vca? y)
    {
        if (x == null || y == null)
        {
            // Two nulls are equal; a null against a non-null wrapper is not.
            return x == null && y == null;
        }
        return x.Guid.Equals(y.Guid);
    }

    public int GetHashCode([DisallowNull] Vca b)
    {
        // Hashing on the GUID keeps it consistent with Equals, so wrappers of the same VCA land in
        // the same bucket.
        return b.Guid.GetHashCode();
    }
}
