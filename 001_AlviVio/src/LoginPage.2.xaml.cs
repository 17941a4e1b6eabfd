using System;
using System.Diagnostics;
using System.Net.Http;
using AlviVio.Enums;
using AlviVio.Exceptions;
using AlviVio.Interfaces;
using AlviVio.Resx;
using AlviVio.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		string username;
		string password;
		bool foundmatch;

		private Button LoonPortaalSettingsButton;
		private Label langeInformatiePinCodeLabel;
		private StackLayout LayoutLoginWithUsername;
		private Button SelecteerGebruikerButton;
		private Entry gebruikersnaam;
		private Entry wachtwoord;
		private Xamarin.Forms.Switch isWachtwoordZichtbaarSwitch;
		private Button aanmeldButton;
		private StackLayout LayoutLoginWithCode;
		private ListView loginListView;
		private FlexLayout DebugAccountsLayout;
		private Button loginKroket;
		private Button loginBoef;
		private Button loginTestWG;
		private Button loginTestKlant;



		// Bij het openen van de LoginPage, wordt de volgende methode als eerste uitgevoerd
		public LoginPage ()
		{
			InitializeComponent();
			this.Appearing += OnAppearing;

		}

		// OnAppearing methode

		private void OnAppearing(object sender, EventArgs e)
		{
			// Must run before showCorrectControlsForLoginType, which compares username with
			// StoredUsers and may copy both fields into the entries.
			this.debuggingTime();
			this.setUserDetailsView();
			this.setDebugAccountButtons();
			this.showCorrectControlsForLoginType();

			// Als de eerste stap (Hoe wil je inloggen) is voltooid en er zijn meerdere gebruikers,
			// dan wordt geprobeerd met gebruikersgegevens in te loggen.
			Repository repo = new Repository();
			// The automatic attempt only happens after a successful boxed login has stored
			// LoginPageFirstTimeFinished as "True", and only when StoredUsers is neither empty nor
			// an empty JSON array.
			if (repo.GetLocalstorageItemAsString((int)LocalstorageItems.LoginPageFirstTimeFinished) == "True")
			{
				var users = repo.GetLocalstorageItemAsString((int)LocalstorageItems.StoredUsers);
				if (users != "" && users != "[]")
				{
					// Uses the username and password fields set by debuggingTime, not the text in
					// the entry fields.
					this.TryLoginAsync(username, password, (LoginType)Convert.ToInt32(GlobalVar.LoginType));
				}
			}

		}

		/// <summary>
		/// Setting username and password fields for debugging to ease the login process while building the app
		/// </summary>
		public void debuggingTime()
        {
			this.username = "testgebruiker@loonportaal.example";
			this.password = "<wachtwoord>";
		}

		/// <summary>
		/// Bepaald welke controls worden zichtbaar zijn, afhankelijk van het type inlog. (boxed/username)
		/// </summary>
		public void showCorrectControlsForLoginType()
        {
			// In Username mode a match fills both entries with the field values; with no match, an
			// empty username entry is also filled, and any other text in the entries is cleared.
			foundmatch = GlobalVar.StoredUsers.Contains(username);
            switch (GlobalVar.LoginType)
            {
		
				case "Username":
					this.LayoutLoginWithUsername.IsVisible = true;
					if (foundmatch)
					{
						gebruikersnaam.Text = username;
						wachtwoord.Text = password;
					}
					else if (gebruikersnaam.Text == "")
					{
						gebruikersnaam.Text = username;
						wachtwoord.Text = password;
					}
					else
					{
						gebruikersnaam.Text = "";
						wachtwoord.Text = "";
					}

					this.LayoutLoginWithCode.IsVisible = false;
					break;



				// Any login type other than "Username" shows the stored-user list instead of the
				// username and password fields.
				case "boxed": default:
					this.LayoutLoginWithUsername.IsVisible = false;
					this.LayoutLoginWithCode.IsVisible = true;
					
					break;
            }
			
        }

        // Voor iedere user in StoredUsers (naam + logintype, waarbij de logintype niet van belang is voor de weergave), zet een knop op het scherm voor die user. Dit retourneert dan een login met de user 'username' & 'password'
        public void setUserDetailsView()
        {



            var users = GlobalVar.StoredUsers;
			// With no stored users, the list is hidden and no template is built.
			if (users.Length > 0)
			{
				loginListView.IsVisible = (users.Length > 0);
				// Each row is requested at 55 units, so for example three users give a list height
				// of 165, leaving room around the 50-unit row grid.
				loginListView.HeightRequest = 55*users.Length;
				loginListView.ItemsSource = users;

				// One menu item instance is shared by every cell the template creates; its
				// CommandParameter is bound to the row's item so the delete handler receives that
				// user.
				MenuItem deleteMenuItem = new MenuItem();
				deleteMenuItem.Text = "Verwijder";
				deleteMenuItem.IsDestructive = true;

				DataTemplate loginDataTemplate = new DataTemplate(() =>
				{
					Grid grid = new Grid()
					{
						ColumnDefinitions = new ColumnDefinitionCollection(){new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
						HeightRequest = 50,
						VerticalOptions = LayoutOptions.Center,
						Margin = 0
					};

					Label naamLabel = new Label()
					{

						VerticalOptions = LayoutOptions.Center,
						FontSize = 16,
						Margin = 10,
					};
					naamLabel.FontFamily = "OpenSans";
					// Binds to a property named "naam" on each item in StoredUsers.
					naamLabel.SetBinding(Label.TextProperty, "naam");

					Image userImage = new Image() { Source = "user.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
					userImage.HorizontalOptions = LayoutOptions.EndAndExpand;

					grid.Children.Add(userImage, 0, 0);
					grid.Children.Add(naamLabel, 1, 0);
					grid.Children.Add(userImage, 3, 0);

					var viewCell = new ViewCell
					{
						View = grid,

					};

					viewCell.ContextActions.Add(deleteMenuItem);
					deleteMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
					deleteMenuItem.Clicked += OnMyListViewMenuDeleteClicked;
					return viewCell;
				});
				loginListView.ItemTemplate = loginDataTemplate;
			}
			else
            {
				loginListView.IsVisible = false;
            }
        }

		/// <summary>
		/// Zet op het scherm knoppen voor direct inloggen met de test-accounts, als dat gewenst is.
		/// Stelt ook de achtergrondkleuren in van deze knoppen.
		/// </summary>
		public void setDebugAccountButtons()
        {
			// The test-account buttons are shown only when debugging is on and the login type is
			// exactly "Boxed".
			if (GlobalVar.Debugging && GlobalVar.LoginType == "Boxed")
			{
				// Hier worden de Test / Debugging accounts gedefineerd en in de juiste achtergrond kleur gezet. 
				DebugAccountsLayout.IsVisible = true;
				loginKroket.BackgroundColor = Color.Red;
				loginKroket.TextColor = Color.White;
				loginBoef.BackgroundColor = Color.Red;
				loginBoef.TextColor = Color.White;
				loginTestWG.BackgroundColor = Color.Red;
				loginTestWG.TextColor = Color.White;
				loginTestKlant.BackgroundColor = Color.Red;
				loginTestKlant.TextColor = Color.White;
			}
			else
			{
				DebugAccountsLayout.IsVisible = false;
			}
		}



		public void OnUserSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// SelectedItem is null when a selection is cleared, so no user is selected in that
			// case.
			if (e.SelectedItem != null)
			{

				// Method heeft dezelfde naam als bij 'SelectUser', maar is een 'overloaded' methode en heeft een andere 'logic'.
				var item = (Models.Localstorage.User)e.SelectedItem;
				SelectUser(item.username);
			}
		}

		private void SelectUser(string username)
		{
			Repository repo = new Repository();
			// TemporaryLogin is removed and then stored as "false". LoginPageFirstTimeFinished is
			// also removed, so the next OnAppearing does not try an automatic login.
			repo.RemoveLocalStorageItemAsync((int)LocalstorageItems.TemporaryLogin);
			repo.SaveLocalStorageItemAsync((int)LocalstorageItems.TemporaryLogin, "false");
			repo.SaveLocalStorageItemAsync((int)LocalstorageItems.SelectedUser, username);
			repo.RemoveLocalStorageItemAsync((int)LocalstorageItems.LoginPageFirstTimeFinished);

			var mainPage = new MasterDetailPage()
			{
				Detail = new NavigationPage(new StartPage())
			};
			// Replaces the whole navigation root, so this page cannot be reached with Back.
			App.Current.MainPage = mainPage;
		}

		public async void TryLoginAsync(string username, string password, LoginType loginType, bool loggingIn = false)
        {

			Repository repository = new Repository();
			// IsLoggingIn stays "True" until the finally block resets it, so other parts of the
			// app can tell a login attempt is in progress.
			repository.SaveLocalStorageItemAsync((int)LocalstorageItems.IsLoggingIn, "True");
			// Het is belangerijk om te weten hoe er een inlogpoging wordt gedaan. Username / Boxed ... Als deze wordt opgeslagen in de locale storage, kan het worden opgehaald in de andere delen van de applicatie.

			GlobalVar.HttpClient = new HttpClient();
			GlobalVar.HttpMethod = new Models.Http.HttpMethod();
			try
			{
				object postObject;
                switch (loginType)
                {
					case LoginType.Boxed:
						// In boxed mode the entered number is sent as the password, and username
						// and checksum are sent as empty strings.
						postObject = new
						{
							username = "",

							password,
							checksum = "",
							device = await AppCenter.GetPushNotificationToken()
						};
						break;
					case LoginType.Username: default:
						postObject = new
						{
							username,
							password,
							device = await AppCenter.GetPushNotificationToken()
						};
						break;
				}


				var response = await GlobalVar.HttpMethod.PostHttp($"{GlobalVar.ApiPath}Account/MobileLogin", true, postObject);

				// A null response and the literal text "Inloggen niet geslaagd" are both treated
				// as unknown credentials, which shows the alert in the NotFind handler.
				if (response == null || response.ToString() == "Inloggen niet geslaagd") throw new NotFind();
				dynamic jsonResult = JsonConvert.DeserializeObject(response);
				// The body is parsed a second time untyped so that a "PF003" code can be detected
				// before mapping to the User model; that code sends the flow to the
				// PasswordExpired handler, which opens the profile page instead of the start page.
				if ((string)jsonResult["Code"] == "PF003") throw new PasswordExpired(username, password, loginType);

				var result = JsonConvert.DeserializeObject<Models.ApiObjects.User>(response);
				
				GlobalVar.MobileLoginId = result.Mobilelogin.MobileloginId;
				GlobalVar.UserId = result.UserId;
				
				// The ids are stored in local storage as well as in GlobalVar, so they can be read
				// after GlobalVar is reset.
				repository.SaveLocalStorageItemAsync((int)LocalstorageItems.MobileLoginId, result.Mobilelogin.MobileloginId.ToString());
				repository.SaveLocalStorageItemAsync((int)LocalstorageItems.SelectedUser, username);
				repository.SaveLocalStorageItemAsync((int)LocalstorageItems.UserId, result.UserId.ToString());

				// Settings are requested with the MobileLoginId received just now, so this call
				// must follow the login response.
				response = await GlobalVar.HttpMethod.GetHttp($"{GlobalVar.ApiPath}Account/GetSettings/{GlobalVar.MobileLoginId}", true);
				await repository.SaveAccountSettingsAsync(response);
                switch (loginType)
                {
					case LoginType.Boxed:
						// Marks the first boxed login as done, which lets OnAppearing try an
						// automatic login later.
						repository.SaveLocalStorageItemAsync((int)LocalstorageItems.LoginPageFirstTimeFinished, "True");
						Navigation.PushModalAsync(new HowToLoginPage(), false);
						break;
					case LoginType.Username: default:
						repository.SaveLocalStorageItemAsync((int)LocalstorageItems.TemporaryLogin, "true");
                        var mainPage = new MasterDetailPage()
						{
							Detail = new NavigationPage(new StartPage())
						};
						

						// Application properties are saved before MainPage is replaced, while this
						// page is still the root.
						await Application.Current.SavePropertiesAsync();

						App.Current.MainPage = mainPage;
						break;
				}

			}
			catch (PasswordExpired ePE)
			{
				// A login with an expired password is still stored as temporary, and the profile
				// page opens in the mode for an empty current password.
				repository.SaveLocalStorageItemAsync((int)LocalstorageItems.TemporaryLogin, "true");
				var mainPage = new MasterDetailPage()
				{
					Detail = new NavigationPage(new ProfilePage(true, ePE.Username, Models.User.UpdateProfile.CurrentPasswordEmpty))

				};
				await Application.Current.SavePropertiesAsync();

				App.Current.MainPage = mainPage;
			}
			catch (NotFind)
			{
				await this.DisplayAlert("Let op!", "De opgegeven combinatie van gebruikersnaam en wachtwoord is niet bij ons bekend.", "Ok");

				// Geen wachtwoord of gebruikersnaam ingegeven: Focus op het invoerveld terugzetten
				if (username == "") gebruikersnaam.Focus();
				// If both fields are empty, the password field gets focus last.
				if (password == "") wachtwoord.Focus();
			}
			catch (Exception exception)
			{
				// Other failures are only written to debug output, and the user sees no message.
				Debug.WriteLine(exception.Message);
				return;
			}
			finally
			{
				// Runs after every outcome, including the early return in the general catch, so
				// IsLoggingIn is set back to "False" once the attempt ends.
				await repository.SaveLocalStorageItemAsync((int)LocalstorageItems.IsLoggingIn, "False");
			}
		}

		void OnLoginButtonClicked(object sender, EventArgs e)
		{
            switch (GlobalVar.LoginType)
            {
                case "Username":
					TryLoginAsync(gebruikersnaam.Text, wachtwoord.Text, LoginType.Username);
					break;
                default: case "boxed":
					TryLoginAsync(loginNummer.Text, loginPincode.Text, LoginType.Boxed);
					break;
			}
			
		}


		void OnLoonPortaalSettingsPressed(object sender, EventArgs e)
		{
			Navigation.PushModalAsync(new SettingsPage());
		}

		void OnKiesGebruikerClicked(object sender, EventArgs e)
        {
			LayoutLoginWithCode.IsVisible = false;
			LayoutLoginWithUsername.IsVisible = false;
			
			// Clears the stored users and the list source before the same layout is shown again.
			GlobalVar.StoredUsers = null;
			loginListView.ItemsSource = null;

            switch (GlobalVar.LoginType)
			{
                case "Username":
                    LayoutLoginWithCode.IsVisible = false;
                    LayoutLoginWithUsername.IsVisible = true;
                    break;
                default: case "boxed":
                    LayoutLoginWithCode.IsVisible = true;
                    LayoutLoginWithUsername.IsVisible = false;
                    break;
            }

        }

		public void OnInformatieClicked(object sender, EventArgs e)
		{
			DisplayInformationOnLastUsedMethod();
		}

		public void DisplayInformationOnLastUsedMethod()
        {
			// Als de gebruiker ooit met een pincode en/of biometrische gegevens heeft ingelogd...
			switch (GlobalVar.BiometricType)
			{
				// The info text depends on the biometric type last used and, for fingerprint, on
				// the platform.
				case Plugin.Fingerprint.Abstractions.AuthenticationType.Fingerprint:
                    switch (Device.RuntimePlatform)
                    {
						case Device.Android:
							langeInformatiePinCodeLabel.Text = "Via 'Instellingen' kunt u aangeven dat u met uw gebruikersnaam en wachtwoordwilt inloggen. Dan is deze knop ook beschikbaar.";
							break;
                        default:
							langeInformatiePinCodeLabel.Text = "Via 'Instellingen' kunt u aangeven dat u met een pincode of met FaceID of TouchID wilt inloggen. Dan is deze knop ook beschikbaar.";
							break;
                    }
					break;
				case Plugin.Fingerprint.Abstractions.AuthenticationType.Face:
                    switch (Device.RuntimePlatform)
                    {
                        default:
							langeInformatiePinCodeLabel.Text = "Via 'Instellingen' kunt u aangeven dat u met uw gebruikersnaam en wachtwoord of met FaceID/TouchID wilt inloggen. Dan is deze knop ook beschikbaar.";
							break;
                    }
					break;
                default:
					langeInformatiePinCodeLabel.Text = "Via 'Instellingen' kunt u aangeven dat u met een pincode of met FaceID/TouchID wilt inloggen. Dan is deze knop ook beschikbaar.";
					break;
			}
		}

		void OnMyListViewMenuDeleteClicked(object sender, EventArgs e)
		{
			var userToRemove = ((MenuItem)sender).CommandParameter;
			// Only rows that hold a Localstorage.User are handled.
			if (userToRemove.GetType() == typeof(Models.Localstorage.User))
			{
				var username = (((Models.Localstorage.User)userToRemove).username);
                foreach (var user in loginListView.ItemsSource)
                {
					// Pak uit de Collectie users alle gebruikers die ongelijk zijn aan username ... En dan dus de user afvinken.
					GlobalVar.StoredUsers = ((Models.Localstorage.User)user).username != username ? ((Models.Localstorage.User)user).username : "";

				}
				loginListView.ItemsSource = GlobalVar.StoredUsers;
			}
		}

		void OnGebruikersnaamEnterPressed(object sender, EventArgs e)
        {
			wachtwoord.Focus();
		}

		void OnWachtwoordEnterPressed(object sender, EventArgs e)
        {
			// Pressing Enter in the password field has the same effect as pressing the Aanmelden
			// button.
			OnLoginButtonClicked(new object(), new EventArgs());
        }

		/// <summary>
		/// This builds the page in code. An extra top row is 30 units high on iOS and 0 elsewhere,
		/// followed by seven Auto rows and a Star row. The two login layouts share row 5, and only
		/// one of them is visible at a time.
		/// </summary>
		private void InitializeComponent()
		{
			Title = "Mijn AlviVio";
			this.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");

			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Device.RuntimePlatform == Device.iOS ? 30 : 0) });
			for (int rij = 0; rij < 7; rij++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });

			// Bovenbalk met de knoppen voor instellingen en informatie
			StackLayout bovenbalkLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetRow(bovenbalkLayout, 1);
			Grid.SetColumn(bovenbalkLayout, 1);

			LoonPortaalSettingsButton = new Button
			{
				Text = "\uE4E5",
				FontFamily = "FAS",
				FontSize = 26,
				Padding = new Thickness(20, 15),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			LoonPortaalSettingsButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			LoonPortaalSettingsButton.SetDynamicResource(BackgroundColorProperty, "Success");
			LoonPortaalSettingsButton.Pressed += OnLoonPortaalSettingsPressed;
			bovenbalkLayout.Children.Add(LoonPortaalSettingsButton);

			Button informatieButton = new Button
			{
				Text = "\uF05A",
				FontFamily = "FAS",
				FontSize = 26,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			informatieButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			informatieButton.SetDynamicResource(BackgroundColorProperty, "Primary");
			informatieButton.Pressed += OnInformatieClicked;
			bovenbalkLayout.Children.Add(informatieButton);
			grid.Children.Add(bovenbalkLayout);

			langeInformatiePinCodeLabel = new Label
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Text = "Via 'Instellingen' kunt u aangeven dat u met een pincode of met FaceID of TouchID wilt inloggen. Dan is deze knop ook beschikbaar.",
				Padding = new Thickness(5)
			};
			langeInformatiePinCodeLabel.SetDynamicResource(BackgroundColorProperty, "Info");
			langeInformatiePinCodeLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
			Grid.SetRow(langeInformatiePinCodeLabel, 2);
			Grid.SetColumn(langeInformatiePinCodeLabel, 0);
			Grid.SetColumnSpan(langeInformatiePinCodeLabel, 3);
			grid.Children.Add(langeInformatiePinCodeLabel);

			Label titelLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				FontSize = 50,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				FormattedText = new FormattedString
				{
					Spans =
					{
						new Span { Text = "Mijn\n" },
						new Span { Text = "Alvivio" }
					}
				}
			};
			titelLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			Grid.SetRow(titelLabel, 3);
			Grid.SetColumn(titelLabel, 1);
			grid.Children.Add(titelLabel);

			// Inloggen met gebruikersnaam en wachtwoord
			LayoutLoginWithUsername = new StackLayout();
			Grid.SetRow(LayoutLoginWithUsername, 5);
			Grid.SetColumn(LayoutLoginWithUsername, 1);

			SelecteerGebruikerButton = new Button
			{
				Text = "Kies een gebruiker",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				VerticalOptions = LayoutOptions.FillAndExpand,
				IsVisible = true,
				Margin = new Thickness(0, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			SelecteerGebruikerButton.Pressed += OnKiesGebruikerClicked;
			SelecteerGebruikerButton.SetDynamicResource(BackgroundColorProperty, "LoginButtonColor");
			SelecteerGebruikerButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			LayoutLoginWithUsername.Children.Add(SelecteerGebruikerButton);

			StackLayout gebruikersnaamLayout = new StackLayout { Spacing = 10 };
			Label gebruikersnaamLabel = new Label
			{
				Text = "Gebruikersnaam",
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			gebruikersnaamLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			gebruikersnaamLayout.Children.Add(gebruikersnaamLabel);

			gebruikersnaam = new Entry
			{
				Keyboard = Keyboard.Email,
				PlaceholderColor = Device.RuntimePlatform == Device.Android ? Color.White : Color.Default,
				BackgroundColor = Device.RuntimePlatform == Device.Android ? Color.FromHex("#11ffffff") : Color.Default,
				TextColor = Device.RuntimePlatform == Device.Android ? Color.White : Color.Default
			};
			gebruikersnaam.Completed += OnGebruikersnaamEnterPressed;
			gebruikersnaam.Effects.Add(new AutofillEffect { Type = AutofillContentType.Username });
			gebruikersnaamLayout.Children.Add(gebruikersnaam);
			LayoutLoginWithUsername.Children.Add(gebruikersnaamLayout);

			isWachtwoordZichtbaarSwitch = new Xamarin.Forms.Switch
			{
				HorizontalOptions = LayoutOptions.Start,
				IsToggled = false
			};
			isWachtwoordZichtbaarSwitch.SetDynamicResource(Xamarin.Forms.Switch.OnColorProperty, "SwitchIsOnColor");

			StackLayout wachtwoordLayout = new StackLayout { Spacing = 10 };
			Label wachtwoordLabel = new Label
			{
				Text = "Wachtwoord",
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			wachtwoordLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			wachtwoordLayout.Children.Add(wachtwoordLabel);

			wachtwoord = new Entry
			{
				Keyboard = Keyboard.Default,
				IsPassword = true,
				BackgroundColor = Device.RuntimePlatform == Device.Android ? Color.FromHex("#11ffffff") : Color.Default,
				TextColor = Device.RuntimePlatform == Device.Android ? Color.White : Color.Default
			};
			wachtwoord.Completed += OnWachtwoordEnterPressed;
			wachtwoord.Effects.Add(new AutofillEffect { Type = AutofillContentType.Password });

			// Het wachtwoord wordt getoond zolang de schakelaar 'Toon wachtwoord' aan staat
			DataTrigger toonWachtwoordTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("IsToggled", source: isWachtwoordZichtbaarSwitch),
				Value = "True"
			};
			toonWachtwoordTrigger.Setters.Add(new Setter { Property = Entry.IsPasswordProperty, Value = false });
			wachtwoord.Triggers.Add(toonWachtwoordTrigger);

			DataTrigger verbergWachtwoordTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("IsToggled", source: isWachtwoordZichtbaarSwitch),
				Value = "False"
			};
			verbergWachtwoordTrigger.Setters.Add(new Setter { Property = Entry.IsPasswordProperty, Value = true });
			wachtwoord.Triggers.Add(verbergWachtwoordTrigger);

			wachtwoordLayout.Children.Add(wachtwoord);
			LayoutLoginWithUsername.Children.Add(wachtwoordLayout);

			StackLayout toonWachtwoordLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				IsVisible = false,
				Spacing = 10
			};
			toonWachtwoordLayout.Children.Add(isWachtwoordZichtbaarSwitch);
			Label toonWachtwoordLabel = new Label
			{
				Text = "Toon wachtwoord",
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 15
			};
			toonWachtwoordLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			toonWachtwoordLayout.Children.Add(toonWachtwoordLabel);
			LayoutLoginWithUsername.Children.Add(toonWachtwoordLayout);

			aanmeldButton = new Button
			{
				Margin = new Thickness(0, 20),
				Text = "Aanmelden",
				FontSize = 20,
				HeightRequest = 85
			};
			aanmeldButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			aanmeldButton.SetDynamicResource(BackgroundColorProperty, "LoginButtonColor");
			aanmeldButton.Clicked += OnLoginButtonClicked;
			LayoutLoginWithUsername.Children.Add(aanmeldButton);
			grid.Children.Add(LayoutLoginWithUsername);

			// Inloggen als een eerder opgeslagen gebruiker
			LayoutLoginWithCode = new StackLayout();
			Grid.SetRow(LayoutLoginWithCode, 5);
			Grid.SetColumn(LayoutLoginWithCode, 1);

			Label inloggenAlsLabel = new Label
			{
				Text = "Inloggen als ...",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = 21,
				Margin = new Thickness(5, 15, 5, 5)
			};
			inloggenAlsLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			LayoutLoginWithCode.Children.Add(inloggenAlsLabel);

			loginListView = new ListView
			{
				HasUnevenRows = true
			};
			loginListView.SetDynamicResource(BackgroundColorProperty, "Primary");
			loginListView.ItemSelected += OnUserSelected;
			LayoutLoginWithCode.Children.Add(loginListView);
			grid.Children.Add(LayoutLoginWithCode);

			// Knoppen voor de test-accounts
			DebugAccountsLayout = new FlexLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				HeightRequest = 50
			};
			Grid.SetColumn(DebugAccountsLayout, 1);
			Grid.SetRow(DebugAccountsLayout, 7);

			Button maakTestAccountButton(string tekst)
			{
				return new Button
				{
					Margin = new Thickness(5),
					Padding = new Thickness(5),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = tekst,
					TextColor = Color.White,
					BackgroundColor = Color.Red
				};
			}

			loginKroket = maakTestAccountButton("F. Kroket");
			DebugAccountsLayout.Children.Add(loginKroket);
			loginBoef = maakTestAccountButton("B. Boef");
			DebugAccountsLayout.Children.Add(loginBoef);
			loginTestWG = maakTestAccountButton("Test Beheer");
			DebugAccountsLayout.Children.Add(loginTestWG);
			loginTestKlant = maakTestAccountButton("123456");
			DebugAccountsLayout.Children.Add(loginTestKlant);
			grid.Children.Add(DebugAccountsLayout);

			Content = grid;
		}


	}
}
