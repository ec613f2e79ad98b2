/*
 * Before each frame is drawn, positions the camera so the centre of its view matches the centre of
 * the computer screen area defined by ComputerStateMachine.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Core;
using Murder.Core.Graphics;
using Road.StateMachines;

namespace Road.Systems;

[Filter(ContextAccessorFilter.None)]
public class CenterCameraOnComputerSystem : IMonoPreRenderSystem
{
    public void BeforeDraw(Context context)
    {
        Camera2D camera = ((MonoWorld)context.World).Camera;
        camera.Position = ComputerStateMachine.SCREEN_POSITION + ComputerStateMachine.SCREEN_SIZE / 2f - camera.Size / 2f;
    }
}
