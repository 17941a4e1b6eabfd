/*
 * Lets shared code tell Android's autofill service that the current form is complete, so the
 * service may offer to save what was entered.
 */
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AlviVio.Interfaces;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(AlviVio.Droid.CrossAutofillManager_Android))]

namespace AlviVio.Droid
{
    public class CrossAutofillManager_Android : ICrossAutofillManager
    {
        public void Commit()
        {
            // Below API 26, or without an AppCompatActivity in front, the call silently does
            // nothing.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                if (!(Platform.CurrentActivity is AppCompatActivity))
                {
                    return;
                }
                var autofillManager = (Android.Views.Autofill.AutofillManager)(Android.App.Application.Context.GetSystemService((Java.Lang.Class.FromType(typeof(Android.Views.Autofill.AutofillManager)))));
                autofillManager.Commit();
            }
        }
    }
}
