/*
 * Sets up the side menu page with the current user's name, the menu items and a dark-mode switch.
 * InitializeMenu must run after construction; until then ListView is null and the switch has no
 * handler.
 */
using System;
using AlviVio.Interfaces;
using AlviVio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppMenuContainer : ContentPage
	{
		public ListView ListView;

		public AppMenuContainer()
		{
			InitializeComponent();
		}

		public void InitializeMenu(bool hasAccessToTijdregistratie)
		{
			CurrentUserName.Text = App.CurrentUser.Naam;

			BindingContext = new MenuViewModel(App.CurrentUser.Usertype, hasAccessToTijdregistratie);
			ListView = MenuItemsListView;

			// Setting the state before subscribing keeps the initial value from triggering the
			// handler and flipping the theme.
			darkmodeToggle.IsToggled = App.CurrentAppTheme == Theme.Dark;
			darkmodeToggle.Toggled += OnDarkModeSwitchToggled;

			// The switch shows only on iOS 13 and up, or major version 8 and up elsewhere.
			if (DeviceInfo.Version.Major >= (Device.RuntimePlatform == Device.iOS ? 13 : 8))
			{
				darkModeLabel.IsVisible = true;
				darkmodeToggle.IsVisible = true;
			}
		}

		void OnDarkModeSwitchToggled(object sender, ToggledEventArgs e)
		{
			if (DeviceInfo.Version.Major >= (Device.RuntimePlatform == Device.iOS ? 13 : 8))
			{
				// Flips the stored theme rather than reading e.Value.
				App.CurrentAppTheme = App.CurrentAppTheme == Theme.Light ? Theme.Dark : Theme.Light;
				MessagingCenter.Send("AlviVioMenu", "ThemeModeChanged", App.CurrentAppTheme);
			}
		}
	}
}
