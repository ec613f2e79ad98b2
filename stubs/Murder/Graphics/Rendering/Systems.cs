// Stand-in for the engine's render system interfaces, masks and shared graphics resources, written from this game's calls.
using System.Numerics;
using Bang.Contexts;
using Bang.Systems;
using Microsoft.Xna.Framework.Graphics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using XnaRectangle = Microsoft.Xna.Framework.Rectangle;

namespace Murder.Core.Graphics
{
    /// <summary>A system that draws into a render context; the game loop calls it once a frame.</summary>
    public interface IMurderRenderSystem : IRenderSystem
    {
        void Draw(RenderContext render, Context context);
    }

    /// <summary>A system that draws into the game's own kind of render context.</summary>
    public interface IMurderRenderSystem<T> : IRenderSystem where T : RenderContext
    {
        void Draw(T render, Context context);
    }

    /// <summary>Told before the frame's render systems draw.</summary>
    public interface IMonoPreRenderSystem : IRenderSystem
    {
        void BeforeDraw(Context context);
    }

    public static class SharedResources
    {
        private static Texture2D? _pixel;

        /// <summary>A 1x1 texture of <paramref name="color"/>; null when there is no graphics device.</summary>
        public static Texture2D? CreatePixel(Color color)
        {
            if ((GraphicsDevice)Game.GraphicsDevice is not GraphicsDevice device) return null;
            var texture = new Texture2D(device, 1, 1);
            texture.SetData(new[] { (Microsoft.Xna.Framework.Color)color });
            return texture;
        }

        public static Texture2D? GetOrCreatePixel() => _pixel ??= CreatePixel(Color.White);
    }
}

namespace Murder.Core
{
    /// <summary>
    /// An off-screen canvas that is drawn into and then drawn as one texture. Headless: the canvas has no
    /// texture and what is drawn into it is dropped.
    /// </summary>
    public class Mask2D : IDisposable
    {
        private readonly Batch2D _batch = new("Mask", null, isDynamic: true, null, BatchMode.DrawOrder, null);

        public Point Size { get; }
        public Color? Color { get; }
        public RenderTarget2D? RenderTarget { get; }

        public Mask2D(Point size, Color? color = null)
        {
            Size = size;
            Color = color;
            if ((GraphicsDevice)Game.GraphicsDevice is GraphicsDevice device)
                RenderTarget = new RenderTarget2D(device, size.X, size.Y);
        }

        public Mask2D(Vector2 size, Color? color = null) : this(new Point(MathF.Round(size.X), MathF.Round(size.Y)), color) { }
        public Mask2D(int width, int height, Color? color = null) : this(new Point(width, height), color) { }

        /// <summary>
        /// The clear argument is ignored in this stub, so no render target is cleared before the
        /// mask's batch begins.
        /// </summary>
        public Batch2D Begin(bool clear = true)
        {
            _batch.Begin();
            return _batch;
        }

        /// <summary>
        /// All three End overloads only end the mask's own batch and ignore the target, position,
        /// camera and draw info, so nothing reaches the target batch in this stub, unlike the
        /// engine's Mask2D, which draws the canvas into the target batch.
        /// </summary>
        public void End(Batch2D target, Vector2 position) => _batch.End();
        public void End(Batch2D target, Vector2 position, DrawInfo drawInfo) => _batch.End();
        public void End(Batch2D target, Vector2 position, Vector2 camera, DrawInfo drawInfo) => _batch.End();

        public void Dispose() => RenderTarget?.Dispose();
    }
}

namespace Murder.Utilities
{
    /// <summary>Sets effect (shader) parameters; a missing effect or parameter is skipped.</summary>
    public static class ShaderHelper
    {
        private static EffectParameter? Find(Effect? effect, string name) => effect?.Parameters[name];

        public static void SetParameter(this Effect? effect, string name, float value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, int value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, bool value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Microsoft.Xna.Framework.Vector2 value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Microsoft.Xna.Framework.Vector3 value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Microsoft.Xna.Framework.Vector4 value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Microsoft.Xna.Framework.Vector3[] value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Microsoft.Xna.Framework.Matrix value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Texture? value) => Find(effect, name)?.SetValue(value);
        public static void SetParameter(this Effect? effect, string name, Vector2 value) => effect.SetParameter(name, new Microsoft.Xna.Framework.Vector2(value.X, value.Y));
        public static void SetParameter(this Effect? effect, string name, Vector3 value) => effect.SetParameter(name, new Microsoft.Xna.Framework.Vector3(value.X, value.Y, value.Z));
        public static void SetParameter(this Effect? effect, string name, Point value) => effect.SetParameter(name, new Microsoft.Xna.Framework.Vector2(value.X, value.Y));
        public static void SetParameter(this Effect? effect, string name, Color value) => effect.SetParameter(name, new Microsoft.Xna.Framework.Vector4(value.R, value.G, value.B, value.A));

        /// <summary>Like SetParameter; returns whether the effect has that parameter.</summary>
        public static bool TrySetParameter(this Effect? effect, string name, Microsoft.Xna.Framework.Vector2 value)
        {
            if (Find(effect, name) is not EffectParameter p) return false;
            p.SetValue(value);
            return true;
        }

        public static bool TrySetParameter(this Effect? effect, string name, float value)
        {
            if (Find(effect, name) is not EffectParameter p) return false;
            p.SetValue(value);
            return true;
        }

        public static void SetTechnique(this Effect? effect, string name)
        {
            if (effect?.Techniques[name] is EffectTechnique t) effect.CurrentTechnique = t;
        }
    }

    public static class XnaExtensions
    {
        public static Point Size(this XnaRectangle r) => new(r.Width, r.Height);
        public static Point TopLeft(this XnaRectangle r) => new(r.X, r.Y);
    }
}
