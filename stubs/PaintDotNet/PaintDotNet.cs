// A stand-in for the image editor's plug-in API: the core types that the effect calls, written from its calls.
using System;

namespace PaintDotNet
{
    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
        Uri WebsiteUri { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type pluginSupportInfoProvider)
        {
            PluginSupportInfoProvider = pluginSupportInfoProvider;
        }

        public Type PluginSupportInfoProvider { get; }

        public string DisplayName { get; set; }
    }

    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public static ColorBgra FromBgra(byte b, byte g, byte r, byte a)
        {
            return new ColorBgra { B = b, G = g, R = r, A = a };
        }
    }

    public class Surface
    {
        private readonly ColorBgra[] pixels;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new ColorBgra[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public ColorBgra this[int x, int y]
        {
            // Only the combined index is checked here, so an x past the width reads or writes a
            // pixel of the next row; the editor's Surface checks each coordinate and throws when
            // either is out of bounds.
            get { return pixels[y * Width + x]; }
            set { pixels[y * Width + x] = value; }
        }
    }

    public static class Int32Util
    {
        public static byte ClampToByte(int value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }
    }

    public class RenderArgs
    {
        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; }
    }
}
