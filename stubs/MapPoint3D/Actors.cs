// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D.Steps.Actors): scene actors.
// Update and Render are called by nobody in the stand-in; nothing is drawn.
using System;
using System.Drawing;
using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.Rendering3D.Scene;

namespace Microsoft.MapPoint.Rendering3D.Steps.Actors
{
    public abstract class Actor : IDisposable
    {
        protected Actor() { }
        protected Actor(BindingsSource source) { BindingsSource = source; }

        public BindingsSource BindingsSource { get; }
        public bool Enabled { get; set; } = true;

        public virtual void Update(SceneState sceneState) { }
        public virtual void Render(SceneState sceneState) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>An image at a fixed screen position, turned by Rotation degrees.</summary>
    public class ScreenImageActor : Actor
    {
        public ScreenImageActor(Bitmap bitmap, Point position, Size size, BindingsSource source) : base(source)
        {
            Bitmap = bitmap;
            Position = position;
            Size = size;
        }

        public Bitmap Bitmap { get; }
        public Point Position { get; set; }
        public Size Size { get; set; }
        public double Rotation { get; set; }
    }
}
