/*
 * Builds the light counterpart of the dark palette: a Xamarin.Forms resource dictionary that the
 * constructor fills with one Color per string key, using the same 37 keys. Channels are given as
 * bytes divided by 255 as floats, so each lands in the 0–1 range. Where the dark palette has
 * near-black surfaces and light label text, this one has a blue base, white and pale gray
 * surfaces, and black label text. The status, separator and most header colors are copied
 * unchanged.
 */
namespace AlviVio.Styles
{
    public class MLDLightTheme : Xamarin.Forms.ResourceDictionary
    {
        public MLDLightTheme()
        {
            // White in both themes, unlike LabelColor below, which switches to black here.
            this.Add("TitleColor", new Xamarin.Forms.Color(1, 1, 1, 1));
            this.Add("LabelColor", new Xamarin.Forms.Color(0, 0, 0, 1));
            this.Add("LinkColor", new Xamarin.Forms.Color(0, 0, 159 / (float)255, 1));
            this.Add("LighterLabelColor", new Xamarin.Forms.Color(102 / (float)255, 102 / (float)255, 102 / (float)255, 1));
            // 0, 118 and 178 over 255 come to about 0.0, 0.463 and 0.698; the same blue is used
            // for Primary and FontAwesomeButtonColor.
            this.Add("BackgroundColor", new Xamarin.Forms.Color(0 / (float)255, 118 / (float)255, 178 / (float)255, 1));
            this.Add("ListviewBackgroundColor", new Xamarin.Forms.Color(255 / (float)255, 255 / (float)255, 255 / (float)255, 1));
            this.Add("MenuBackgroundColor", new Xamarin.Forms.Color(248 / (float)255, 248 / (float)255, 248 / (float)255, 1));
            this.Add("ListviewUnreadColor", new Xamarin.Forms.Color(212 / (float)255, 232 / (float)255, 199 / (float)255, 1));
            // Alpha 85/255 = 1/3 makes this a translucent version of the base blue;
            // ButtonBackgroundColor uses the same value.
            this.Add("ListviewSelectedColor", new Xamarin.Forms.Color(0 / (float)255, 118 / (float)255, 178 / (float)255, ((float)85 / (float)255)));
            this.Add("SwitchIsOnColor", new Xamarin.Forms.Color(85 / (float)255, 160 / (float)255, 82 / (float)255, 1));
            // Channels of 255 are clamped to 1 by Color, which gives white at alpha 34/255 ≈
            // 0.133, twice the dark theme's alpha.
            this.Add("LoginButtonColor", new Xamarin.Forms.Color(255, 255, 255, ((float)34 / (float)255)));
            this.Add("ButtonBackgroundColor", new Xamarin.Forms.Color(0 / (float)255, 118 / (float)255, 178 / (float)255, ((float)85 / (float)255)));
            this.Add("AddButtonColor", new Xamarin.Forms.Color(204 / (float)255, 237 / (float)255, 255 / (float)255, 1));
            this.Add("FontAwesomeButtonColor", new Xamarin.Forms.Color(0 / (float)255, 118 / (float)255, 178 / (float)255, 1));

            this.Add("AfmeldTextColor", new Xamarin.Forms.Color(255 / (float)255, 255 / (float)255, 255 / (float)255, 1));
            // Same red as Danger, whereas the dark theme uses a darker red for this key.
            this.Add("AfmeldBackgroundColor", new Xamarin.Forms.Color(217 / (float)255, 16 / (float)255, 0 / (float)255, 1));

            this.Add("Danger", new Xamarin.Forms.Color(217 / (float)255, 16 / (float)255, 0 / (float)255, 1));
            this.Add("Success", new Xamarin.Forms.Color(81 / (float)255, 156 / (float)255, 67 / (float)255, 1));
            // A light amber; the dark theme uses a dark brown (113, 77, 25) for this key.
            this.Add("Warning", new Xamarin.Forms.Color(255 / (float)255, 199 / (float)255, 117 / (float)255, 1));
            this.Add("Primary", new Xamarin.Forms.Color(0 / (float)255, 118 / (float)255, 178 / (float)255, 1));
            // Pale blue, about 0.8, 0.89 and 0.937, where the dark theme uses a deep blue.
            this.Add("Info", new Xamarin.Forms.Color(204 / (float)255, 227 / (float)255, 239 / (float)255, 1));

            // With no alpha argument, alpha is 1. From here through WerkgeverHeaderColor the
            // values match the dark theme key for key, except GegevensHeaderColor.
            this.Add("WerkschemaColor", new Xamarin.Forms.Color(169 / (float)255, 190 / (float)255, 220 / (float)255));
            this.Add("IngevoerdColor", new Xamarin.Forms.Color(69 / (float)255, 130 / (float)255, 180 / (float)255));
            this.Add("GoedgekeurdColor", new Xamarin.Forms.Color(102 / (float)255, 157 / (float)255, 49 / (float)255));
            this.Add("AfgekeurdColor", new Xamarin.Forms.Color(255 / (float)255, 77 / (float)255, 53 / (float)255));
            this.Add("GewijzigdColor", new Xamarin.Forms.Color(238 / (float)255, 167 / (float)255, 32 / (float)255));
            this.Add("GewijzigdWerkgeverColor", new Xamarin.Forms.Color(190 / (float)255, 25 / (float)255, 164 / (float)255));
            this.Add("VerwerktColor", new Xamarin.Forms.Color(36 / (float)255, 96 / (float)255, 54 / (float)255));
            this.Add("AfgekeurdAdminColor", new Xamarin.Forms.Color(139 / (float)255, 33 / (float)255, 24 / (float)255));
            this.Add("VerwijdertColor", new Xamarin.Forms.Color(81 / (float)255, 71 / (float)255, 66 / (float)255));

            this.Add("DossierSeparatorColor", new Xamarin.Forms.Color(17 / (float)255, 54 / (float)255, 112 / (float)255));
            this.Add("WerknemerSeparatorColor", new Xamarin.Forms.Color(17 / (float)255, 54 / (float)255, 112 / (float)255));
            this.Add("WerkgeverSeparatorColor", new Xamarin.Forms.Color(156 / (float)255, 23 / (float)255, 75 / (float)255));

            // Light gray at 221/255 ≈ 0.867 per channel, the counterpart of the dark theme's 34.
            this.Add("GegevensHeaderColor", new Xamarin.Forms.Color(221 / (float)255, 221 / (float)255, 221 / (float)255));
            this.Add("DossierHeaderColor", new Xamarin.Forms.Color(17 / (float)255, 54 / (float)255, 112 / (float)255));
            this.Add("WerknemerHeaderColor", new Xamarin.Forms.Color(156 / (float)255, 23 / (float)255, 75 / (float)255));
            this.Add("WerkgeverHeaderColor", new Xamarin.Forms.Color(75 / (float)255, 156 / (float)255, 23 / (float)255));
        }
    }
}
