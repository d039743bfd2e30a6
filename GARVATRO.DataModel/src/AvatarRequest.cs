/*
 * Bundles one avatar image request: user ID, requested width and height, filename and AvatarImage
 * callback.
 */
namespace GARVATRO.DataModel
{
    internal class AvatarRequest
    {
        public object Obj;
        public int UserID;

        // image size
        public int Width;
        public int Height;

        public AvatarImage Callback;
        public string Filename;
    }
}
