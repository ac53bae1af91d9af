/*
 * Checks the effect as the editor sees it: its menu entry, the about-information reached through
 * the class attribute, the settings dialog's labels, ranges and defaults, and what rendering
 * produces. The Render helper drives the effect in the editor's order: a token over the effect's
 * own property collection, then the settings, then SetRenderInfo with a fresh destination, then
 * Render over all rectangles at once. The two rendering tests build tiny greyscale surfaces and
 * compare single output pixels against expected band colours. Alpha is always 100 in the source,
 * so the tests can check that it comes through unchanged.
 */
using System;
using System.Drawing;
using System.Linq;
using EarthsGreysEffect;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Xunit;
using Names = EarthsGreysEffect.EarthsGreysEffectPlugin.PropertyNames;
using Options = EarthsGreysEffect.EarthsGreysEffectPlugin.Amount9Options;

public class EffectTests
{
    /// <summary>
    /// Expected outputs for the lightest and the darkest band of the default palette at source
    /// alpha 100, used wherever a pixel should land in an end band.
    /// </summary>
    static readonly ColorBgra EarthWhite = ColorBgra.FromBgra(186, 255, 246, 100);
    static readonly ColorBgra EarthBlack = ColorBgra.FromBgra(10, 20, 20, 100);

    // Renders src as the editor does: a token from the effect's own collection, the settings, SetRenderInfo, Render.
    static Surface Render(Surface src, Rectangle[] rois, int radius, Options palette)
    {
        EarthsGreysEffectPlugin effect = new EarthsGreysEffectPlugin();
        PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(effect.CreatePropertyCollection());
        // Unlike the command line, the palette is set with the enum value itself, not with an
        // index into the choices.
        token.SetPropertyValue(Names.Amount1, radius);
        token.SetPropertyValue(Names.Amount9, palette);
        Surface dst = new Surface(src.Width, src.Height);
        effect.SetRenderInfo(token, new RenderArgs(dst), new RenderArgs(src));
        // One call with startIndex 0 and length covering every rectangle, unlike the example
        // program, which renders one strip per call.
        effect.Render(rois, 0, rois.Length);
        return dst;
    }

    [Fact]
    public void MenuEntry()
    {
        EarthsGreysEffectPlugin effect = new EarthsGreysEffectPlugin();
        Assert.Equal("EarthsnGreys", effect.Name);
        Assert.Equal(new Size(16, 16), effect.Image.Size);
        Assert.Equal(SubmenuNames.Color, effect.SubMenuName);
        Assert.Equal(EffectFlags.Configurable, effect.EffectFlags);
    }

