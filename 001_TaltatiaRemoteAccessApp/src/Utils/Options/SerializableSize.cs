/*
 * A width and height pair of doubles with settable properties; the constructor assigns both.
 */
namespace Taltatia.RemoteAccess.App.Utils.Options
{
    public struct SerializableSize
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public SerializableSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}
