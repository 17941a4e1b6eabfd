/*
 * Stores LoonPortaal settings in SecureStorage under a per-username key, next to a JSON list of
 * all usernames on this device. Laad reads the stored settings and sets which controls are
 * visible. Controleren validates with the portal, registers the device and keeps the password in
 * memory, and only after that do the picker and Opslaan appear. Opslaan locks the settings with
 * the chosen secret, writes them and adds the name to the list. Removal unregisters the user,
 * deletes both entries and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AlviVio.Mobile.Logging;
using AlviVio.Models;
using LoonPortaal;
using Newtonsoft.Json;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static AlviVio.App;

namespace AlviVio.Pages
{
    /// <summary>
    /// Settings of a LoonPortaal user on this device: opened from the login page with a stored
    /// portal username, or from an "open-app?Type=LoonPortaal" app link with its query. The user is
    /// validated with the portal and this device registered (also before a stored user's settings
    /// change); the settings are then locked with a PIN, FaceID or the portal password (SetGeheim).
    /// </summary>
    public class LoonPortaalPage : ContentPage
    {
        /// <summary>
        /// Null until Laad finds stored settings or a successful validation creates new ones;
        /// Opslaan can only run once validation has set it.
        /// </summary>
        LoonPortaalLoginSettings settings;
        /// <summary>
        /// Password of the last successful validation, held only in memory. A non-null value shows
        /// the picker and Opslaan and lets a save go ahead.
        /// </summary>
        string gevalideerdWachtwoord;
        /// <summary>
        /// Failed validations for this page instance only; a success sets it back to 0.
        /// </summary>
        int aantalPogingen;
        readonly Entry gebruikersnaamEntry = new Entry { Placeholder = "Gebruikersnaam" };
        readonly Entry wachtwoordEntry = new Entry { Placeholder = "Wachtwoord", IsPassword = true };
        readonly Label statusLabel = new Label();
        readonly Label gebruikersLabel = new Label();
        /// <summary>
        /// The picker order matters to Laad and Opslaan: index 0 is PINCode, 1 is FaceID and 2 is
        /// Wachtwoord.
        /// </summary>
        readonly Picker inlogTypePicker = new Picker { Title = "Beveiligen met", ItemsSource = new List<string> { "PINcode", "FaceID of TouchID", "Wachtwoord" } };
        readonly Button opslaanButton = new Button { Text = "Opslaan" };
        readonly Button verwijderButton = new Button { Text = "Verwijder gebruiker van dit apparaat" };

        public LoonPortaalPage(string username)
        {
            Title = "Loon Portaal";
            gebruikersnaamEntry.Text = username;
            var controleerButton = new Button { Text = "Controleren" };
            controleerButton.Clicked += OnControleerClicked;
            opslaanButton.Clicked += OnOpslaanClicked;
            verwijderButton.Clicked += OnVerwijderClicked;
            var sluitItem = new ToolbarItem { Text = "Sluiten" };
            sluitItem.Clicked += async (s, e) => await Navigation.PopModalAsync();
            ToolbarItems.Add(sluitItem);
            Content = new ScrollView { Content = new StackLayout { Padding = 10, Children = { gebruikersnaamEntry, wachtwoordEntry, controleerButton, statusLabel, inlogTypePicker, opslaanButton, verwijderButton, gebruikersLabel } } };
            // Laad is not awaited, so the status, visibility and user list fill in after
            // construction.
            _ = Laad(username);
        }

        /// <summary>
        /// App-link entry: the query's Username and Password prefill the form, and the user still
        /// has to press Controleren.
        /// </summary>
        public LoonPortaalPage(NameValueCollection query) : this(query.Get("Username"))
        {
            wachtwoordEntry.Text = query.Get("Password");
        }

        /// <summary>
        /// Missing or empty JSON gives an empty list, so callers can add to it or join it without a
        /// null check.
        /// </summary>
        internal static async Task<List<string>> GetGebruikers()
        {
            var json = await SecureStorage.GetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE);
            return string.IsNullOrEmpty(json) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(json);
        }

        async Task Laad(string username)
        {
            // Without a username, storage is not read and the page acts as for a new user.
            var json = string.IsNullOrEmpty(username) ? null : await SecureStorage.GetAsync(LoonPortaalLoginSettings.GetSecureStorageKeyForUser(username));
            settings = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<LoonPortaalLoginSettings>(json);
            statusLabel.Text = settings == null ? "Controleer uw Loon Portaal gebruiker om dit apparaat te registreren." : "Beveiligd met: " + settings.InlogTypeStr;
            // Hidden until a validation in this page instance, so a stored user must validate
            // again before changing settings.
            inlogTypePicker.IsVisible = opslaanButton.IsVisible = gevalideerdWachtwoord != null;
            // Delete is offered only when settings are stored for this username.
            verwijderButton.IsVisible = !string.IsNullOrEmpty(json);
            // Maps the stored type onto the picker; any type other than FaceID or Wachtwoord
            // selects PINcode.
            if (settings != null) inlogTypePicker.SelectedIndex = settings.InlogType == UserInlogType.FaceID ? 1 : settings.InlogType == UserInlogType.Wachtwoord ? 2 : 0;
            gebruikersLabel.Text = "Loon Portaal gebruikers op dit apparaat: " + string.Join(", ", await GetGebruikers());
        }

        async void OnControleerClicked(object sender, EventArgs e)
        {
            // Checked before any network call; once the limit is reached, Controleren only shows
            // this alert.
            if (aantalPogingen >= LoonPortaalLoginSettings.MAX_AANTAL_LOGIN_POGINGEN)
            {
                await DisplayAlert("Loon Portaal", "Te veel mislukte pogingen. Probeer het later opnieuw.", "OK");
                return;
            }
            var username = gebruikersnaamEntry.Text?.Trim();
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(wachtwoordEntry.Text)) return;
            try
            {
                UserDialogs.Instance.ShowLoading("Controleren...");
                var webClient = new LoonPortaalWebClient();
                // Only a false answer counts as a failed attempt; an exception goes to the catch
                // and leaves the count unchanged.
                if (!await webClient.ValidateUser(username, wachtwoordEntry.Text))
                {
                    aantalPogingen++;
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Loon Portaal", "Gebruikersnaam of wachtwoord onjuist.", "OK");
                    return;
                }
                aantalPogingen = 0;
                // Registration runs before the password is kept, so if it throws the validation is
                // not recorded and the picker stays hidden.
                await webClient.RegisterUser(username, DevicePushNotificationToken, DeviceInfo.Platform.ToString(), DeviceInfo.Name);
                gevalideerdWachtwoord = wachtwoordEntry.Text;
                wachtwoordEntry.Text = "";
                // Laad runs before the ??= because it overwrites settings with the stored ones or
                // null. A stored user keeps its settings, and a new user gets fresh ones.
                await Laad(username);
                settings ??= new LoonPortaalLoginSettings(username, DevicePushNotificationToken, DeviceInfo.Name);
                statusLabel.Text = "Gebruiker gecontroleerd. Kies hoe u deze gebruiker beveiligt en druk op Opslaan.";
            }
            catch (Exception ex)
            {
                Log.WriteLine(ex.Message, ex.StackTrace);
                await DisplayAlert("Loon Portaal", ex.Message, "OK");
            }
            finally
            {
                // Runs on every path, including the failed-validation return that has already
                // hidden the loading dialog.
                UserDialogs.Instance.HideLoading();
            }
        }

        async void OnOpslaanClicked(object sender, EventArgs e)
        {
            if (gevalideerdWachtwoord == null || inlogTypePicker.SelectedIndex < 0) return;
            if (inlogTypePicker.SelectedIndex == 0)
            {
                // The prompts accept any length, and the length is checked only after both
                // entries. With AantalCijfers 6, "12345" is refused.
                var pin1 = await UserDialogs.Instance.PromptAsync($"Kies een pincode van minimaal {LocalPincodeModel.AantalCijfers} cijfers", "Pincode instellen", "OK", "Annuleren", "", InputType.NumericPassword);
                if (!pin1.Ok) return;
                var pin2 = await UserDialogs.Instance.PromptAsync("Herhaal de pincode", "Pincode instellen", "OK", "Annuleren", "", InputType.NumericPassword);
                if (!pin2.Ok) return;
                if (pin1.Text != pin2.Text || pin1.Text.Length < LocalPincodeModel.AantalCijfers)
                {
                    await DisplayAlert("Pincode", "De pincodes zijn niet gelijk of te kort.", "OK");
                    return;
                }
                settings.InlogType = UserInlogType.PINCode;
                settings.SetGeheim(pin1.Text);
            }
            else if (inlogTypePicker.SelectedIndex == 1)
            {
                var authResult = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Loon Portaal", "Beveilig deze gebruiker met FaceID of TouchID"));
                if (!authResult.Authenticated) return;
                settings.InlogType = UserInlogType.FaceID;
                // After the biometric check passes, SetGeheim gets the settings' DeviceToken
                // rather than a code the user typed.
                settings.SetGeheim(settings.DeviceToken);
            }
            else
            {
                settings.InlogType = UserInlogType.Wachtwoord;
                // Locks with the portal password checked by Controleren.
                settings.SetGeheim(gevalideerdWachtwoord);
            }

            // Settings are written before the username list, and Laad then reloads them so the
            // status shows the new type.
            await SecureStorage.SetAsync(LoonPortaalLoginSettings.GetSecureStorageKeyForUser(settings.Gebruikersnaam), JsonConvert.SerializeObject(settings));
            var gebruikers = await GetGebruikers();
            // The Contains check keeps duplicates out when an existing user is saved again.
            if (!gebruikers.Contains(settings.Gebruikersnaam)) gebruikers.Add(settings.Gebruikersnaam);
            await SecureStorage.SetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE, JsonConvert.SerializeObject(gebruikers));
            await Laad(settings.Gebruikersnaam);
            UserDialogs.Instance.Toast("Instellingen opgeslagen");
        }

        async void OnVerwijderClicked(object sender, EventArgs e)
        {
            // Falls back to the entry text when no settings are loaded.
            var username = settings?.Gebruikersnaam ?? gebruikersnaamEntry.Text;
            if (!await DisplayAlert("Loon Portaal", $"Gebruiker {username} van dit apparaat verwijderen?", "Verwijderen", "Annuleren")) return;
            try
            {
                // A failed unregister is only logged; the local removal goes ahead anyway.
                await new LoonPortaalWebClient().UnregisterUser(username);
            }
            catch (Exception ex)
            {
                Log.WriteLine(ex.Message, ex.StackTrace);
            }
            SecureStorage.Remove(LoonPortaalLoginSettings.GetSecureStorageKeyForUser(username));
            var gebruikers = await GetGebruikers();
            gebruikers.Remove(username);
            await SecureStorage.SetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE, JsonConvert.SerializeObject(gebruikers));
            await Navigation.PopModalAsync();
        }
    }
}