    [Fact]
    public void AboutInformation()
    {
        PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(EarthsGreysEffectPlugin), typeof(PluginSupportInfoAttribute));
        IPluginSupportInfo about = (IPluginSupportInfo)Activator.CreateInstance(attribute.PluginSupportInfoProvider);
        Assert.Equal("Alex Brushwood", about.Author);
        Assert.Equal("Copyright © 2014 Alex Brushwood", about.Copyright);
        Assert.Equal("Earths&Greys", about.DisplayName);
        Assert.Equal(new Version(1, 0, 0, 0), about.Version);
        Assert.Equal("http://www.getpaint.net/redirect/plugins.html", about.WebsiteUri.ToString());
    }

    [Fact]
    public void SettingsDialog()
    {
        EarthsGreysEffectPlugin effect = new EarthsGreysEffectPlugin();
        PropertyCollection props = effect.CreatePropertyCollection();
        ControlInfo configUI = effect.CreateConfigUI(props);
        Func<Property, object> label = p => configUI.FindControlForPropertyName(p.Name).ControlProperties[ControlInfoPropertyNames.DisplayName];

        Int32Property[] numbers = props.OfType<Int32Property>().ToArray();
        // The eight numeric settings come first and in this order; the palette is the only list
        // setting and is checked separately below.
        Assert.Equal(new[] { "Amount1", "Amount2", "Amount3", "Amount4", "Amount5", "Amount6", "Amount7", "Amount8" }, numbers.Select(p => p.Name));
        Assert.Equal(new object[] { "blur radius", "threshold 1 (whitest above)", "threshold 2", "threshold 3", "threshold 4 (midtone)", "threshold 5", "threshold 6", "threshold 7 (blackest below)" }, numbers.Select(label));
        // Amount1 is the blur radius (0 to 100, default 5); the threshold defaults fall by 30 from
        // 220 to 40, so each lies below the one before it.
        Assert.Equal(new[] { "0-100:5", "0-255:220", "0-255:190", "0-255:160", "0-255:130", "0-255:100", "0-255:70", "0-255:40" }, numbers.Select(p => $"{p.MinValue}-{p.MaxValue}:{p.Value}"));

        StaticListChoiceProperty palette = (StaticListChoiceProperty)props[Names.Amount9];
        Assert.Equal("colour palette", label(palette));
        // The default palette is the first option, which the dialog labels "earth colours".
        Assert.Equal(Options.Amount9Option1, palette.Value);
        Assert.Equal(
            new[] { "earth colours", "close tone greys", "full range greys", "warm to cool neutrals", "YORMBCG toned rainbow", "YORMBCG straight rainbow", "YORMBCG flat toned rainbow", "reverse clashing rainbow" },
            palette.ValueChoices.Select(choice => configUI.FindControlForPropertyName(Names.Amount9).ValueDisplayNames[choice]));

        // The title is compared exactly, inner spaces included.
        Assert.Equal("Earths and Greys                 July 2014   Alex Brushwood", effect.CreateWindowProperties()[ControlInfoPropertyNames.WindowTitle].Value);
    }

    [Fact]
    public void RenderBlursAcrossRectanglesThenColoursEachBandKeepingAlpha()
    {
        // White on the left, black on the right; the two rectangles meet at the edge.
        Surface src = new Surface(8, 2);
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 8; x++)
            {
                byte v = x < 4 ? (byte)255 : (byte)0;
                src[x, y] = ColorBgra.FromBgra(v, v, v, 100);
            }
        }

        // Radius 2 across two 4-wide rectangles that meet between columns 3 and 4.
        Surface dst = Render(src, new[] { new Rectangle(0, 0, 4, 2), new Rectangle(4, 0, 4, 2) }, 2, Options.Amount9Option1);

        // Column 0 is more than two columns from the white/black edge, so its blur should see only
        // white and land in the top band; column 7 likewise sees only black.
        Assert.Equal(EarthWhite, dst[0, 1]);
        Assert.Equal(EarthBlack, dst[7, 0]);
        // Next to the edge the blur reads across it, into the other rectangle, giving a middle band.
        foreach (ColorBgra edge in new[] { dst[3, 0], dst[4, 1] })
        {
            Assert.NotEqual(EarthWhite, edge);
            Assert.NotEqual(EarthBlack, edge);
            // Even the middle band keeps the source alpha of 100.
            Assert.Equal(100, edge.A);
        }
    }

    [Fact]
    public void ThresholdsBelongToTheBandAboveThem()
    {
        // 220 and 40 are the defaults of the first and last thresholds, so each pair straddles one
        // of them by a single grey level.
        int[] greys = { 220, 219, 40, 39 };
        Surface src = new Surface(greys.Length, 1);
        for (int x = 0; x < greys.Length; x++)
        {
            src[x, 0] = ColorBgra.FromBgra((byte)greys[x], (byte)greys[x], (byte)greys[x], 100);
        }

        // Radius 0 leaves each grey as it is, so only the thresholds decide the bands.
        Surface dst = Render(src, new[] { new Rectangle(0, 0, greys.Length, 1) }, 0, Options.Amount9Option1);

        // 220 equals threshold 1 and still counts as whitest, so a value on a threshold belongs to
        // the band above it.
        Assert.Equal(EarthWhite, dst[0, 0]);
        // 219 falls just under threshold 1, so it drops into the next band down.
        Assert.Equal(ColorBgra.FromBgra(130, 220, 240, 100), dst[1, 0]);
        Assert.Equal(ColorBgra.FromBgra(10, 40, 70, 100), dst[2, 0]);
        // 39 is under threshold 7 and lands in the blackest band, while 40 just above stays one
        // band higher.
        Assert.Equal(EarthBlack, dst[3, 0]);
    }
}
