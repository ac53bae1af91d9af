// A stand-in for the image editor's plug-in API: the effect base class that the editor drives, and the Gaussian blur that the effect runs.
using System;
using System.Drawing;
using System.Linq;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    [Flags]
    public enum EffectFlags
    {
        Configurable = 1
    }

    public static class SubmenuNames
    {
        public const string Color = "Color";
    }

    public class PropertyBasedEffectConfigToken
    {
        private readonly PropertyCollection properties;

        public PropertyBasedEffectConfigToken(PropertyCollection props)
        {
            properties = props;
        }

        public Property GetProperty(object propertyName)
        {
            return properties[propertyName];
        }

        public T GetProperty<T>(object propertyName) where T : Property
        {
            return (T)properties[propertyName];
        }

        public void SetPropertyValue(object propertyName, object newValue)
        {
            properties[propertyName].Value = newValue;
        }
    }

    public abstract class PropertyBasedEffect
    {
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            Name = name;
            Image = image;
            SubMenuName = subMenuName;
            EffectFlags = flags;
        }

        public string Name { get; }

        public Image Image { get; }

        public string SubMenuName { get; }

        public EffectFlags EffectFlags { get; }

        public RenderArgs DstArgs { get; private set; }

        public RenderArgs SrcArgs { get; private set; }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        /// <summary>What the editor's dialog is built from: the effect's own description of its fields.</summary>
        public ControlInfo CreateConfigUI(PropertyCollection props)
        {
            return OnCreateConfigUI(props);
        }

        /// <summary>The dialog window's properties, WindowTitle at first the effect's name, as the effect leaves them.</summary>
        public PropertyCollection CreateWindowProperties()
        {
            PropertyCollection props = new PropertyCollection(new[] { new Property(ControlInfoPropertyNames.WindowTitle, Name) });
            OnCustomizeConfigUIWindowProperties(props);
            return props;
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        public void Render(Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected virtual ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            return CreateDefaultConfigUI(props);
        }

        protected static ControlInfo CreateDefaultConfigUI(PropertyCollection props)
        {
            return new ControlInfo(props);
        }

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);
    }

    public class GaussianBlurEffect : PropertyBasedEffect
    {
        private int radius;

        public enum PropertyNames
        {
            Radius
        }

        /// <summary>
        /// The menu image is null in this stub, whereas the editor's own Gaussian Blur carries an
        /// icon.
        /// </summary>
        public GaussianBlurEffect()
            : base("Gaussian Blur", null, "Blurs", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new[] { new Int32Property(PropertyNames.Radius, 2, 0, 200) });
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            radius = newToken.GetProperty<Int32Property>(PropertyNames.Radius).Value;
        }

        /// <summary>
        /// Each pixel of each rectangle of dst becomes the Gaussian-weighted mean of the src pixels
        /// within radius, in two passes (across, then down). Src is read beyond the rectangle,
        /// clamped at the image's edge, so rectangles rendered apart join without seams.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface src = SrcArgs.Surface;
            Surface dst = DstArgs.Surface;
            double sigma = Math.Max(radius, 1) / 3.0;
            double[] weights = new double[2 * radius + 1];
            for (int k = -radius; k <= radius; k++)
            {
                weights[k + radius] = Math.Exp(-k * k / (2 * sigma * sigma));
            }
            double total = weights.Sum();
            for (int k = 0; k < weights.Length; k++)
            {
                weights[k] /= total;
            }

            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle rect = rois[i];
                // Row r of across holds the row rect.Top - radius + r blurred across, for the rect's columns.
                double[,,] across = new double[rect.Height + 2 * radius, rect.Width, 4];
                for (int r = 0; r < rect.Height + 2 * radius; r++)
                {
                    int y = Clamp(rect.Top - radius + r, src.Height);
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        for (int k = -radius; k <= radius; k++)
                        {
                            Add(across, r, x - rect.Left, src[Clamp(x + k, src.Width), y], weights[k + radius]);
                        }
                    }
                }

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        double[] sum = new double[4];
                        for (int k = -radius; k <= radius; k++)
                        {
                            for (int c = 0; c < 4; c++)
                            {
                                sum[c] += weights[k + radius] * across[y - rect.Top + radius + k, x - rect.Left, c];
                            }
                        }
                        dst[x, y] = ColorBgra.FromBgra(
                            (byte)Math.Round(sum[0]), (byte)Math.Round(sum[1]), (byte)Math.Round(sum[2]), (byte)Math.Round(sum[3]));
                    }
                }
            }
        }

        private static int Clamp(int coordinate, int size)
        {
            return Math.Max(0, Math.Min(size - 1, coordinate));
        }

        private static void Add(double[,,] sums, int row, int column, ColorBgra color, double weight)
        {
            sums[row, column, 0] += weight * color.B;
            sums[row, column, 1] += weight * color.G;
            sums[row, column, 2] += weight * color.R;
            sums[row, column, 3] += weight * color.A;
        }
    }
}
