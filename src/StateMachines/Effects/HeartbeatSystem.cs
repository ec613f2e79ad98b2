/*
 * Renders a heartbeat effect while the save holds a positive added time for the Dissociate buff.
 * Every 2.5 seconds it vibrates the controller and pulses the camera zoom. Each frame it also sets
 * the render glitch amount, and all of these scale with a strength that eases down over a
 * 45-second window from that time.
 */
using System;
using Murder.Core.Graphics;
using Murder.Assets.Graphics;
using Murder.Components.Graphics;
using Bang.Components;
using Bang.Systems;
using Bang.Entities;
using Bang.Contexts;
using Murder;
using Murder.Services;
using Road.Components.Effects;
using Murder.Components;
using Road.Core;
using Road.Assets;
using Road.Services;
using Murder.Utilities;

namespace Road.StateMachines.Effects;

[Filter(ContextAccessorFilter.None)]
public class HeartbeatSystem: IMurderRenderSystem<RoadRenderContext>
{
    private const float HeartbeatDuration = 2.5f;

    private float _lastHeartbeat;

    public void Draw(RoadRenderContext render, Context context)
    {
        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();

        float addedAt = save.GetTimeSinceAdded(library.Buffs.Dissociate.Guid);
        if(addedAt <= 0)
        {
            return;
        }

        float addedDiff = Game.Now - addedAt;
        // Strength scales vibration and zoom: at a strength of 0.5 the zoom peaks at 1.01 and the
        // vibration is 0.1.
        float strength = 1.0f - Calculator.ClampTime(addedDiff, 45).CubeOut();
        if(strength >= 1.0f)
        {
            // Buff wore off
            return;
        }

        float lastHeartbeatDiff = Game.Now - _lastHeartbeat;
        if (lastHeartbeatDiff > HeartbeatDuration)
        {
            _lastHeartbeat = Game.Now;

            HapticsServices.Vibrate(0.2f * strength, .5f, .5f);
            RoadEffectServices.StartZoom(context.World, 1.0f, 1.0f + 0.02f * strength, 0.6f);
        }

        // Trigger glitch
        float ts = (lastHeartbeatDiff).ClampTime(0.5f);
        // The glitch fades over the half second after a beat, from 0.2 times strength toward zero.
        render.Glitch = 0.2f * (1 - ts).CubeInOut() * strength;
    }
}
