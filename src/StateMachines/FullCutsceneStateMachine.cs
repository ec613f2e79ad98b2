using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Text.Json.Serialization;

namespace Road.StateMachines;

[EventMessages(EventMessageAttributeFlags.CheckDisplayOnly, EventMessage.AppearFullCutscene)]
public abstract partial class FullCutsceneStateMachine : StateMachine
{
    [Serialize]
    [ShowInEditor]
    protected CutsceneCameraTween? _cameraTween;
    
    [ShowInEditor]
    [Serialize]
    [GameAssetId<SpriteAsset>]
    protected ImmutableArray<FullCutsceneImageInformation> _images = ImmutableArray<FullCutsceneImageInformation>.Empty;

    [JsonIgnore]
    protected readonly HashSet<FullCutsceneImageShown> _currentlyShowing = new();

    private Dictionary<string, int>? _idToImageIndex;

    /// <summary>
    /// Builds the id lookup lazily; it is rebuilt only after being set to null, as AddCutsceneImage
    /// does.
    /// </summary>
    [MemberNotNull(nameof(_idToImageIndex))]
    private void Initialize()
    {
        if (_idToImageIndex is not null)
        {
            return;
        }
        // create the ids
        _idToImageIndex = new Dictionary<string, int>();
        for (int i = 0; i < _images.Length; ++i)
        {
            var current = _images[i];
            // With a duplicate id the later index wins after the verify, so Show finds only the
            // last image of that id.
            GameLogger.Verify(!_idToImageIndex.ContainsKey(current.Id), $"Duplicate image key on {GetType().Name}.");
            _idToImageIndex[current.Id] = i;
        }
    }

    protected override void OnStart()
    {
        Initialize();
    }

    protected void InitializeOnScreen()
    {
        // The tween is a readonly struct, so a copy with a new start time replaces it; without
        // this the camera would start already elapsed.
        if (_cameraTween is CutsceneCameraTween currentCameraTween)
        {
            // Touch this, we have to update the camera start position
            _cameraTween = currentCameraTween with { CameraStartTime = Game.NowUnscaled };
        }

        Entity.SetCustomDraw(Draw);
        Entity.TryFetchParent()?.SendAnimationEventMessage(EventMessage.AppearFullCutscene);
    }
    
    protected void AddCutsceneImage(int index, FullCutsceneImageInformation info)
    {
        _images = _images.Insert(index, info);
        // Inserting shifts later indices, so the map and any shown entries built from old indices
        // become stale.
        _idToImageIndex = null; // force a recalculation
    }

    protected void End()
    {
        Entity.RemoveCustomDraw();
        Entity.RemoveFullCutsceneShown();
    }

    public override void OnDestroyed()
    {
        if (Game.Instance.ActiveScene?.RenderContext is RoadRenderContext r)
        {
            // turn the palette off
            r.UiCutsPalette = false;
        }
        End();

        base.OnDestroyed();
    }

    /// <summary>
    /// Shows the image with the given name
    /// </summary>
    protected bool Show(string name)
    {
        Initialize();
        if (!_idToImageIndex.TryGetValue(name, out int imageIndex))
        {
            return false;
        }

        // Called without an argument, so the shown value set earlier, such as -50 or 18, may be
        // replaced.
        Entity.SetFullCutsceneShown();
        // Entries are compared by index only, so showing an image already shown keeps its old
        // start time.
        _currentlyShowing.Add(new FullCutsceneImageShown(imageIndex, Game.NowUnscaled));
        return true;
    }

    /// <summary>
    /// Hides the image with the given name.
    /// </summary>
    protected bool Hide(string name)
    {
        Initialize();
        if(!_idToImageIndex.TryGetValue(name, out int imageIndex))
        {
            return false;
        }

        // A new entry with the same index matches the stored one, since equality uses Index alone.
        return _currentlyShowing.Remove(new FullCutsceneImageShown(imageIndex));
    }

    private float _zoomFrom = 1f;
    private float _zoomTo = 1f;
    private float _zoomStart;
    private float _zoomEnd;

    /// <summary>
    /// Zooms in on an specific area to zoom in-out.
    /// </summary>

    public void Zoom(float from, float to, float duration)
    {
        _zoomFrom = from;
        _zoomTo = to;
        _zoomStart = Game.NowUnscaled;
        _zoomEnd = _zoomStart + duration;
    }

