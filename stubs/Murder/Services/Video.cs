// Stand-in for the engine's video player (Murder.Media.MurderVideoPlayer), written from this game's calls.
// There is no video device: a video is done as soon as it is played.
using Murder.Core.Geometry;
using Murder.Core.Graphics;

namespace Murder.Media;

public class MurderVideoPlayer
{
    public readonly string Path;
    public Point FinalSize { get; private set; }
    public float? FadeStart { get; set; }
    public Color FadeColor { get; set; }
    public bool Started { get; private set; }
    public bool IsDone { get; private set; }

    public MurderVideoPlayer(RenderContext render, string path, Point finalSize)
    {
        Path = path;
        FinalSize = finalSize;
    }

    public void Play()
    {
        Started = true;
        IsDone = true;
    }

    public void OnDraw(Point size) => FinalSize = size;

    public void StopAndDispose() => IsDone = true;
}
