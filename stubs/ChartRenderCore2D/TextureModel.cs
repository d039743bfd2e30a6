// Stand-in for the 2D render core the DX chart is built on: a texture given as an image stream.
using System.IO;

namespace PELLERIX.Chart.DX
{
    public sealed class TextureModel
    {
        public TextureModel(Stream stream)
        {
            CompressedStream = stream;
            IsCompressed = stream != null;
        }

        public bool IsCompressed { get; private set; }
        public Stream CompressedStream { get; private set; }
    }
}
