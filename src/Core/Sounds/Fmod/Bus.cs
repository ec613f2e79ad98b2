/*
 * Wraps an FMOD Studio bus so callers read and set volume and mute through properties. Path and
 * GUID are fetched from FMOD on first access and cached in the wrapper after that. BusComparer
 * treats two wrappers as equal when their GUIDs match, so separate wrappers of one bus can key the
 * same dictionary or set entry.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FMOD.Studio;
using GUID = FMOD.GUID;

namespace Road.Core.Sounds.Fmod;

public class Bus : System.IDisposable
{
    private readonly global::FMOD.Studio.Bus _bus;
    private string? _path;
    private GUID? _id;

    public Bus(global::FMOD.Studio.Bus bus)
    {
        _bus = bus;
    }

    public float Volume
    {
        get
        {
            _bus.GetVolume(out var value);
            return value;
        }
        set => _bus.SetVolume(value);
    }

    public bool Muted
    {
        get
        {
            _bus.GetMute(out var value);
            return value;
        }
        set => _bus.SetMute(value);
    }
    /// <summary>
    /// The second out value of GetVolume is FMOD's final volume, which can differ from the value
    /// set through Volume.
    /// </summary>
    public float CurrentVolume
    {
        get
        {
            _bus.GetVolume(out _, out var value);
            return value;
        }
    }

    public Murder.Core.Sounds.SoundEventId Id => Guid.ToSoundId().WithPath(Path);
    public string Path
    {
        get
        {
            // The path is fetched once; later reads return the cached string without calling into
            // FMOD.
            if (_path == null)
            {
                _bus.GetPath(out var path);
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
                _bus.GetID(out var id);
                _id = id;
            }
            return _id.Value;
        }
    }

    public void Dispose()
    {
    }
}

public class BusComparer : IEqualityComparer<Bus>
{
    public static readonly BusComparer Default = new();
    public bool Equals(Bus? x, Bus? y)
    {
        if (x == null || y == null)
        {
            // Two nulls are equal; a null against a non-null wrapper is not.
            return x == null && y == null;
        }
        return x.Guid.Equals(y.Guid);
    }

    public int GetHashCode([DisallowNull] Bus b)
    {
        return b.Guid.GetHashCode();
    }
}
