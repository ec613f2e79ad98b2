using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Ui;

[Filter(ContextAccessorFilter.None)]
internal partial class BuffRendererSystem : IMurderRenderSystem
{
    /// <summary>
    /// Kept between frames by the renderer; their use is not in this part of the class.
    /// </summary>
    private float _lastFreeze;
    private float _lastUnfreeze;
}
