/*
 * Wraps an FMOD Studio event instance and turns each FMOD call into a bool. Each call returns true
 * when FMOD answers OK and false for any other result, so callers check success without handling
 * FMOD result codes. Pause and Resume first read the paused state and only act when it would
 * change. Dispose hands the instance back to FMOD through Release.
 */
using System;
using System.Linq;
using Murder.Core.Sounds;
using FMOD.Studio;

namespace Road.Core.Sounds.Fmod;

public class EventInstance : IDisposable
{
    private readonly global::FMOD.Studio.EventInstance _instance;

    public EventInstance(global::FMOD.Studio.EventInstance instance)
    {
        _instance = instance;
    }

    public bool Start()
    {
        if (_instance.Start() != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public bool Stop(bool isFadeOut)
    {
        // isFadeOut true picks ALLOWFADEOUT, letting the event fade out as authored; false stops
        // it at once with IMMEDIATE.
        if (_instance.Stop(isFadeOut ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public bool SetParameterValue(string name, float value, bool ignoreSeekSpeed = false)
    {
        if (_instance.SetParameterByName(name, value, ignoreSeekSpeed) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }
    public bool SetParameterValue(PARAMETER_ID id, float value, bool ignoreSeekSpeed = false)
    {
        if (_instance.SetParameterByID(id, value, ignoreSeekSpeed) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }
    public bool SetParameterValues(bool ignoreSeekSpeed, params (PARAMETER_ID, float)[] parameters)
    {
        // The tuples are split into two parallel arrays of equal length and order, as
        // SetParametersByIDs expects; an empty params list passes a count of 0.
        var ids = parameters.Select(i => i.Item1).ToArray();
        var values = parameters.Select(i => i.Item2).ToArray();
        if (_instance.SetParametersByIDs(ids, values, values.Length, ignoreSeekSpeed) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public bool Set3DAttributes(SoundSpatialAttributes attributes)
    {
        if (_instance.Set3DAttributes(attributes.ToFmodAttributes()) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public bool SetVolume(float volume)
    {
        if (_instance.SetVolume(volume) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public bool Resume()
    {
        // Returns false without calling SetPaused when the paused state can't be read or the
        // instance isn't paused, so false can also mean there was nothing to resume.
        if (_instance.GetPaused(out var isPaused) != FMOD.RESULT.OK || !isPaused)
        {
            return false;
        }
        if (_instance.SetPaused(false) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public bool Pause()
    {
        // Mirror of Resume: on a running instance, a first Pause returns true and a second returns
        // false, since it is already paused.
        if (_instance.GetPaused(out var isPaused) != FMOD.RESULT.OK || isPaused)
        {
            return false;
        }
        if (_instance.SetPaused(true) != FMOD.RESULT.OK)
        {
            return false;
        }

        return true;
    }

    public void Dispose()
    {
        // Release frees the FMOD instance; if it is still playing, FMOD destroys it once it stops.
        _instance.Release();
    }
}
