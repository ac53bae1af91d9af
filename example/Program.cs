// Does the image editor's part for the effect: shows its menu entry, about-information and
// settings dialog, takes settings from the command line and renders an image file into another.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using EarthsGreysEffect;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

static class Program
{
    /// <summary>
    /// Returns 2 when the input or output name is missing, 1 on the first setting that cannot be
    /// applied, and 0 after writing the output; an input file that cannot be loaded is not caught,
    /// so its exception ends the run.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example.exe INPUT.png OUTPUT.png [Name=value ...]");
            return 2;
        }

        EarthsGreysEffectPlugin effect = new EarthsGreysEffectPlugin();
        Console.WriteLine($"Menu: {effect.SubMenuName} > {effect.Name} (icon {effect.Image.Width}x{effect.Image.Height})");

        // The about-information is reached through the attribute on the effect class, which names
        // a provider type that is then built with its parameterless constructor.
        PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(EarthsGreysEffectPlugin), typeof(PluginSupportInfoAttribute));
        IPluginSupportInfo about = (IPluginSupportInfo)Activator.CreateInstance(attribute.PluginSupportInfoProvider);
        Console.WriteLine($"About: {about.DisplayName} {about.Version}, {about.Author}, {about.Copyright}, {about.WebsiteUri}");

        PropertyCollection props = effect.CreatePropertyCollection();
        // The dialog description is built from the same collection, so each property's control is
        // found by that property's name.
        ControlInfo configUI = effect.CreateConfigUI(props);
        Console.WriteLine($"Dialog: {attribute.DisplayName}, window title \"{effect.CreateWindowProperties()[ControlInfoPropertyNames.WindowTitle].Value}\"");
        foreach (Property property in props)
        {
            PropertyControlInfo control = configUI.FindControlForPropertyName(property.Name);
            string label = (string)control.ControlProperties[ControlInfoPropertyNames.DisplayName];
            if (property is Int32Property number)
            {
                Console.WriteLine($"  {property.Name}: {label}, {number.MinValue} to {number.MaxValue}, default {property.DefaultValue}");
            }
            else if (property is StaticListChoiceProperty list)
            {
                // Display names are keyed by the choice objects themselves, so each choice is
                // looked up in the control's map in list order.
                string[] names = list.ValueChoices.Select(choice => control.ValueDisplayNames[choice]).ToArray();
                // The printed indices are the ones the command line takes: a list of eight choices
                // prints 0 to 7, and the default is shown as its index, not its value.
                Console.WriteLine($"  {property.Name}: {label}, 0 to {names.Length - 1}: {string.Join(", ", names)}; default {Array.IndexOf(list.ValueChoices, property.DefaultValue)}");
            }
        }

        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(props);
        // Settings are applied after the listing and in argument order, so a later setting for the
        // same name overwrites an earlier one.
        foreach (string setting in args.Skip(2))
        {
            try
            {
                // Splitting stops at the first '=': "Amount1=7" gives Amount1 and 7, "Amount1=7=8"
                // leaves "7=8", which fails to parse, and "Amount1" alone has no second part, so
                // parts[1] throws IndexOutOfRangeException.
                string[] parts = setting.Split(new[] { '=' }, 2);
                int value = int.Parse(parts[1]);
                // For a list, the number is an index into its choices, so Amount9=2 picks the
                // third; an index past the end throws IndexOutOfRangeException.
                if (token.GetProperty(parts[0]) is StaticListChoiceProperty list)
                {
                    token.SetPropertyValue(parts[0], list.ValueChoices[value]);
                }
                else
                {
                    // Other properties take the number as it stands; a rejected name or value is
                    // expected to surface as one of the exceptions filtered below.
                    token.SetPropertyValue(parts[0], value);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is System.Collections.Generic.KeyNotFoundException)
            {
                // Only the first line of the message is printed, dropping the parameter-name line
                // that ArgumentException messages can add.
                Console.Error.WriteLine($"{setting}: {e.Message.Split('\n')[0]}");
                return 1;
            }
        }

        Surface src;
        using (Bitmap input = new Bitmap(args[0]))
        {
            src = new Surface(input.Width, input.Height);
            for (int y = 0; y < input.Height; y++)
            {
                for (int x = 0; x < input.Width; x++)
                {
                    Color c = input.GetPixel(x, y);
                    // Channels are copied one by one from Color's ARGB into the surface's BGRA
                    // order.
                    src[x, y] = ColorBgra.FromBgra(c.B, c.G, c.R, c.A);
                }
            }
        }

        Surface dst = new Surface(src.Width, src.Height);
        // SetRenderInfo has to come first: it hands the effect the settings and both surfaces that
        // Render reads.
        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
        // The editor hands the image out in rectangles: here, four horizontal strips, one call each.
        int stripHeight = (src.Height + 3) / 4;
        // The count is the height divided by the strip height, rounded up, and it can be under
        // four: height 10 gives strips of 3, 3, 3 and 1, but height 5 gives strips of 2, 2 and 1.
        Rectangle[] rois = Enumerable.Range(0, (src.Height + stripHeight - 1) / stripHeight)
            .Select(i => new Rectangle(0, i * stripHeight, src.Width, Math.Min(stripHeight, src.Height - i * stripHeight)))
            .ToArray();
        for (int i = 0; i < rois.Length; i++)
        {
            // The whole array is passed each time and startIndex picks the strip, so each call
            // renders exactly one rectangle.
            effect.Render(rois, i, 1);
        }

        using (Bitmap output = new Bitmap(dst.Width, dst.Height, PixelFormat.Format32bppArgb))
        {
            for (int y = 0; y < dst.Height; y++)
            {
                for (int x = 0; x < dst.Width; x++)
                {
                    ColorBgra c = dst[x, y];
                    // Channels go back into ARGB order, and the bitmap is 32-bit ARGB, so alpha
                    // survives into the file.
                    output.SetPixel(x, y, Color.FromArgb(c.A, c.R, c.G, c.B));
                }
            }
            // Saved as PNG whatever extension the output name has.
            output.Save(args[1], ImageFormat.Png);
        }
        Console.WriteLine($"Rendered {args[0]} into {args[1]} in {rois.Length} strips");
        return 0;
    }
}