    /// <summary>
    /// Returns false if the lookup has not been built, the id is unknown, or the image is not
    /// shown.
    /// </summary>
    protected virtual bool AdvanceAnimation(string id)
    {
        if (_idToImageIndex == null)
        {
            return false;
        }

        if (!_idToImageIndex.TryGetValue(id, out int imageIndex))
        {
            return false;
        }

        // TryGetValue returns the stored instance, so the changes below affect the set's own
        // entry.
        if (!_currentlyShowing.TryGetValue(new FullCutsceneImageShown(imageIndex), out FullCutsceneImageShown? currentImage))
        {
            return false;
        }

        currentImage.ShowingAnimationAt++;
        currentImage.StartTime = Game.NowUnscaled;

        return true;
    }
}

/// <summary>
/// The camera tween between a cutscene.
/// </summary>
public readonly struct CutsceneCameraTween
{
    /// <summary>
    /// When did this camera tween start.
    /// </summary>
    internal readonly float CameraStartTime { get; init; }
    

    /// <summary>
    /// How long does the cutscene camera take to get to it's destination.
    /// </summary>
    public readonly float CameraDuration { get; init; }
    

    /// <summary>
    /// From the top-left corner of the 16x9. Please note this only works on sequential images and cannot go back.
    /// </summary>
    public readonly Vector2 CameraStartPosition { get; init; }

    /// <summary>
    /// Where the camera will stop.
    /// </summary>
    public readonly Vector2 CameraDestination { get; init; }

    /// <summary>
    /// How long in to wait before starting the camera tween.
    /// </summary>
    public readonly float CameraDelay;

    internal Vector2 EvaluateCameraPositionAt(float nowUnscaled)
    {
        // Elapsed time is clamped to 0..CameraDuration, so the camera holds at start during the
        // delay and at the destination after.
        float timeElapsed = Math.Clamp(nowUnscaled - CameraDelay - CameraStartTime, 0, CameraDuration);
        // A zero duration jumps straight to the destination instead of dividing by zero. Example:
        // duration 2, elapsed 1 gives lerp 0.5.
        float lerp = CameraDuration > 0 ? timeElapsed / CameraDuration : 1;
        
        return Vector2.Lerp(CameraStartPosition, CameraDestination, Ease.CubeInOut(lerp));
    }
}

public readonly struct CutsceneImageInformation
{
    public readonly string Id = string.Empty;
    public readonly CutsceneImageKind Kind = CutsceneImageKind.AutomaticallyGoToNext;

    public CutsceneImageInformation()
    {

    }

    public CutsceneImageInformation(string info, CutsceneImageKind kind)
    {
        Id = info;
        Kind = kind;
    }
}

/// <summary>
/// A specific image to render.
/// </summary>
/// <param name="Id">Id used in code when referencing this image</param>
/// <param name="Image">Image information, with the palette</param>
/// <param name="Distance">Parallax distance in relation to the camera</param>
/// <param name="CenterOffset">Center offset when displaying in camera</param>
public readonly struct FullCutsceneImageInformation
{
    [Tooltip("Id used in code when referencing this image")]
    public readonly string Id = string.Empty;
    public readonly Portrait Image = new();

    /// <summary>
    /// Parallax distance in relation to the camera
    /// </summary>
    [Tooltip("Parallax distance in relation to the camera")]
    public readonly float Distance = 0;
    
    /// <summary>
    /// Center offset when displaying in camera
    /// </summary>
    [Tooltip("Center offset when displaying in camera")]
    public readonly Vector2? CenterOffset = null;

    [SpriteBatchReference]
    public readonly bool IsMask = false;

    /// <summary>
    /// List of animating images. This is popuilated after it separates the Import into multiple one.
    /// </summary>
    public readonly ImmutableArray<CutsceneImageInformation>? Animations = null;

    public FullCutsceneImageInformation()
    {

    }

    public FullCutsceneImageInformation(string id, Portrait image, float distance)
    {
        Id = id;
        Image = image;
        Distance = distance;
    }
}

public class FullCutsceneImageShown : IEquatable<FullCutsceneImageShown>
{
    public int Index { get; init; }
    public float StartTime;
    public int ShowingAnimationAt;

    public FullCutsceneImageShown(int index)
    {
        Index = index;
    }

    public FullCutsceneImageShown(int index, float addedTime) : this(index)
    {
        StartTime = addedTime;
    }

    /// <summary>
    /// Compares only Index; it null-forgives both sides, so a null argument throws.
    /// </summary>
    public bool Equals(FullCutsceneImageShown? x, FullCutsceneImageShown? y)
    {
        return x!.Index == y!.Index;
    }

    public override int GetHashCode() => Index.GetHashCode();

    public override bool Equals(object? obj)
    {
        return (obj is FullCutsceneImageShown other) && Equals(other);
    }

    /// <summary>
    /// A null other gives false, since a nullable comparison with null never equals an int.
    /// </summary>
    public bool Equals(FullCutsceneImageShown? other) => Index == other?.Index;
}
