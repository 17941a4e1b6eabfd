/*
 * Every variant is built through Toon. Each constructor turns a model into header and text rows,
 * Info hides the empty ones, and Toon shows the rest in a TextCell list whose link rows open mail
 * or phone. A null model gives one fallback row instead of a profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlviVio.Interfaces;
using AlviVio.Mobile.Web;
using AlviVio.ViewModels;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    /// <summary>
    /// Information as a list of InfoViewModel entries: about the app (from the login page) or the
    /// profile of the signed-in werknemer, werkgever or klant (Mijn Gegevens).
    /// </summary>
    public class InformatiePage : ContentPage
    {
        public InformatiePage()
        {
            // Without a registered IAppVersion, the version row shows "onbekend".
            var versie = DependencyService.Get<IAppVersion>();
            Toon("Informatie", new List<InfoViewModel>
            {
                Info("App", "Mijn AlviVio"),
                Info("Versie", versie != null ? $"{versie.GetBuildNumber()} ({versie.GetVersionNumber()})" : "onbekend"),
                Info("Over de app", "Met deze app bekijkt u uw dossier en uw gegevens, en registreert u uw tijd bij uw salarisadministratie."),
            });
        }

        /// <summary>
        /// The correspondence address row is hidden whenever CorrStraat is empty, even if other
        /// Corr fields are filled.
        /// </summary>
        public InformatiePage(WerknemerModel wn) => Toon("Mijn Gegevens", wn == null ? null : new List<InfoViewModel>
        {
            Info("Naam", wn.LabelNaam), Info("Geboortedatum", wn.LabelDetails),
            Info("Adres", $"{wn.Straat} {wn.Huisnummer}{wn.HuisNrToevoeging}, {wn.Postcode} {wn.Plaats}"),
            Info("Correspondentieadres", $"{wn.CorrStraat} {wn.CorrHuisnummer}{wn.CorrHuisNrToevoeging}, {wn.CorrPostcode} {wn.CorrPlaats}", string.IsNullOrEmpty(wn.CorrStraat)),
            Info("E-mail", wn.Email, link: true), Info("Telefoon", wn.Telefoon, link: true), Info("Telefoon 2", wn.Telefoon2, link: true), Info("Telefoon 3", wn.Telefoon3, link: true),
        });

        public InformatiePage(WerkgeverModel wg) => Toon("Mijn Gegevens", wg == null ? null : new List<InfoViewModel>
        {
            Info("Naam", wg.Naam), Info("Nummer", wg.Nummer), Info("Adres", $"{wg.Straat} {wg.Huisnummer}, {wg.Postcode} {wg.Plaats}"),
            Info("E-mail", wg.Email, link: true), Info("Telefoon", wg.Telefoon, link: true),
        });

        public InformatiePage(KlantModel kl) => Toon("Mijn Gegevens", kl == null ? null : new List<InfoViewModel>
        {
            Info("Klantnummer", kl.Klantnummer.ToString()), Info("Bedrijfsnaam", kl.Bedrijfsnaam), Info("Contactpersoon", $"{kl.Initials} {kl.LastName}"),
            Info("Adres", $"{kl.Address}, {kl.Postcode} {kl.City}"), Info("E-mail", kl.Email, link: true), Info("Telefoon", kl.Telephone, link: true),
        });

        /// <summary>
        /// A row is hidden on request, or when its text is null, empty or whitespace. For example,
        /// an empty Telefoon2 never appears in the list.
        /// </summary>
        static InfoViewModel Info(string header, string tekst, bool hidden = false, bool link = false) =>
            new InfoViewModel { Header = header, Teksten = tekst, IsLink = link, IsHidden = hidden || string.IsNullOrWhiteSpace(tekst) };

        void Toon(string titel, List<InfoViewModel> info)
        {
            Title = titel;
            var lijst = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            lijst.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(InfoViewModel.Header));
            lijst.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(InfoViewModel.Teksten));
            // Without a loaded profile (the container's load failed) the page only says so.
            lijst.ItemsSource = info?.Where(i => !i.IsHidden).ToList() ?? new List<InfoViewModel> { Info("Gegevens", "Uw gegevens konden niet worden geladen.") };
            lijst.ItemTapped += (s, e) =>
            {
                // Clearing the selection lets the same row be tapped again.
                lijst.SelectedItem = null;
                // A link text containing "@" becomes a mailto: URI; any other becomes tel:. Spaces
                // are removed first, so "06 123" opens tel:06123.
                if (e.Item is InfoViewModel i && i.IsLink)
                    Device.OpenUri(new Uri((i.Teksten.Contains("@") ? "mailto:" : "tel:") + i.Teksten.Replace(" ", "")));
            };
            Content = lijst;
        }
    }
}
