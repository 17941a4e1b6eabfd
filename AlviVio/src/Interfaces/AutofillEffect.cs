/*
 * Xamarin.Forms routing effect that carries an autofill content type and resolves to the platform
 * effect registered under its name.
 */
using System;
using Xamarin.Forms;

namespace AlviVio.Interfaces
{
public class AutofillEffect : RoutingEffect
{
    public AutofillContentType Type { get; set; }

    public AutofillEffect() : base("AlviVioAutofill.AutofillEffect")
    {
    }
}
}
