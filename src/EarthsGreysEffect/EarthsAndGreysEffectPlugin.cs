/*
 * A Paint.NET colour effect that first Gaussian-blurs each render rectangle from the source into
 * the destination and then posterises the blurred pixels into eight flat colours. The dialog
 * values are collected by OnCreatePropertyCollection and labelled by OnCreateConfigUI.
 * OnSetRenderInfo copies them into the Amount fields before any rendering, and OnRender then reads
 * those fields for each rectangle it passes to Render. Each pixel's mean of R, G and B is compared
 * against seven thresholds to choose one of eight colours from the selected palette. The pixel's
 * alpha is left as the blur produced it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace EarthsGreysEffect
{
    /// <summary>
    /// Supplies the metadata Paint.NET shows for the plugin; the EarthsGreysEffectPlugin attribute
    /// points at this class.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Alex Brushwood";
            }
        }

        public string Copyright
        {
            get
            {
                return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                // Reports the assembly's own version number.
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// Ties the support info above to the effect; the DisplayName given here overrides the name
    /// shown in the config dialog.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Earths&Greys")] // to set Effect name in config dialog

    public class EarthsGreysEffectPlugin : PropertyBasedEffect
    {
        /* plugin properties - access modifiers are needed for PropertyNames enum to be accessible */

        public static string StaticName
        {
            get
            {
                return "EarthsnGreys";
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                // Menu icon taken from the project's embedded resources.
                return EarthsAndGreys.Properties.Resources.earthsngreys;
            }
        }

        //VARIABLES
        private int Amount1 = 5; // blur radius
        /// <summary>
        /// Seven thresholds on the 0 to 255 channel mean, meant to run from high to low; the
        /// defaults 220 down to 40 split the range into eight bands.
        /// </summary>
        private int Amount2 = 220; //threshold 1/ white 
        private int Amount3 = 190; //threshold 2
        private int Amount4 = 160; //threshold 3
        private int Amount5 = 130; //threshold 4/ middle 
        private int Amount6 = 100; //threshold 5
        private int Amount7 = 70; //threshold6
        private int Amount8 = 40; //threshold7/black
        /// <summary>
        /// This initial palette index is replaced by the dropdown's value in OnSetRenderInfo before
        /// any pixel is rendered.
        /// </summary>
        private byte Amount9 = (byte)(Amount9Options.Amount9Option8); // palette ddl index

        /// <summary>
        /// Keys linking each property in the collection to its dialog control and to the field it
        /// fills in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9
        }

        /// <summary>
        /// Each option's integer value is the palette index that the switch in Render tests, so the
        /// order here fixes which palette each dropdown entry selects.
        /// </summary>
        public enum Amount9Options //the list for the ddl
        {
            Amount9Option1 = 0,
            Amount9Option2 = 1,
            Amount9Option3 = 2,
            Amount9Option4 = 3,
            Amount9Option5 = 4,
            Amount9Option6 = 5,
            Amount9Option7 = 6,
            Amount9Option8 = 7,
        }

        /// <summary>
        /// Registers the effect by StaticName under the Color submenu; the Configurable flag makes
        /// Paint.NET show the dialog built below.
        /// </summary>
        public EarthsGreysEffectPlugin()
            : base(StaticName, StaticImage, SubmenuNames.Color, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Blur radius is limited to 0 through 100; each threshold is limited to 0 through 255,
            // the range of the channel mean.
            props.Add(new Int32Property(PropertyNames.Amount1, 5, 0, 100));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount2, 220, 0, 255));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount3, 190, 0, 255));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount4, 160, 0, 255));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount5, 130, 0, 255));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount6, 100, 0, 255));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount7, 70, 0, 255));   //initial, min, max
            props.Add(new Int32Property(PropertyNames.Amount8, 40, 0, 255));   //initial, min, max
            // The dropdown starts on the first option, which is palette 0.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, Amount9Options.Amount9Option1, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "blur radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "threshold 1 (whitest above)");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "threshold 2");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "threshold 3");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "threshold 4 (midtone)");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "threshold 5");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "threshold 6");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "threshold 7 (blackest below)");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "colour palette");


            //ListChoiceProperties
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            // Labels follow the palette order in Render's switch, so a relabelled or reordered
            // entry must match its case there.
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "earth colours");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "close tone greys");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "full range greys");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "warm to cool neutrals");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "YORMBCG toned rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "YORMBCG straight rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "YORMBCG flat toned rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option8, "reverse clashing rainbow");
            return configUI;
        }

        /// <summary>
        /// Paint.NET calls this with the current dialog values before rendering; Render reads only
        /// these fields, never the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
            Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount5 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value;
            Amount6 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value;
            Amount7 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount7)).Value;
            Amount8 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount8)).Value;
            // The choice value is an Amount9Options enum; it is cast through int to byte so it
            // matches the switch cases 0 to 7.
            Amount9 = (byte)(int)(newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount9)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the dialog title, then lets the base class apply the remaining window properties.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Earths and Greys                 July 2014   Alex Brushwood";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Paint.NET may split the selection and call this from several threads with different
        /// slices of rois; each call renders only rois[startIndex] through rois[startIndex + length
        /// - 1].
        /// </summary>
        protected override void OnRender(Rectangle[] rois , int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Works in two passes over rect: the blur writes blurred source pixels into dst, then the
        /// palette pass reads those dst pixels back and overwrites them. The blur must therefore
        /// run first.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // A fresh blur effect and config token are built for every rectangle, so no blur state
            // is shared between concurrent calls.
            GaussianBlurEffect gaublu = new GaussianBlurEffect();
            PropertyCollection gblprops = gaublu.CreatePropertyCollection();
            PropertyBasedEffectConfigToken gblc = new PropertyBasedEffectConfigToken(gblprops);

            // A radius of 0 is accepted by the property range.
            gblc.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1);
            gaublu.SetRenderInfo(gblc, new RenderArgs(dst), new RenderArgs(src));
            gaublu.Render(new Rectangle[1] { rect}, 0, 1);


            //variables

            ColorBgra CurrentPixelColour;
            // blend holds the integer mean of R, G and B for the pixel. AvA carries the blurred
            // alpha through unchanged.
            int AvB , AvG, AvR, AvA, blend;
            // These starting colours are only used if Amount9 falls outside 0 to 7, since every
            // case below overwrites all 24 of them.
            int WhiteB = 186; int CoolBlueB = 130; int BlueB = 40; int CoolPinkB = 30;
            int PinkB = 25; int CoolOrangeB = 10; int OrangeB = 10; int BlackB = 10;
            int WhiteG = 255; int CoolBlueG = 220; int BlueG = 180; int CoolPinkG = 125;
            int PinkG = 80; int CoolOrangeG = 40; int OrangeG = 40; int BlackG = 20;
            int WhiteR = 246; int CoolBlueR = 240; int BlueR = 240; int CoolPinkR = 190;
            int PinkR = 200; int CoolOrangeR = 130; int OrangeR = 70; int BlackR = 20;

	        // Rows and columns are walked within rect only, so concurrent calls on other
	        // rectangles never touch these pixels.
	        for(int y = rect.Top; y < rect.Bottom; y++)
            {
                for(int x = rect.Left; x < rect.Right; x++)
                {
                    // Loads the eight band colours for the chosen palette. The order runs from
                    // White, used above the top threshold, down to Black, used below the bottom
                    // one.
                    switch(Amount9)
                    {
                    	case 0: WhiteB = 186; CoolBlueB = 130; BlueB = 48; CoolPinkB = 30;
                            PinkB = 25; CoolOrangeB = 10; OrangeB = 10; BlackB = 10;
                            WhiteG = 255; CoolBlueG = 220; BlueG = 173; CoolPinkG = 125;
                            PinkG = 80; CoolOrangeG = 40; OrangeG = 40; BlackG = 20;
                            WhiteR = 246; CoolBlueR = 240; BlueR = 201; CoolPinkR = 190;
                            PinkR = 200; CoolOrangeR = 130; OrangeR = 70; BlackR = 20;
		                    break;

		                // Palette 1 is the same value in all three channels, stepping by 28 from
		                // 224 down to 28.
		                case 1: WhiteB = 224; CoolBlueB = 196; BlueB = 168; CoolPinkB = 140;
                            PinkB = 112; CoolOrangeB = 84; OrangeB = 56; BlackB = 28;
                            WhiteG = 224; CoolBlueG = 196; BlueG = 168; CoolPinkG = 140;
                            PinkG = 112; CoolOrangeG = 84; OrangeG = 56; BlackG = 28;
                            WhiteR = 224; CoolBlueR = 196; BlueR = 168; CoolPinkR = 140;
                            PinkR = 112; CoolOrangeR = 84; OrangeR = 56; BlackR = 28;
		                    break;
		                    
		                // Palette 2 spans the full grey range in steps of about 36.5, from 255 to
		                // 0.
		                case 2: WhiteB = 255; CoolBlueB = 219; BlueB = 182; CoolPinkB = 146;
                            PinkB = 109; CoolOrangeB = 73; OrangeB = 37; BlackB = 0;
                            WhiteG = 255; CoolBlueG = 219; BlueG = 182; CoolPinkG = 146;
                            PinkG = 109; CoolOrangeG = 73; OrangeG = 37; BlackG = 0;
                            WhiteR = 255; CoolBlueR = 219; BlueR = 182; CoolPinkR = 146;
                            PinkR = 109; CoolOrangeR = 73; OrangeR = 37; BlackR = 0;
		                    break;
		                    
		                case 3: WhiteB = 193; CoolBlueB = 173; BlueB = 154; CoolPinkB = 134;
                            PinkB = 115; CoolOrangeB = 95; OrangeB = 75; BlackB = 56;
                            WhiteG = 224; CoolBlueG = 196; BlueG = 168; CoolPinkG = 140;
                            PinkG = 112; CoolOrangeG = 84; OrangeG = 56; BlackG = 28;
                            WhiteR = 255; CoolBlueR = 219; BlueR = 182; CoolPinkR = 146;
                            PinkR = 109; CoolOrangeR = 73; OrangeR = 37; BlackR = 0;
	                        break;
                    	
                    	case 4: WhiteB = 255; CoolBlueB = 146; BlueB = 97; CoolPinkB = 91;
                            PinkB = 165; CoolOrangeB = 220; OrangeB = 55; BlackB = 0;
                            WhiteG = 255; CoolBlueG = 255; BlueG = 195; CoolPinkG = 92;
                            PinkG = 0; CoolOrangeG = 0; OrangeG = 56; BlackG = 16;
                            WhiteR = 255; CoolBlueR = 255; BlueR = 255; CoolPinkR = 255;
                            PinkR = 164; CoolOrangeR = 0; OrangeR = 0; BlackR = 0;
                            break;
                            
                        case 5: WhiteB = 255; CoolBlueB = 0; BlueB = 0; CoolPinkB = 0;
                            PinkB = 255; CoolOrangeB = 255; OrangeB = 255; BlackB = 0;
                            WhiteG = 255; CoolBlueG = 255; BlueG = 128; CoolPinkG = 0;
                            PinkG = 0; CoolOrangeG = 0; OrangeG = 255; BlackG = 255;
                            WhiteR = 255; CoolBlueR = 255; BlueR = 255; CoolPinkR = 255;
                            PinkR = 255; CoolOrangeR = 0; OrangeR = 0; BlackR = 0;
                            break;
                            
                        case 6: WhiteB = 170; CoolBlueB = 0; BlueB = 85; CoolPinkB = 128;
                            PinkB = 255; CoolOrangeB = 255; OrangeB = 255; BlackB = 128;
                            WhiteG = 170; CoolBlueG = 255; BlueG = 170; CoolPinkG = 127;
                            PinkG = 0; CoolOrangeG = 128; OrangeG = 255; BlackG = 255;
                            WhiteR = 170; CoolBlueR = 255; BlueR = 255; CoolPinkR = 255;
                            PinkR = 255; CoolOrangeR = 127; OrangeR = 0; BlackR = 127;
                            break;
                        
                        case 7: WhiteB = 255; CoolBlueB = 255; BlueB = 255; CoolPinkB = 255;
                            PinkB = 182; CoolOrangeB = 72; OrangeB = 100; BlackB = 128;
                            WhiteG = 255; CoolBlueG = 217; BlueG = 218; CoolPinkG = 255;
                            PinkG = 255; CoolOrangeG = 255; OrangeG = 191; BlackG = 128;
                            WhiteR = 255; CoolBlueR = 255; BlueR = 218; CoolPinkR = 144;
                            PinkR = 181; CoolOrangeR = 255; OrangeR = 255; BlackR = 255;
                            break;
                            
                    }
                    // The blurred value written by the blur pass is what gets classified here.
                    CurrentPixelColour = dst[x, y];
                    AvB = CurrentPixelColour.B;
                    AvG = CurrentPixelColour.G;
                    AvR = CurrentPixelColour.R;
                    AvA = CurrentPixelColour.A;
                    // Integer division truncates; for example R 200, G 180 and B 160 give 540 / 3
                    // = 180.
                    blend = (AvR + AvG + AvB) / 3;

                    // The eight checks are independent ifs, not else-ifs, so when thresholds are
                    // out of order the last matching band wins. A blend that matches no band keeps
                    // its blurred colour. With the defaults and blend 180, only the Amount4 check
                    // (160 ≤ 180 < 190) matches, so palette 0 gives B 48, G 173, R 201.
                    if (blend >= Amount2) //Threshold should be reasonably high blend
                    {
                        AvB = WhiteB;
                        AvG = WhiteG;
                        AvR = WhiteR;
                    }
                    // Each middle band is half-open, from its own threshold inclusive to the next
                    // higher threshold exclusive; equal adjacent thresholds make a band empty.
                    if (blend >= Amount3 && blend < Amount2)
                    {
                        AvB = CoolBlueB;
                        AvG = CoolBlueG;
                        AvR = CoolBlueR;
                    }
                    if (blend >= Amount4 && blend < Amount3)
                    {
                        AvB = BlueB;
                        AvG = BlueG;
                        AvR = BlueR;
                    }
                    if (blend >= Amount5 && blend < Amount4)
                    {
                        AvB = CoolPinkB;
                        AvG = CoolPinkG;
                        AvR = CoolPinkR;
                    }
                    if (blend >= Amount6 && blend < Amount5)
                    {
                        AvB = PinkB;
                        AvG = PinkG;
                        AvR = PinkR;
                    }
                    if (blend >= Amount7 && blend < Amount6)
                    {
                        AvB = CoolOrangeB;
                        AvG = CoolOrangeG;
                        AvR = CoolOrangeR;
                    }
                    if (blend >= Amount8 && blend < Amount7)
                    {
                        AvB = OrangeB;
                        AvG = OrangeG;
                        AvR = OrangeR;
                    }
                    // Also catches every pixel when Amount8 is above all other thresholds, since
                    // this check runs last.
                    if (blend < Amount8) //Threshold should be reasonably low blend
                    {
                        AvB = BlackB;
                        AvG = BlackG;
                        AvR = BlackR;
                    }

                    // Every palette value lies in 0 to 255, so the clamps leave the chosen colour
                    // unchanged; alpha is clamped the same way.
                    CurrentPixelColour = ColorBgra.FromBgra(
                        Int32Util.ClampToByte(AvB),
                        Int32Util.ClampToByte(AvG),
                        Int32Util.ClampToByte(AvR),
                        Int32Util.ClampToByte(AvA));

                    // The result overwrites the blurred pixel in place, so each pixel is read once
                    // and written once in this pass.
                    dst[x, y] = CurrentPixelColour;


                }//end for x
            }//end for y
        }//end render function
    }// ##end main class
}
