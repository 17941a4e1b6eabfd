/*
 * Maps a shared autofill effect onto Android's autofill framework. When the effect is attached to
 * an element whose native control is an EditText, the control is marked important for autofill and
 * given a hint matching the requested content type; detaching restores the default state. Nothing
 * happens below API 26, where these autofill APIs do not exist, or for other control types.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Autofill;
using Java.Lang;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;

[assembly: ResolutionGroupName("AlviVioAutofill")]
[assembly: ExportEffect(typeof(AlviVio.Droid.AutofillEffect_Android), "AutofillEffect")]

namespace AlviVio.Droid
{
    public class AutofillEffect_Android : PlatformEffect
    {
        protected override void OnAttached()
        {
            // The platform effect carries no settings of its own, so the content type is read from
            // the first shared AutofillEffect on the same element; if there is none, the control
            // is left untouched.
            Interfaces.AutofillEffect autoFillEffect = (Interfaces.AutofillEffect)Element.Effects.FirstOrDefault(e => e is Interfaces.AutofillEffect);
            if (autoFillEffect != null)
            {
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    if (Control is Android.Widget.EditText native)
                    {
                        native.ImportantForAutofill = ImportantForAutofill.Yes;
                        // A type not listed below keeps whatever hints the control already had.
                        switch (autoFillEffect.Type)
                        {
                            case Interfaces.AutofillContentType.None:
                                // None clears any hints, so the service infers the content type
                                // itself.
                                native.SetAutofillHints(null);
                                break;
                            case Interfaces.AutofillContentType.Username:
                                native.SetAutofillHints(new string[] { "username" });
                                break;
                            case Interfaces.AutofillContentType.Password:
                                native.SetAutofillHints(new string[] { "password" });
                                break;
                            case Interfaces.AutofillContentType.OTP:
                                native.SetAutofillHints(new string[] { "smsOTPCode" });
                                break;
                        }
                    }
                }
            }
        }

        protected override void OnDetached()
        {
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                if (Control is Android.Widget.EditText native)
                {
                    native.ImportantForAutofill = ImportantForAutofill.Auto;
                    native.SetAutofillHints(null);
                }
            }
        }
    }
}
