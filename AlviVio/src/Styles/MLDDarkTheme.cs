/*
 * Builds a dark color palette as a Xamarin.Forms resource dictionary: the constructor adds one
 * Color under each string key, and views can look the colors up by those keys. Each channel is
 * written as a 0–255 byte divided by 255 as a float, which gives the 0–1 range the Color
 * constructor expects. The key set matches the light palette entry for entry, so either dictionary
 * can answer the same lookups. Status, separator and most header colors are the same in both
 * palettes, while text, background and feedback colors differ.
 */
namespace AlviVio.Styles
{
    public class MLDDarkTheme : Xamarin.Forms.ResourceDictionary
    {
        public MLDDarkTheme()
        {
            // Each key is added separately, and adding a key the dictionary already holds throws,
            // so every name may appear only once. This one is white at full opacity, written
            // directly in 0–1 form.
            this.Add("TitleColor", new Xamarin.Forms.Color(1, 1, 1, 1));
            this.Add("LabelColor", new Xamarin.Forms.Color(1, 1, 1, 1));
            // The (float) cast makes the division fractional; with plain integers 178 / 255 would
            // be 0. Here 178 / 255 ≈ 0.698, giving a pale blue-violet.
            this.Add("LinkColor", new Xamarin.Forms.Color(178 / (float)255, 178 / (float)255, 226 / (float)255, 1));
            this.Add("LighterLabelColor", new Xamarin.Forms.Color(204 / (float)255, 204 / (float)255, 204 / (float)255, 1));
            // Same value as Primary below, so both keys resolve to the near-black blue base.
            this.Add("BackgroundColor", new Xamarin.Forms.Color(0 / (float)255, 16 / (float)255, 25 / (float)255, 1));
            this.Add("ListviewBackgroundColor", new Xamarin.Forms.Color(1 / (float)255, 1 / (float)255, 1 / (float)255, 1));
            this.Add("MenuBackgroundColor", new Xamarin.Forms.Color(8 / (float)255, 8 / (float)255, 8 / (float)255, 1));
            this.Add("ListviewUnreadColor", new Xamarin.Forms.Color(13 / (float)255, 32 / (float)255, 0 / (float)255, 1));
            this.Add("ListviewSelectedColor", new Xamarin.Forms.Color(25 / (float)255, 39 / (float)255, 47 / (float)255, 1));
            this.Add("SwitchIsOnColor", new Xamarin.Forms.Color(58 / (float)255, 109 / (float)255, 54 / (float)255, 1));
            // Color clamps each component to 0–1, so the 255 channels become 1 and the result is
            // white with alpha 17/255 ≈ 0.067, a faint overlay; the light theme uses twice that
            // alpha.
            this.Add("LoginButtonColor", new Xamarin.Forms.Color(255, 255, 255, ((float)17 / (float)255)));
            // Same opaque value as ListviewSelectedColor.
            this.Add("ButtonBackgroundColor", new Xamarin.Forms.Color(25 / (float)255, 39 / (float)255, 47 / (float)255, 1));
            this.Add("AddButtonColor", new Xamarin.Forms.Color(204 / (float)255, 237 / (float)255, 255 / (float)255, 1));
            this.Add("FontAwesomeButtonColor", new Xamarin.Forms.Color(0 / (float)255, 118 / (float)255, 178 / (float)255, 1));

            this.Add("AfmeldTextColor", new Xamarin.Forms.Color(255 / (float)255, 255 / (float)255, 255 / (float)255, 1));
            // A darker red than Danger; the light theme reuses the Danger value for this key.
            this.Add("AfmeldBackgroundColor", new Xamarin.Forms.Color(108 / (float)255, 8 / (float)255, 0 / (float)255, 1));

            this.Add("Danger", new Xamarin.Forms.Color(217 / (float)255, 16 / (float)255, 0 / (float)255, 1));
            this.Add("Success", new Xamarin.Forms.Color(81 / (float)255, 156 / (float)255, 67 / (float)255, 1));
            this.Add("Warning", new Xamarin.Forms.Color(113 / (float)255, 77 / (float)255, 25 / (float)255, 1));
            this.Add("Primary", new Xamarin.Forms.Color(0 / (float)255, 16 / (float)255, 25 / (float)255, 1));
            this.Add("Info", new Xamarin.Forms.Color(0 / (float)255, 65 / (float)255, 102 / (float)255, 1));

            // The three-argument constructor leaves alpha at 1. These status colors, and the
            // separator and header colors after them except GegevensHeaderColor, are identical in
            // the light theme.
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

            // Dark gray at 34/255 ≈ 0.133 per channel; the light theme uses 221 here.
            this.Add("GegevensHeaderColor", new Xamarin.Forms.Color(34 / (float)255, 34 / (float)255, 34 / (float)255));
            this.Add("DossierHeaderColor", new Xamarin.Forms.Color(17 / (float)255, 54 / (float)255, 112 / (float)255));
            this.Add("WerknemerHeaderColor", new Xamarin.Forms.Color(156 / (float)255, 23 / (float)255, 75 / (float)255));
            this.Add("WerkgeverHeaderColor", new Xamarin.Forms.Color(75 / (float)255, 156 / (float)255, 23 / (float)255));
        }
    }
}
