using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlviVio.DataStores;
using Newtonsoft.Json;
using AlviVio.Utilities;
using AlviVio.Models;
using System.Threading;
using System.Linq;
using Acr.UserDialogs;
using System.IO;
using XamForms.Controls;
using Plugin.Media;
using static AlviVio.Models.PersoonsDocumenten;
using Plugin.PushNotification;
using Newtonsoft.Json.Linq;
using AlviVio.Resx;

namespace AlviVio.Pages.DetailPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TijdregistratieWerkgeverPage : ContentPage
	{
		Tijdregistratie _geselecteerdetijdregistratie = new Tijdregistratie();

		Dictionary<int, CalendarioEvent> _events = new Dictionary<int, CalendarioEvent>();

		public int Weeknummer { get; set; }
		public int ManagementrapportSubtype { get; set; }
		public int ActiveStep { get; set; } = 0;
		public int WeeknummerDGSelector { get; set; }
		public int WeeknummerRapportage { get; set; }
		public int UrennormOfParttimefactorToggleTimer { get; set; }

		public int UrennormOfParttimefactorToggleHour { get; set; }

		public int Stap1number { get; set; } = 0;
		public int Stap2number { get; set; } = 0;
		public int Stap3number { get; set; } = 0;
		public int Stap4number { get; set; } = 0;
		public int Stap5number { get; set; } = 0;

		public int Stap1lastnumber { get; set; } = 0;
		public int Stap2lastnumber { get; set; } = 0;
		public int Stap3lastnumber { get; set; } = 0;
		public int Stap4lastnumber { get; set; } = 0;
		public int Stap5lastnumber { get; set; } = 0;

		public bool IsOpenen { get; set; } = false;

		bool _lccalendaritemselected = false;


		public List<string> WeekOpties { get; set; } = new List<string>();

		public List<string> WeekOptiesDGSelector { get; set; } = new List<string>();

		public List<string> WeekOptiesRapportageMain { get; set; } = new List<string>();
		public List<string> WeekOptiesRapportage { get; set; } = new List<string>();

		public List<KeyValuePair<int, string>> ManagementrapportTypeOpties { get; set; } = new List<KeyValuePair<int, string>>();
		public List<KeyValuePair<int, string>> ManagementrapportSubtypeOpties { get; set; } = new List<KeyValuePair<int, string>>();

		public TijdregistratieWerkgeverPage(Tijdregistratie tijdregistratie)
		{
			var managementrapportSelectorMain = new KeyValuePair<int, string>(-1, "Selecteer een rapport: ");
			ManagementrapportTypeOpties.Add(managementrapportSelectorMain);

			var managementrapportSelector = new KeyValuePair<int, string>(-1, "Selecteer een subtype: ");
			ManagementrapportSubtypeOpties.Add(managementrapportSelector);

			var managementrapport = new KeyValuePair<int, string>(0, AppResources.ManagementrapportString);
			ManagementrapportTypeOpties.Add(managementrapport);

			var managementrapportAfwijkingenLooncomponenten = new KeyValuePair<int, string>(0, AppResources.ManagementrapportAfwijkingenLooncomponentenString);
			ManagementrapportSubtypeOpties.Add(managementrapportAfwijkingenLooncomponenten);

			var managementrapportDetailLooncomponent = new KeyValuePair<int, string>(1, AppResources.ManagementrapportDetailLooncomponentString);
			ManagementrapportSubtypeOpties.Add(managementrapportDetailLooncomponent);

			var managementrapportLooncomponent = new KeyValuePair<int, string>(2, AppResources.ManagementrapportLooncomponentString);
			ManagementrapportSubtypeOpties.Add(managementrapportLooncomponent);

			var managementrapportOnregelmatigheden = new KeyValuePair<int, string>(4, AppResources.ManagementrapportOnregelmatighedenString);
			ManagementrapportSubtypeOpties.Add(managementrapportOnregelmatigheden);

			var managementrapportOvertredingen = new KeyValuePair<int, string>(5, AppResources.ManagementrapportOvertredingenString);
			ManagementrapportSubtypeOpties.Add(managementrapportOvertredingen);

			var managementrapportSamenvatting = new KeyValuePair<int, string>(6, AppResources.ManagementrapportSamenvattingString);
			ManagementrapportSubtypeOpties.Add(managementrapportSamenvatting);

			var managementrapportUitzonderingen = new KeyValuePair<int, string>(7, AppResources.ManagementrapportUitzonderingenString);
			ManagementrapportSubtypeOpties.Add(managementrapportUitzonderingen);

			var managementrapportVerschillendeDienstverbanden = new KeyValuePair<int, string>(8, AppResources.ManagementrapportVerschillendeDienstverbandenString);
			ManagementrapportSubtypeOpties.Add(managementrapportVerschillendeDienstverbanden);

			var managementrapportVerantwoording = new KeyValuePair<int, string>(9, AppResources.ManagementrapportVerantwoordingString);
			ManagementrapportSubtypeOpties.Add(managementrapportVerantwoording);

			var managementrapportVerschillendeUrennormen = new KeyValuePair<int, string>(10, AppResources.ManagementrapportVerschillendeUrennormenString);
			ManagementrapportSubtypeOpties.Add(managementrapportVerschillendeUrennormen);

			var klokkenCorrectieRapport = new KeyValuePair<int, string>(11, AppResources.KlokkenCorrectieRapportString);
			ManagementrapportTypeOpties.Add(klokkenCorrectieRapport);

			var reistijdenWSNRapport = new KeyValuePair<int, string>(12, AppResources.ReistijdenWSNRapportString);
			ManagementrapportTypeOpties.Add(reistijdenWSNRapport);

			var managementRapportUren = new KeyValuePair<int, string>(13, AppResources.ManagementrapportUrenString);
			ManagementrapportTypeOpties.Add(managementRapportUren);

			var managementRapportPersoneel = new KeyValuePair<int, string>(14, AppResources.ManagementRapportPersoneelString);
			ManagementrapportTypeOpties.Add(managementRapportPersoneel);

			ImageResourceExtension editWhiteImageSource = (ImageResourceExtension)Application.Current.Resources["EditButtonImageWhite"];
			EditButtonImage.Source = (FileImageSource)editWhiteImageSource.ProvideValue(new Xamarin.Forms.Xaml.Internals.XamlServiceProvider());

			ImageResourceExtension deleteWhiteImageSource = (ImageResourceExtension)Application.Current.Resources["WerkinstructieDeleteButton"];
			DeleteButtonImage.Source = (FileImageSource)deleteWhiteImageSource.ProvideValue(new Xamarin.Forms.Xaml.Internals.XamlServiceProvider());

			MessagingCenter.Subscribe<TijdregistratieWerkgeverPage, int>(this, "ChangeWeeknummer", async (send, value) =>
			{
				await GetTijdregistratieEvents(value);
                await GetLooncomponentenEvents(value);
            });

            MessagingCenter.Subscribe<TijdregistratieWerkgeverPage, int[]>(this, "ChangeWeeknummerMulti", async (send, value) =>
            {
                await GetTijdregistratieEvents(value[0]);
                await GetLooncomponentenEvents(value[0]);
            });

			MessagingCenter.Subscribe<TijdregistratieWerkgeverPage, string>(this, "SwipedLeft", async (send, value) =>
			{
				var swipedRecord = ((Tijdregistratie)send.BindingContext);

				if (value == "Definitief" && ((swipedRecord.IsVolledigVerwerkt && (!swipedRecord.HasEigenWerkschemaFile || swipedRecord.IsWerkschemaVerwerkt)) || swipedRecord.HasWijzigingen))
				{
					var answer = await DisplayAlert(AppResources.DefinitiefeTijdregistratieString, AppResources.DefinitiefeTijdregistratieMessageString, AppResources.OKString, AppResources.AnnulerenString);
					if (answer)
					{
						var ret = await TijdregistratieDataStore.AddItemAsync(swipedRecord);

                        if (ret != null)
                        {
                            int totaalDefinitieveDagenTotalen = 0;
                            var tijdregistratiesAll = (await TijdregistratieDataStore.GetItemsAsync(true, null, null, ret.MedewerkerId, false)).Where(w => ret.TeVerwerkenJaaren.Any(j => j.Jaar == w.DatumRegistratie.Year)).ToList();

                            foreach (TeVerwerkenJaar jaar in ret.TeVerwerkenJaaren)
                            {
                                int totaalDefinitieveDagen = tijdregistratiesAll.Where(w => w.IsTbvLoonverwerking && w.DatumRegistratie.Date <= ret.TotenmetDatum.Date && w.DatumRegistratie.Year == jaar.Jaar).Count();
                                totaalDefinitieveDagenTotalen = totaalDefinitieveDagenTotalen + totaalDefinitieveDagen;

                                if (totaalDefinitieveDagen == new DateTime(jaar.Jaar, 12, 31).DayOfYear && DateTime.Now.Year != jaar.Jaar)
                                {
#if DEBUG
                                    await APIConnection.APIConnection.SavePushNotification(new PushNotificationOut()
                                    {
                                        Destination = "ALLUSERSINPAYROLLADMINTEST",
                                        Title = AppResources.DefinitiefeTijdregistratieTitleString,
                                        Text = AppResources.DefinitiefeTijdregistratieBodyString(swipedRecord.Medewerker.Persoon.VolledigeNaam),
                                        Badge = 1,
                                        Goto = "TijdregistratieWerkgeverOpenPage",
                                        TitleResource = "DefinitiefeTijdregistratieTitleString",
                                        TextResource = $"DefinitiefeTijdregistratieBodyString_{swipedRecord.Medewerker.Persoon.VolledigeNaam}"
                                    });
#else
                                    await APIConnection.APIConnection.SavePushNotification(new PushNotificationOut()
                                    {
                                        Destination = "ALLUSERSINPAYROLLADMIN",
                                        Title = AppResources.DefinitiefeTijdregistratieTitleString,
                                        Text = AppResources.DefinitiefeTijdregistratieBodyString(swipedRecord.Medewerker.Persoon.VolledigeNaam),
                                        Badge = 1,
                                        Goto = "TijdregistratieWerkgeverOpenPage",
                                        TitleResource = "DefinitiefeTijdregistratieTitleString",
                                        TextResource = $"DefinitiefeTijdregistratieBodyString_{swipedRecord.Medewerker.Persoon.VolledigeNaam}"
                                    });
#endif


                                    break;
                                }
                            }
                        }
					}
				}
			});
		}

        string dagnaamVandaag = "    ";

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (WeekOpties.Count == 0)
			{
				WeekOpties.Add(AppResources.HuidigeWeekString);
				WeekOpties.Add($"{AppResources.HuidigeWeekString} + 1");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} + 2");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} + 3");

				WeekOpties.Add("");

				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 1");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 2");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 3");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 4");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 5");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 6");
				WeekOpties.Add($"{AppResources.HuidigeWeekString} - 7");
		
				WeekOpties.Add("");
				WeekOpties.Add(AppResources.AlleWekenString);

				ManagementrapportCrossAfwijkingenLooncomponenten.TextFormat = AppResources.AfwijkingenLooncomponentenString;
				ManagementrapportCrossAfwijkingenLooncomponenten.TextFormat = AppResources.AfwijkingenLooncomponentenString;
				ManagementrapportCrossDetailLooncomponent.TextFormat = AppResources.DetailLooncomponentString;
				ManagementrapportCrossLooncomponent.TextFormat = AppResources.LooncomponentenString;
				ManagementrapportCrossOnregelmatigheden.TextFormat = AppResources.OnregelmatighedenString;
				ManagementrapportCrossOvertredingen.TextFormat = AppResources.OvertredingenString;
				ManagementrapportCrossSamenvatting.TextFormat = AppResources.SamenvattingString;
				ManagementrapportCrossUitzonderingen.TextFormat = AppResources.UitzonderingenString;
				ManagementrapportCrossVerschillendeDienstverbanden.TextFormat = AppResources.VerschillendeDienstverbandenString;
				ManagementrapportCrossVerantwoording.TextFormat = AppResources.VerantwoordingString;
				ManagementrapportCrossVerschillendeUrennormen.TextFormat = AppResources.VerschillendeUrennormenString;

				KlokkenCorrectieRapportCross.TextFormat = AppResources.KlokkenCorrectieRapportString;
				ReistijdenWSNRapportCross.TextFormat = AppResources.ReistijdenWSNRapportString;

				WekenSelector.ItemSource = WeekOpties;

				if (string.IsNullOrEmpty(ToestemmingData.Current.VolledigeNaam))
				{
					TaalHeader.Text = "";
					WelkomHeader.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ToestemmingData.Current.Voorletters);
				}
				else
				{
					TaalHeader.Text = ", ";
					WelkomHeader.Text = ToestemmingData.Current.ContactpersoonNaam;
				}
			}

			ButtonToevoegenIsVisible = true;

			StackLayoutDagregistratieSelector.IsVisible = false;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();



			if (BindingContext != null)
			{
				_geselecteerdetijdregistratie = (Tijdregistratie)BindingContext;
			}
		}

		public static bool WaitForFirstLoadDone(int iMaxWaitTimeInMillis, Func<bool> breakCondition)
		{
			const int iDefaultWaitTime = 250; //Default Value (ms)

			if (breakCondition == null)
			{
				throw new ArgumentNullException("Kan geen default waarde aannemen voor een delegate. Het argument breakCondition moet gevuld zijn.");
			}

			//Wanneer er geen limiet is opgegeven voor de wachttijd
			if (iMaxWaitTimeInMillis == default)
			{
				while (!breakCondition.Invoke())
				{
					Thread.Sleep(iDefaultWaitTime);
				}

				return true;
			}

			//Wanneer er wel een limiet is opgegeven
			while (!breakCondition.Invoke())
			{

				if (iMaxWaitTimeInMillis > 0)
				{
					Thread.Sleep(iDefaultWaitTime);
					iMaxWaitTimeInMillis = iMaxWaitTimeInMillis - iDefaultWaitTime;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		public static List<KeyValuePair<int, string>> WaitForFirst(int iMaxWaitTimeInMillis, Func<List<KeyValuePair<int, string>>> breakCondition)
		{
			const int iDefaultWaitTime = 250; //Default Value (ms)

			if (breakCondition == null)
			{
				throw new ArgumentNullException("Kan geen default waarde aannemen voor een delegate. Het argument breakCondition moet gevuld zijn.");
			}

			//Wanneer er geen limiet is opgegeven voor de wachttijd
			if (iMaxWaitTimeInMillis == default)
			{
				while (breakCondition.Invoke() == null)
				{
					Thread.Sleep(iDefaultWaitTime);
				}

				return breakCondition.Invoke();
			}

			//Wanneer er wel een limiet is opgegeven
			while (breakCondition.Invoke() == null)
			{

				if (iMaxWaitTimeInMillis > 0)
				{
					Thread.Sleep(iDefaultWaitTime);
					iMaxWaitTimeInMillis = iMaxWaitTimeInMillis - iDefaultWaitTime;
				}
				else
				{
					return null;
				}
			}

			return breakCondition.Invoke();
		}

		private void ButtonPage_LongPressing(object sender, FormsGestureEventArgs e)
		{
		}

		private void ButtonPage_ShortTapped(object sender, FormsGestureEventArgs e)
		{
		}

		private void ImageButtonToevoegen_Clicked(object sender, EventArgs e)
		{
			TijdregistratieWerkgever tijdregistratieWerkgever = new TijdregistratieWerkgever(new Tijdregistratie()
			{
				BeginDatum = GetBeginDatumVanWeek(),
				SoortWerktijd = Tijdregistratie.SoortWerktijdEnum.Normaal,
			}, Weeknummer);
			tijdregistratieWerkgever.Header = AppResources.NieuweSchaalVerhogingString;
			MessagingCenter.Subscribe<TijdregistratieWerkgever, int[]>(this, "UpdateTijdregistratieList", async (send, value) =>
			{
                await GetTijdregistratieEvents(value[0]);
            });

			MessagingCenter.Subscribe<TijdregistratieWerkgever, int[]>(this, "UpdateLooncomponentList", async (send, value) =>
			{
                await GetLooncomponentenEvents(value[0]);
            });
			Navigation.PushAsync(tijdregistratieWerkgever);
		}

        private async void RapportFrame_SwipedAsync(object sender, EventArgs e)
        {


            var tijdregistratieList = await TijdregistratieDataStore.GetItemsAsync(false, Weeknummer, null);

            tijdregistratieList = tijdregistratieList.Where(w => w.MedewerkerId == TijdregistratieMedewerker.MedewerkerId).ToList();

            List<KeyValuePair<int, DateTime>> WeeknummerTotenmetdatum = new List<KeyValuePair<int, DateTime>>();

            DateTime basedate = default;

            foreach (Tijdregistratie item in tijdregistratieList)
            {
                if (basedate == default || basedate < item.TotenmetDatum)
                {
                    WeeknummerTotenmetdatum.Add(new KeyValuePair<int, DateTime>(item.GetWeekOfYear(), item.TotenmetDatum));

                    basedate = item.TotenmetDatum;
                }
            }

            WeeknummerTotenmetdatum.Reverse();
            WeekOptiesRapportage = WeeknummerTotenmetdatum.Select(s => $"Week {s.Key.ToString().PadLeft(2, '0')} {s.Value.ToString("dd-MM-yyyy")}").ToList();
            DienstverbandPicker.ItemsSource = WeekOptiesRapportage;

            SwitchPageControl.IsVisible = false;
            StackLayoutRapportageInstellingen.IsVisible = true;

            TijdregistratieMedewerker = (await MedewerkerDataStore.GetItemAsync(TijdregistratieMedewerker.MedewerkerId));

            MedewerkerPicker.ItemsSource = ToestemmingCodeData.Current.SoortDienstverbandWerknemers;
            MedewerkerPicker.SelectedItem = TijdregistratieMedewerker.Dienstverbanden.OrderByDescending(o => o.DatumInDienst).FirstOrDefault();

            ManagementrapportMainPicker.ItemsSource = ManagementrapportTypeOpties;

            WeeknummerRapportage = Weeknummer;

            Autorisatie aut = (await AutorisatieDataStore.GetItemsAsync(true, null, AppResources.ManagementrapportageMedewerkerCode)).FirstOrDefault();


            var recht = ToestemmingCodeData.Current.AutorisatieMaskerList.Where(w => aut.FunctieCode.Contains(w.FunctieCode)).FirstOrDefault();

            if (recht != null)
            {
                if (recht.ToestemmingLooncomponenten)
                {
                    KeyValuePair<int, string> dienstverbandPickerItem = new KeyValuePair<int, string>(-1, AppResources.SelecteerWeek);

                    DienstverbandPicker.SelectedItem = dienstverbandPickerItem;
                    MedewerkerPicker.SelectedItem = ToestemmingCodeData.Current.SoortDienstverbandWerknemers.FirstOrDefault(w => w.SoortDienstverbandTbvMedewerkerId == TijdregistratieMedewerker.Dienstverbanden.FirstOrDefault().SoortDienstverbandTbvMedewerkerId);
                }
            }
        }

		public async Task<bool> GetTijdregistratieEvents(int value)
		{
            List<Tijdregistratie> tijdregistratieList = await TijdregistratieDataStore.GetItemsAsync(false, value, null);
            WeeknummerDGSelector = value;
			_events = new Dictionary<int, CalendarioEvent>();
			StackLayoutTijdregistraties.Children.Clear();

			var beginSelectedDate = GetBeginDatumVanWeek();
			for (int i = 0; i < 7; i++)
			{
				var currentSelectedDate = beginSelectedDate.AddDays(i);
				_events.Add(i, new CalendarioEvent
				{
					Events = new List<EventInfo> { new EventInfo { DefinitiefStatus = "#FFFFFF", IsRener = false, OvertredingStatus = "", Title = "" } },
					Date = currentSelectedDate,
					BackgroundColor = Color.White
				});
			}

			tijdregistratieList = tijdregistratieList.Where(w => w.MedewerkerId == TijdregistratieMedewerker.MedewerkerId).ToList();



			int keyIndex = 0;
            foreach (Tijdregistratie item in tijdregistratieList)
            {
                TapGestureRecognizer swipetap = new TapGestureRecognizer();

                swipetap.Tapped +=
                    async (s, e) =>
                    {
                        if (item.Looncomponenten != null)
                        {
                            item.Looncomponenten = new ObservableCollection<Looncomponent>(item.Looncomponenten.OrderBy(o => o.BeginDatum));

                            var tijdregistratieDetail = new TijdregistratieDetail(item, getToBeshowsValues());
							tijdregistratieDetail.Header = AppResources.UrenregistratieString;
							MessagingCenter.Unsubscribe<TijdregistratieDetail, int[]>(this, "UpdateTijdregistratieList");
							MessagingCenter.Subscribe<TijdregistratieDetail, int[]>(this, "UpdateTijdregistratieList", async (send, weeknummers) =>
							{
								var result = await GetTijdregistratieEvents(weeknummers[0]);
                                bool resultLoon = await GetLooncomponentenEvents(weeknummers[0]);

                                var manipulated = (await TijdregistratieDataStore.GetItemsAsync(false, item.Weeknummer)).Where(w => w.TijdregistratieId == item.TijdregistratieId).FirstOrDefault();

                                if (manipulated.IsFinal)
                                {
                                    manipulated.IsAfgekeurd = true;
                                    manipulated.HasWijzigingen = true;
                                    await APIConnection.APIConnection.UpdateTijdregistratie(manipulated, weeknummers[0]);

                                    dagnaamVandaag = DateTime.Now.ToString("ddd");

                                    DisplayAlert(AppResources.DefinitieveUrenString, AppResources.DefinitieveUrenMessageString(dagnaamVandaag, DateTime.Now.ToString("dd-MM-yyyy"), manipulated.DatumRegistratie.Date.ToString("dd-MM-yyyy")), AppResources.OKString);
                                }
                            });
							Navigation.PushAsync(tijdregistratieDetail);
						}
					};
				
				var parent = new WrapPanel { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.Transparent, Children = { new Label { WidthRequest = 30, TextColor = Color.Transparent, Text = $"{((int)item.DatumRegistratie.Date.DayOfWeek == 0 ? 6 : (int)item.DatumRegistratie.Date.DayOfWeek - 1)}", Margin = new Thickness(0, 0, 27, 0) }, new Label { WidthRequest = 30, Text = $" {item.DatumRegistratie.Date.DayOfWeek.ToString().Substring(0, 3)}", VerticalOptions = LayoutOptions.Center }, new Label { WidthRequest = 30, Text = $" {item.DatumRegistratie.Hour.ToString().PadLeft(2, '0')}:{item.DatumRegistratie.Minute.ToString().PadLeft(2, '0')}", Margin = new Thickness(0, 0, 10, 0), VerticalOptions = LayoutOptions.Center } } };

                if (item.IsVolledigVerwerkt && (!item.HasEigenWerkschemaFile || item.IsWerkschemaVerwerkt))
                {
                    SvgCachedImage FinalRecordImage = new SvgCachedImage();
                    var tapGestureRecognizerInfo = new TapGestureRecognizer();
                    tapGestureRecognizerInfo.Tapped += (s, e) =>
                    {
                        tapGestueRecognizerInfoTapped(s, e, item, StackLayoutTijdregistraties.Children.Count);
                    };
                    FinalRecordImage.GestureRecognizers.Add(tapGestureRecognizerInfo);
                    if (!item.IsVolledigGewijzigd)
                    {
                        FinalRecordImage.BackgroundColor = (Color)Resources["BackgroundTransparent"];
                        SvgCachedImage InfoRecordImage = new SvgCachedImage();
                        InfoRecordImage.Source = (ImageSource)Application.Current.Resources["InfoRecordImage"];
                        InfoRecordImage.Margin = new Thickness(8, 0, -18, 0);
                        InfoRecordImage.BackgroundColor = (Color)Resources["BackgroundTransparent"];
                        InfoRecordImage.GestureRecognizers.Add(tapGestureRecognizerInfo);
                        parent.WidthRequest = 85;

                        var tapGestureRecognizerInfoDisplayAlert = new TapGestureRecognizer();
                        tapGestureRecognizerInfoDisplayAlert.Tapped +=
                            async (s, e) =>
                            {
                                await DisplayAlert($"{item.DatumRegistratie.Date.WeekNumber()}", item.NietVerwerktOpmerkingHistorie, AppResources.OKString);
                            };
                        InfoRecordImage.GestureRecognizers.Add(tapGestureRecognizerInfoDisplayAlert);

                        parent.Children.Add(InfoRecordImage);
                    }
                    else if (item.HasWijzigingen)
                    {
                        FinalRecordImage.BackgroundColor = (Color)Resources["BackgroundTransparent"];
                        SvgCachedImage HasMutationsImage = new SvgCachedImage();
                        HasMutationsImage.Margin = new Thickness(8, 0, -18, 0);
                        HasMutationsImage.Source = (ImageSource)Application.Current.Resources["Undo"];
                        HasMutationsImage.BackgroundColor = (Color)Resources["BackgroundTransparent"];

                        HasMutationsImage.GestureRecognizers.Add(tapGestureRecognizerInfo);
                        parent.WidthRequest = 85;

                        parent.Children.Add(HasMutationsImage);
                    }
                    else
                    {
						FinalRecordImage.BackgroundColor = (Color)Resources["BackgroundTransparent"];
					}

                    parent.WidthRequest = 70;
                    parent.Children.Add(FinalRecordImage);
                }
                else
                {
                    FrameTijdregistratie scheduleFrame = new FrameTijdregistratie { Margin = new Thickness(16, 0, 0, 0), HasShadow = false };
                    scheduleFrame.BindingContext = item;
                    scheduleFrame.AreaNaamChanged += new EventHandler<AreaNaamEventArg>(TijdregistratieFrame_AreaNaamChanged);
                    scheduleFrame.SwipedLeft += ScheduleFrame_SwipedLeft;

                    SvgCachedImage ClassImage = new SvgCachedImage();
                    ClassImage.Source = (ImageSource)Application.Current.Resources["ClassImage"];
                    var tapGestureRecognizerClassImage = new TapGestureRecognizer();
                    tapGestureRecognizerClassImage.Tapped +=
                        (s, e) =>
                        {
                            tapGestueRecognizerInfoTapped(s, e, item, StackLayoutTijdregistraties.Children.Count);
                        };
                    ClassImage.GestureRecognizers.Add(tapGestureRecognizerClassImage);
                    SvgCachedImage LabelFinalImage = new SvgCachedImage();
                    var tapGestureRecognizerLabelFinal = new TapGestureRecognizer();
                    tapGestureRecognizerLabelFinal.Tapped +=
                        async (s, e) =>
                        {
                            await DisplayAlert(AppResources.DefinitieveTijdregistratieString, AppResources.DefinitieveTijdregistratieMessageString, AppResources.OKString);
                        };
                    LabelFinalImage.GestureRecognizers.Add(tapGestureRecognizerLabelFinal);
                    LabelFinalImage.Source = (ImageSource)Application.Current.Resources["MatchUnmatchImage"];
                    LabelFinalImage.Aspect = Aspect.AspectFit;

                    if (item.HasWijzigingen)
                    {
                        item.DefinitiefHasImage = "Undo";
                        SvgCachedImage HasMutationsImage = new SvgCachedImage();
                        HasMutationsImage.Margin = new Thickness(8, 0, -18, 0);
                        HasMutationsImage.Source = (ImageSource)Application.Current.Resources["Undo"];
                        HasMutationsImage.BackgroundColor = (Color)Resources["BackgroundTransparent"];

                        HasMutationsImage.GestureRecognizers.Add(tapGestureRecognizerClassImage);
                        parent.WidthRequest = 85;

                        parent.Children.Add(HasMutationsImage);
                    }
                    else
                    {
                        item.DefinitiefHasImage = null;
                    }

                    parent.WidthRequest = 70;
                    parent.Children.Add(LabelFinalImage);
                }


                SvgCachedImage CheckEmptyImage = new SvgCachedImage();

                if (item.HasErrorsInGevalAllesNormaal)
                {
                    CheckEmptyImage.Source = (ImageSource)Application.Current.Resources["WarningImage"];
                }
                else
                {
                    CheckEmptyImage.Source = (ImageSource)Application.Current.Resources["OkImage"];
                    CheckEmptyImage.HeightRequest = 21;
                    CheckEmptyImage.WidthRequest = 21;
                }

                parent.WidthRequest = 95;
                parent.Children.Add(CheckEmptyImage);

                SwipeWrapFrame swipewrapframe = new SwipeWrapFrame(swipetap, parent);

                StackLayoutTijdregistraties.Children.Add(swipewrapframe);

                keyIndex++;
            }

            foreach (KeyValuePair<int, CalendarioEvent> item in _events)
            {
                if (item.Value.Events.Count == 0)
                {
                    item.Value.Events.Add(new EventInfo { DefinitiefStatus = "#FFFFFF", IsRener = false, OvertredingStatus = "", Title = "" });
                }
            }

            Calendar.ItemsSource = _events;

            var beginSelected = GetBeginDatumVanWeek();
            var eindDatumSelected = beginSelected.AddDays(6);
            TextWeeknummerDatumvan.Text = beginSelected.ToString("dd-MM-yyyy");
            TextWeeknummerDatumtm.Text = eindDatumSelected.ToString("dd-MM-yyyy");

            return true;
        }

        public async Task<bool> GetLooncomponentenEvents(int weeknummer)
        {
            var looncomponentList = await LooncomponentDataStore.GetItemsAsync(true, ToestemmingData.Current.PersoonId, null);
            looncomponentList = looncomponentList.Where(w => w.WeekVan <= weeknummer && weeknummer <= w.WeekTot).ToList();

            var lonentadministratieHistorie = await HistorieDataStore.GetItemsAsync(false, AppResources.LoonEntAdministratieHistorieString);
            lonentadministratieHistorie = lonentadministratieHistorie.Where(w => w.HistorieTabel == AppResources.PersoonsDocumentenEntiteitNaamString && w.Kolomnaam == AppResources.AkkoordLonenTotenmetString && w.InhoudOud == weeknummer.ToString()).OrderBy(o => o.DatumTijd).ToList();

            LonenData.Current.LonenToestemming = lonentadministratieHistorie.Any() ? DateTime.Now.ToString(AppResources.IndefinitieveTijdString) != lonentadministratieHistorie.FirstOrDefault().InhoudNieuw ? lonentadministratieHistorie.FirstOrDefault().InhoudNieuw == "true" : false : false;

            List<TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfout> toelichting = new List<TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfout>();

            foreach (var item in looncomponentList.Where(w => !string.IsNullOrEmpty(w.ToelichtingTijdregistratieWerkgever)).ToList())
            {
                TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfout foutToelichting = JsonConvert.DeserializeObject<TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfout>(item.ToelichtingTijdregistratieWerkgever);

                if (foutToelichting.IsError && !(foutToelichting.Tijdregistratie.Medewerker.Persoon.PersoonId == TijdregistratieMedewerker.MedewerkerId))
				{
					toelichting.Add(foutToelichting);
				}
			}

			StackLayoutLooncomponentDagen.Children.Clear();

			int keyIndex = 0;

			if (toelichting.Count > 0)
			{
				foreach (TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfout item in toelichting.OrderBy(o => o.Tijdregistratie.DatumRegistratie.Date))
                {
                    TapGestureRecognizer swipetap = new TapGestureRecognizer();

                    swipetap.Tapped +=
                        async (s, e) =>
                        {
                            if (ToestemmingCodeData.Current.LooncomponentenMagMutatenList.Length > 0)
                            {
                                var tijdregistratieMedewerker = (await MedewerkerDataStore.GetItemsAsync(true)).Where(w => w.Persoon.PersoonId == TijdregistratieMedewerker.MedewerkerId).FirstOrDefault();
                                if (!item.Tijdregistratie.IsFinal)
                                {
                                    await Navigation.PushAsync(new TijdregistratieLooncomponentPageWerkgever(item.Tijdregistratie, tijdregistratieMedewerker.Dienstverbanden.ToList(), item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent));
                                    MessagingCenter.Subscribe<TijdregistratieLooncomponentPageWerkgever, int>(this, "UpdateLooncomponentList", async (send, value) =>
                                    {
                                        bool result = await GetLooncomponentenEvents(value);
                                    });
                                }
                                else
                                {
                                    var answer = await DisplayAlert(AppResources.DefinitiefAfkeurenString, AppResources.DefinitiefAfkeurenMessageString, AppResources.OKString, AppResources.AnnulerenString);
                                    if (answer)
                                    {
                                        item.Tijdregistratie.IsFinal = false;
                                        item.Tijdregistratie.HasWijzigingen = true;

                                        var opgeslagen = (await TijdregistratieDataStore.UpdateItemAsync(item.Tijdregistratie));

                                        MessagingCenter.Send(this, "UpdateTijdregistratieList", new int[] { opgeslagen.Weeknummer });

                                        var tijdregistratieMedewerker1 = (await MedewerkerDataStore.GetItemsAsync(true)).Where(w => w.Persoon.PersoonId == TijdregistratieMedewerker.MedewerkerId).FirstOrDefault();

                                        if (!item.Tijdregistratie.IsFinal)
                                        {
                                            await Navigation.PushAsync(new TijdregistratieLooncomponentPageWerkgever(item.Tijdregistratie, tijdregistratieMedewerker1.Dienstverbanden.ToList(), item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent));
                                            MessagingCenter.Subscribe<TijdregistratieLooncomponentPageWerkgever, int>(this, "UpdateLooncomponentList", async (send, value) =>
                                            {
                                                bool result = await GetLooncomponentenEvents(value);
                                            });
                                        }
                                        else
                                        {
                                            var answer2 = await DisplayAlert(AppResources.DefinitiefAfkeurenString, AppResources.DefinitiefAfkeurenMessageString, AppResources.OKString, AppResources.AnnulerenString);
                                            if (answer2)
                                            {
                                                item.Tijdregistratie.IsFinal = false;
                                                item.Tijdregistratie.HasWijzigingen = true;

                                                var opnieuwOpgeslagen = (await TijdregistratieDataStore.UpdateItemAsync(item.Tijdregistratie));

                                                MessagingCenter.Send(this, "UpdateTijdregistratieList", opnieuwOpgeslagen.Weeknummer);

                                                var tijdregistratieMedewerker2 = (await MedewerkerDataStore.GetItemsAsync(true)).Where(w => w.Persoon.PersoonId == TijdregistratieMedewerker.MedewerkerId).FirstOrDefault();

                                                if (!item.Tijdregistratie.IsFinal)
                                                {
                                                    await Navigation.PushAsync(new TijdregistratieLooncomponentPageWerkgever(item.Tijdregistratie, tijdregistratieMedewerker2.Dienstverbanden.ToList(), item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent));
                                                    MessagingCenter.Subscribe<TijdregistratieLooncomponentPageWerkgever, int>(this, "UpdateLooncomponentList", async (send, value) =>
                                                    {
                                                        bool result = await GetLooncomponentenEvents(value);
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        };

                    var parent = new WrapPanel { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.Transparent, Children = { new Label { WidthRequest = 30, TextColor = Color.Transparent, Text = $"{((int)item.Tijdregistratie.DatumRegistratie.Date.DayOfWeek == 0 ? 6 : (int)item.Tijdregistratie.DatumRegistratie.Date.DayOfWeek - 1)}", Margin = new Thickness(0, 0, 27, 0) }, new Label { WidthRequest = 30, Text = $" {item.Tijdregistratie.DatumRegistratie.DayOfWeek.ToString().Substring(0, 3)}", VerticalOptions = LayoutOptions.Center } } };
                    var showWerknemer = toelichting.Select(s => s.Tijdregistratie).Distinct().OrderBy(o => o.DatumRegistratie.Date);

                    if (showWerknemer.Count() > 1)
					{
						var persoonVolledigeNaam = ToestemmingCodeData.Current.SoortDienstverbandWerknemers.Where(w => w.SoortDienstverbandTbvMedewerkerId == item.Tijdregistratie.Medewerker.Dienstverbanden.FirstOrDefault().SoortDienstverbandTbvMedewerkerId).FirstOrDefault().WerknemerNaam;

						parent.Children.Add(new Label { WidthRequest = 30, Text = $" {persoonVolledigeNaam}", VerticalOptions = LayoutOptions.Center });
					}

                    if (SwitchToegevoegdAfgekeurd.IsToggled && item.Tijdregistratie.IsVolledigVerwerkt)
                    {
                        SvgCachedImage finalRecordImage = new SvgCachedImage();
                        finalRecordImage.Source = (ImageSource)Application.Current.Resources["Ok"];
                        parent.Children.Add(finalRecordImage);
                    }
                    else if (!SwitchToegevoegdAfgekeurd.IsToggled && item.Tijdregistratie.IsVolledigVerwerkt)
                    {
                        SvgCachedImage finalRecordImage = new SvgCachedImage();
                        finalRecordImage.Source = (ImageSource)Application.Current.Resources["Error"];
                        parent.Children.Add(finalRecordImage);
                    }

                    if (SwitchToegevoegdAfgekeurd.IsToggled)
                    {

                        FrameTijdregistratie scheduleFrame = new FrameTijdregistratie { Margin = new Thickness(16, 0, 0, 0), HasShadow = false };
                        scheduleFrame.BindingContext = item;
                        scheduleFrame.AreaNaamChanged += new EventHandler<AreaNaamEventArg>(TijdregistratieFrame_AreaNaamChanged);

                        var lcviewcell = new Looncomponent.LooncomponentViewCell();
                        lcviewcell.Height = 82;
                        lcviewcell.BindingContextChanged +=
                            (s, e) =>
                            {
                                var lccv = (Looncomponent.LooncomponentViewCell)s;
                                var lc = (Looncomponent.LooncomponentViewCell)lccv.BindingContext;

                                item.Kleur = lc.Color;
                            };

                        SvgCachedImage LabelFinalImage = new SvgCachedImage();
                        LabelFinalImage.Source = (ImageSource)Application.Current.Resources["RedCross"];
                        LabelFinalImage.Aspect = Aspect.AspectFit;
                        LabelFinalImage.WidthRequest = 21;
                        LabelFinalImage.HeightRequest = 21;
                        TapGestureRecognizer LabelFinalImageTap = new TapGestureRecognizer();
                        async void tapHandlerLooncomponent(object s, EventArgs args)
                        {
                            var looncomponent = (TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfout)scheduleFrame.BindingContext;

                            if (looncomponent.Looncomponent.FileManager != null && looncomponent.Looncomponent.FileManager.Length > 0)
                            {
                                if (Convert.ToInt32(looncomponent.Looncomponent.BestandsgrootteTotaalKB) > 5120)
                                {
                                    var answer = await DisplayAlert(AppResources.GrootBestandString, AppResources.GrootBestandMessageString($"{Convert.ToInt32(looncomponent.Looncomponent.BestandsgrootteTotaalKB) / 1024}"), AppResources.OKString, AppResources.AnnulerenString);
                                    if (answer)
                                    {
                                        UserDialogs.Instance.ShowLoading(AppResources.CheckingForLatestFileString);

                                        DownloadableDataStore downloadableDataStore = new DownloadableDataStore();
                                                                               
                                        DownloadableData downloadableData = new DownloadableData()
                                        {
                                            MedewerkerId = 1,
                                            EerskomendeUitbetalingsdatum = DateTime.Now,
                                            Weeknummer = looncomponent.Looncomponent.WeekVan,
                                            Type = "Looncomponent",
                                            PersoonEmailAdres = (from x in looncomponent.Looncomponent.LCFilesTBVCriterias
                                                                 where x.File.BestandsnaamVanDatabase == looncomponent.Looncomponent.FileManager
                                                                 select x.File.BestandlogischeNaam).FirstOrDefault(),
                                            SoortMateriaalId = 1,
                                            BestandsnaamVanDatabase = looncomponent.Looncomponent.FileManager,
                                            FileType = (from x in looncomponent.Looncomponent.LCFilesTBVCriterias
                                                        where x.File.BestandsnaamVanDatabase == looncomponent.Looncomponent.FileManager
                                                        select x.File.ExtensieBestand).FirstOrDefault(),
                                            InfoOnly = false,
                                            MedewerkerVoorAangemaakt = 0,
                                            EmailSendDateTime = DateTime.Now
                                        };

                                        await downloadableDataStore.AddItemAsync(downloadableData);
                                        UserDialogs.Instance.HideLoading();
                                    }
                                }

                                await Navigation.PushAsync(new TijdregistratieLooncomponentPageWerkgever(looncomponent.Looncomponent, looncomponent.Tijdregistratie));
                                MessagingCenter.Subscribe<TijdregistratieLooncomponentPageWerkgever, int>(this, "UpdateLooncomponentList", async (send, value) =>
                                {
                                        bool result = await GetLooncomponentenEvents(value);
                                });
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();

                                await Navigation.PushAsync(new TijdregistratieLooncomponentPageWerkgever(looncomponent.Looncomponent, looncomponent.Tijdregistratie));
                                MessagingCenter.Subscribe<TijdregistratieLooncomponentPageWerkgever, int>(this, "UpdateLooncomponentList", async (send, value) =>
                                {
                                    bool result = await GetLooncomponentenEvents(value);
                                });
                            }
                        }
                        LabelFinalImageTap.Tapped += tapHandlerLooncomponent;
                        LabelFinalImage.GestureRecognizers.Add(LabelFinalImageTap);

                        parent.Children.Add(LabelFinalImage);

                        parent.WidthRequest = 55;

                        scheduleFrame.Content = parent;
                        scheduleFrame.VerticalOptions = LayoutOptions.Fill;

                        lcviewcell.View = scheduleFrame;

                        lcviewcell.VerticalOptions = LayoutOptions.Fill;
                        scheduleFrame.TappedLooncomponent += tapHandlerLooncomponent;

                        lcviewcell.BindingContext = new Looncomponent.LooncomponentViewCell()
                        {
                            Color = item.Color,
                            Looncomponent = item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent,
                            SoortLooncomponentMatchIt = item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent.SoortLooncomponent.MatchIt,
                            LooncomponentNaam = item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent.SoortLooncomponent.Omschrijving,
                            Tijdregistratie = item.Tijdregistratie,
                            IsStandaardLooncomponent = item.TijdregistratieEditEigenWerkschemaStatusBronHistorieOmschrijvingfouts[0].LooncomponentHistorie.Looncomponent.SoortLooncomponent.MatchIt > 99
                        };

                        SwipeWrapFrame swipewrapframe = new SwipeWrapFrame(swipetap, scheduleFrame);
                        if (SwitchToegevoegdAfgekeurd.IsToggled)
                        {
                            StackLayoutLooncomponentDagen.Children.Add(swipewrapframe);
                        }

                        keyIndex++;
                    }
                }
            }
            else if (SwitchToegevoegdAfgekeurd.IsToggled)
            {
                SvgCachedImage LabelFinalImage = new SvgCachedImage();
                LabelFinalImage.GestureRecognizers.Add(new TapGestureRecognizer());
                LabelFinalImage.Source = (ImageSource)Application.Current.Resources["OkImage"];
                LabelFinalImage.Aspect = Aspect.AspectFit;
                LabelFinalImage.WidthRequest = 21;
                LabelFinalImage.HeightRequest = 21;
                LabelFinalImage.Opacity = 100;
                var parent = new WrapPanel { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.Transparent, Children = { new Label { WidthRequest = 30, TextColor = Color.Transparent, Text = "-1", Margin = new Thickness(0, 0, 27, 0) }, new Label { WidthRequest = 30, Text = $" {AppResources.AlleslijkString}", VerticalOptions = LayoutOptions.Center } } };

                parent.Children.Add(LabelFinalImage);

                StackLayoutLooncomponentDagen.Children.Add(parent);
            }

            LabelFoutmeldingDatum.Text = string.Empty;

            return true;
        }

        private async void ScheduleFrame_SwipedLeft(object sender, EventArgs e)
        {
            var frame = (FrameTijdregistratie)sender;

            if (ToestemmingData.Current.PersoonId != ((Tijdregistratie)frame.BindingContext).Medewerker.Persoon.PersoonId)
            {
                MessagingCenter.Send(this, "SwipedLeft", "Definitief");

                FrameScreenAndroid.Content = ToestemmingData.Current.SoortDienstverbandLijstInkomensverhouding.FirstOrDefault()._lcviewcell.View;
				FrameScreenAndroid.IsVisible = false;
			}
		}

		private async void TijdregistratieFrame_AreaNaamChanged(object sender, AreaNaamEventArg e)
		{
			if (e.Source is Tijdregistratie)
			{
				var answer = await DisplayAlert(AppResources.DefinitieveTijdregistratieString, AppResources.DefinitieveTijdregistratieMessageString, AppResources.OKString, AppResources.AnnulerenString);
				if (answer)
				{
					var tijdregistratie = (Tijdregistratie)e.Source;
					tijdregistratie.IsFinal = true;

					await TijdregistratieDataStore.UpdateItemAsync(tijdregistratie);
					var nonHandlingTijdregistratieList = await TijdregistratieDataStore.GetItemsAsync(true, Weeknummer, null);
				}
			}
		}

		private void tapGestueRecognizerInfoTapped(object sender, EventArgs e, Tijdregistratie item, int count)
		{
            StackLayoutTijdregistraties.IsVisible = true;
            StackLayoutLooncomponentDagen.IsVisible = false;

            OpenClose.ItemsSource = count;
        }

        private void RadioButtonControl_RadioButtonChanged(object sender, Auke.XF.RadioButton.Core.RadioEventArgs e)
        {
            if (AukeRadioButtonControl.SelectedButton == AukeRapportage.Button)
            {
                SwitchPageControl.IsVisible = true;
                StackLayoutRapportageInstellingen.IsVisible = false;

                StackLayoutRapportage.IsVisible = true;
                StackLayoutTijdregistraties.IsVisible = false;
                StackLayoutLooncomponentDagen.IsVisible = false;
            }
            else
            {
                SwitchPageControl.IsVisible = true;
                StackLayoutRapportageInstellingen.IsVisible = false;

                StackLayoutRapportage.IsVisible = false;
                StackLayoutTijdregistraties.IsVisible = true;
                StackLayoutLooncomponentDagen.IsVisible = false;

                if (SwitchToegevoegdAfgekeurd != null)
                {
                    SwitchToegevoegdAfgekeurd.IsToggled = false;
                    LabelSwitchToegevoegdAfgekeurd.Text = AppResources.ToegevoegdeUrencorrectiesString;
                }
            }
        }

        private async void RapportFrameClose_Swiped(object sender, EventArgs e)
        {
            var tijdregistratieList = await TijdregistratieDataStore.GetItemsAsync(false, Weeknummer, null);

            tijdregistratieList = tijdregistratieList.Where(w => w.MedewerkerId == TijdregistratieMedewerker.MedewerkerId).ToList();

            List<KeyValuePair<int, DateTime>> WeeknummerTotenmetdatum = new List<KeyValuePair<int, DateTime>>();

            DateTime basedate = default;

            foreach (Tijdregistratie item in tijdregistratieList)
            {
                if (basedate == default || basedate < item.TotenmetDatum)
                {
                    WeeknummerTotenmetdatum.Add(new KeyValuePair<int, DateTime>(item.GetWeekOfYear(), item.TotenmetDatum));

                    basedate = item.TotenmetDatum;
                }
            }

            WeeknummerTotenmetdatum.Reverse();
            WeekOptiesRapportage = WeeknummerTotenmetdatum.Select(s => $"Week {s.Key.ToString().PadLeft(2, '0')} {s.Value.ToString("dd-MM-yyyy")}").ToList();
            DienstverbandPicker.ItemsSource = WeekOptiesRapportage;

            SwitchPageControl.IsVisible = false;
            StackLayoutRapportageInstellingen.IsVisible = true;
        }

		private bool getToBeshowsValues()
		{
			var beginSelectedDateItem = GetBeginDatumVanWeek();

			return ToBeShow(1.0 * (50.0 / 1), 1.0 * (50.0 / 1), beginSelectedDateItem) && ToBeShow(1.0 * (50.0 / 1), 1.0 * (50.0 / 1), beginSelectedDateItem) && ToBeShow(1.0 * (50.0 / 1), 1.0 * (50.0 / 1), beginSelectedDateItem);
		}

		private bool ToBeShow(double multipler, double time, DateTime datumPeriode)
		{
			try
			{
				PrognoseMedewerkerStackLayout.IsVisible = false;
				PrognoseOutput.Text = "";

				var prognoseData = new PrognoseData();

				if (ToestemmingData.Current.DatabaseNaam == "VALTENO" || ToestemmingData.Current.Functie.Contains("DPA00"))
				{
					PrognoseData.Current.Berekeningsoort = 4;
				}
				else if (ToestemmingData.Current.DatabaseNaam == "BRILEREL")
				{
					PrognoseData.Current.Berekeningsoort = 7;
				}
				else
				{
					PrognoseData.Current.Berekeningsoort = 1;
				}

				double cumulativewerktijd = 0;
				for (int i = 0; i < 100; i++)
				{
					var uurloon = PrognoseData.Current.UurloondeclaratieToestemming;
					var parttimeFactor = PrognoseData.Current.DienstverbandUrennorm;
					var searchPeriodeLengthType = PrognoseData.Current.DienstverbandPeriodeeenheid;
					var urennormCalcType = PrognoseData.Current.Urennormhistorieberekeningswijze;
					var urennormType = PrognoseData.Current.UrennormType;
					var maxUrennorm = PrognoseData.Current.UrennormMax;
					var werkbaarUren = PrognoseData.Current.UrennormNorm;
					var plusUrennorm = PrognoseData.Current.Urennormplushistoriewerkbaarintotaalaantaluren;
					var berekeningsoort = PrognoseData.Current.Berekeningsoort;
					var urennormPeriode = PrognoseData.Current.UrennormPeriode;
					var taal = PrognoseData.Current.Taal;

					var prognose = DependencyService.Get<Utilities.IPrognoseHelper>().SalarisLib(uurloon, parttimeFactor, searchPeriodeLengthType, urennormType, maxUrennorm, werkbaarUren, plusUrennorm, berekeningsoort, urennormPeriode, time, datumPeriode, taal);
					var maximalewerktijd = prognoseData.GetMaximaleWerktijd(uurloon, parttimeFactor, searchPeriodeLengthType, urennormCalcType, urennormType, maxUrennorm, werkbaarUren, plusUrennorm, berekeningsoort, urennormPeriode, time, datumPeriode, taal);

					cumulativewerktijd += (double)PrognoseData.Current.Werktijd;

					if (PrognoseData.Current.Outputmeldingcode == 13)
					{
						if (time > (double)maximalewerktijd && multipler != 1.0 * (50.0 / 1))
						{
							TooltipView.SetIsVisible(StackLayoutMain, true);

							return false;
						}
						else if (time <= (double)maximalewerktijd && multipler != 1.0 * (50.0 / 1))
						{
							time = time / multipler;
						}
						else
						{
							TooltipView.SetIsVisible(StackLayoutMain, true);

							return false;
						}
					}

					if (PrognoseData.Current.Berekeningsoort != 5)
					{
						if (PrognoseData.Current.Berekeningstype == 4)
						{
							if (cumulativewerktijd >= PrognoseData.Current.UrennormPeriodeMinimaleWerktijdStart && cumulativewerktijd <= PrognoseData.Current.UrennormPeriodeMinimaleWerktijdEnd)
							{
								return true;
							}
						}
						else
						{
							if (PrognoseData.Current.Inconsistentiecode == 1)
							{
								return true;
							}
						}

						return true;
					}
				}
				TooltipView.SetIsVisible(StackLayoutMain, true);

				return false;
			}
			catch (Exception ek)
			{

				throw;
			}
		}

private void ListViewLooncomponentenAanpassenClicked(object sender, EventArgs e)
{
    var looncomponentPage = new TijdregistratieLooncomponentPage();
    looncomponentPage.Header = "Looncomponent";

    var tijdregistratie = (Tijdregistratie)((Button)sender).BindingContext;

    MessagingCenter.Subscribe<TijdregistratieLooncomponentPage, Tijdregistratie>(this, "PostCalenderItem", async (send, tijdregistratieDetail) =>
    {
        tijdregistratieDetail.Weeknummer = Weeknummer;


        var calendarPageUpdate = await TijdregistratieDataStore.UpdateItemAsync(tijdregistratieDetail);

        var beginSelectedDateItem = GetBeginDatumVanWeek();
        var dagIndex = (int)tijdregistratie.DatumRegistratie.DayOfWeek == 0 ? 6 : (int)tijdregistratie.DatumRegistratie.DayOfWeek - 1;
        var selectedDateItem = beginSelectedDateItem.AddDays(dagIndex);

        var calDayItem = _events[dagIndex];

        Tijdregistratie model = calDayItem.SelectedItem == null ? null : (Tijdregistratie)calDayItem.SelectedItem;

        if (calendarPageUpdate.Looncomponenten != null)
        {
            calendarPageUpdate.Looncomponenten = new ObservableCollection<Looncomponent>(tijdregistratieDetail.Looncomponenten.OrderBy(o => o.BeginDatum));
        }

        _events[dagIndex] = new CalendarioEvent
        {
            Events = calDayItem.Events,
            SelectedItem = calendarPageUpdate,
            Date = selectedDateItem,
            BackgroundColor = StatusDefinitiefToekennenOfRener(calendarPageUpdate) == "#FFFFFF" ? (Color)Resources["PrimaryColorBackground"] : Color.FromHex(StatusDefinitiefToekennenOfRener(calendarPageUpdate))
        };

        await loadCalendarioEvents(Calendar.BindingContext);

        _lccalendaritemselected = false;

        Calendar.BindingContext = _events[dagIndex];
        Calendar.CommandParameter = model;

        await Navigation.PushAsync(new TijdregistratieDetail(calendarPageUpdate));

        if (ToestemmingCodeData.Current.AutorisatieMaskerList.Select(s => s.ToestemmingLooncomponenten).FirstOrDefault() == true)
        {
            MessagingCenter.Send(this, "UploadFile", calendarPageUpdate);
        }

    });

    Navigation.PushAsync(looncomponentPage);

}

private async Task loadCalendarioEvents(object bindingContext)
{
    var calendarPage = (Calendar.LayoutTemplate);

    var calButtonDay = (Button)calendarPage.FindByName("ButtonEvent");
    if (calButtonDay != null)
    {
        var datum = ((CalendarioEvent)Calendar.BindingContext).Date;
        var day = datum.Day.ToString().PadLeft(2, '0');
        var month = datum.Month.ToString().PadLeft(2, '0');
        var year = datum.Year.ToString();

        var buttonAndImageStyleEvent = new Style(typeof(Button))
        {
            Setters =
            {
                    new Setter
                    {
                        Property = Button.StyleProperty,
                        Value = (Style)Resources["ButtonEvent"]
                    },
                    new Setter
                    {
                        Property = Button.TextProperty,
                        Value = $"{day}\n {month}\n {year}"
                    },
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = ((CalendarioEvent)Calendar.BindingContext).BackgroundColor
                    }
            }
        };

        calButtonDay.Style = buttonAndImageStyleEvent;

    }
}

private string StatusDefinitiefToekennenOfRener(Tijdregistratie tijdregistratie)
{
    string kleur;
    if (tijdregistratie.StatusMutatieString == null && tijdregistratie.IsFinal == false && tijdregistratie.Medewerker.HasEigenWerkmetTijd)
    {
        kleur = "#FFFFFF";
    }
    else if (tijdregistratie.StatusMutatieString == null && tijdregistratie.TijdregimeBronString.ToUpper().IndexOf("WSN", StringComparison.CurrentCultureIgnoreCase) == 0 && tijdregistratie.HasErrorsInGevalAllesNormaal == false && tijdregistratie.IsFinal == true)
    {
        kleur = "#FFC312";
    }
    else if (tijdregistratie.StatusMutatieString == null && tijdregistratie.TijdregimeBronString.ToUpper().IndexOf("WSN", StringComparison.CurrentCultureIgnoreCase) != 0 && tijdregistratie.HasErrorsInGevalAllesNormaal == false && tijdregistratie.IsFinal == true)
    {
        kleur = "#12CBC4";
    }
    else if (tijdregistratie.StatusMutatieString == null && tijdregistratie.TijdregimeBronString.ToUpper().IndexOf("WSN", StringComparison.CurrentCultureIgnoreCase) == 0 && tijdregistratie.HasErrorsInGevalAllesNormaal == true && tijdregistratie.IsFinal == true)
    {
        kleur = "#FDA7DF";
    }
    else if (tijdregistratie.StatusMutatieString == null && tijdregistratie.TijdregimeBronString.ToUpper().IndexOf("WSN", StringComparison.CurrentCultureIgnoreCase) != 0 && tijdregistratie.HasErrorsInGevalAllesNormaal == true && tijdregistratie.IsFinal == true)
    {
        kleur = "#A3CB38";
    }
    else
    {
        kleur = "#FFFFFF";
    }

    return kleur;
}

private void DetailsView_DetailPressed(object sender, EventArgs e)
{
    _eventInfosForAdd = new ObservableCollection<EventInfo>();

    int tutorialStappenIndex = 0;

    foreach (int item in TutorialPageDetail.TutorialStappen)
    {
        switch (item)
        {
            case (int)TutorialStap.CloseRapportage:
                TooltipView.SetHasArrow(RapportFrameClose, true);
                TooltipView.SetIsVisible(RapportFrameClose, true);
                TooltipView.SetPosition(RapportFrameClose, ArrowPosition.TopHorizontalCenter);
                TooltipView.SetAnimationType(RapportFrameClose, "Fade");
                TooltipView.SetCloseWhenTapped(RapportFrameClose, true);
                break;
            case (int)TutorialStap.ToevoegenUren:
                TooltipView.SetHasArrow(ButtonToevoegen, true);
                TooltipView.SetIsVisible(ButtonToevoegen, true);
                TooltipView.SetPosition(ButtonToevoegen, ArrowPosition.TopHorizontalCenter);
                TooltipView.SetAnimationType(ButtonToevoegen, "Fade");
                TooltipView.SetShowDropShadow(ButtonToevoegen, true);

                switch (tutorialStappenIndex)
                {
                    case 0:
                        TooltipView.SetCloseClickCommand(ButtonToevoegen, new Command(() => { TooltipView.SetIsVisible(ButtonToevoegen, false); SwitchPageControl.IsVisible = false; }));
                        break;
                    case 1:
                        TooltipView.SetCloseClickCommand(ButtonToevoegen, new Command(() => { TooltipView.SetIsVisible(ButtonToevoegen, false); OpenReport.Execute(4); }));
                        break;
                    default:
                        TooltipView.SetCloseClickCommand(ButtonToevoegen, new Command(() => { TooltipView.SetIsVisible(ButtonToevoegen, false); }));

                        break;
                }

DetailUitstappenHandThreadPreformance.SluitHandThreadPreformanceScherm(0);

break;
            case (int)TutorialStap.OverzichtUren:
TooltipView.SetHasArrow(flexlayout_tijdregistratieOverzichtHeader, true);
TooltipView.SetIsVisible(flexlayout_tijdregistratieOverzichtHeader, true);
TooltipView.SetPosition(flexlayout_tijdregistratieOverzichtHeader, ArrowPosition.TopHorizontalCenter);
TooltipView.SetAnimationType(flexlayout_tijdregistratieOverzichtHeader, "Fade");

break;
            case (int)TutorialStap.StatusUitleg:
switch (tutorialStappenIndex)
{
    case 3:
        TooltipView.SetHasArrow(CheckFinal, true);
        TooltipView.SetIsVisible(CheckFinal, true);
        TooltipView.SetPosition(CheckFinal, ArrowPosition.TopHorizontalCenter);
        TooltipView.SetAnimationType(CheckFinal, "Fade");
        TooltipView.SetCloseWhenTapped(CheckFinal, true);

        break;
    case 4:
        TooltipView.SetHasArrow(CheckFinalAfkeuren, true);
        TooltipView.SetIsVisible(CheckFinalAfkeuren, true);
        TooltipView.SetPosition(CheckFinalAfkeuren, ArrowPosition.TopHorizontalCenter);
        TooltipView.SetAnimationType(CheckFinalAfkeuren, "Fade");
        TooltipView.SetCloseWhenTapped(CheckFinalAfkeuren, true);

        break;
    case 5:
        TooltipView.SetHasArrow(CheckFinalAfkeurenBeheerder, true);
        TooltipView.SetIsVisible(CheckFinalAfkeurenBeheerder, true);
        TooltipView.SetPosition(CheckFinalAfkeurenBeheerder, ArrowPosition.TopHorizontalCenter);
        TooltipView.SetAnimationType(CheckFinalAfkeurenBeheerder, "Fade");
        TooltipView.SetCloseWhenTapped(CheckFinalAfkeurenBeheerder, true);

        break;
    case 6:
        TooltipView.SetHasArrow(CheckFinalOn, true);
        TooltipView.SetIsVisible(CheckFinalOn, true);
        TooltipView.SetPosition(CheckFinalOn, ArrowPosition.TopHorizontalCenter);
        TooltipView.SetAnimationType(CheckFinalOn, "Fade");
        TooltipView.SetCloseWhenTapped(CheckFinalOn, true);

        TooltipView.SetShowDropShadow(CheckOk, true);

        break;
    case 7:
        OpenReport.Execute(5);

        TooltipView.SetHasArrow(Card1, true);
        TooltipView.SetIsVisible(Card1, true);
        TooltipView.SetPosition(Card1, ArrowPosition.TopHorizontalCenter);
        TooltipView.SetAnimationType(Card1, "Fade");
        TooltipView.SetCloseWhenTapped(Card1, true);

        break;
    case 8:
        TooltipView.SetHasArrow(OpenClose, true);
        TooltipView.SetIsVisible(OpenClose, true);
        TooltipView.SetPosition(OpenClose, ArrowPosition.TopHorizontalCenter);
        TooltipView.SetAnimationType(OpenClose, "Fade");
        TooltipView.SetCloseWhenTapped(OpenClose, true);

        break;
    default:
        break;
}

break;
            default:
break;
        }

tutorialStappenIndex++;

DownHideSuiteButton.Command.Execute(null);
    }
}

private void ImageButtonTijdregistratieContact_Clicked(object sender, EventArgs e)
{
    MessagingCenter.Send(this, "RecordTextUpdateCommand", "");
}

private void RefreshingForInfoPageRaised(object sender, EventArgs e)
{
    MessagingCenter.Send(this, "RecordTextUpdateCommand", "");
}

private void ImageButtonOvertredingInfoTijdregistratie_Clicked(object sender, EventArgs e)
{
    OpenReport.Execute(3);
}

private void ImageButtonOvertredingSamenvattingInfoTijdregistratie_Clicked(object sender, EventArgs e)
{
    OpenReport.Execute(9);
}

private void ImageButtonOvertredingInfoTijdregistratieManagementreport_Clicked(object sender, EventArgs e)
{
    OpenReport.Execute(3);
}

private void ImageButtonOvertredingSamenvattingInfoTijdregistratieManagementreport_Clicked(object sender, EventArgs e)
{
    OpenReport.Execute(9);
}

private void ListViewDagenClicked(object sender, EventArgs e)
{
    Tijdregistratie tijdregistratie = ((Tijdregistratie)((Button)sender).BindingContext);
    var beginSelectedDate = GetBeginDatumVanWeek();

    var dagIndex = (int)tijdregistratie.DatumRegistratie.DayOfWeek == 0 ? 6 : (int)tijdregistratie.DatumRegistratie.DayOfWeek - 1;
    var selectedDate = beginSelectedDate.AddDays(dagIndex);

    var calDay = _events[dagIndex];

    calDay.SelectedIndex = -1;
    calDay.SelectedItem = tijdregistratie;

    _events[dagIndex] = new CalendarioEvent
    {
        Events = calDay.Events,
        SelectedIndex = -1,
        SelectedItem = tijdregistratie,
        Date = selectedDate,
        BackgroundColor = StatusDefinitiefToekennenOfRener(tijdregistratie) == "#FFFFFF" ? (Color)Resources["PrimaryColorBackground"] : Color.FromHex(StatusDefinitiefToekennenOfRener(tijdregistratie))
    };

    Calendar.ItemsSource = _events;

    LabelFoutmeldingDatum.Text = "";
}

private string KeyPressedAl = "weet nog wat erin stond";
int millisecondsCountDown;
private void ActionDownTapped(object sender, EventArgs e)
{
    KeyPressedAl = "Open";

    timerCountDown.Start();
}

private void ActionUpTapped(object sender, EventArgs e)
{
    if (KeyPressedAl == "Open")
    {
        timerCountDown.Stop();
        var timeSpan = new TimeSpan(UrennormOfParttimefactorToggleHour, UrennormOfParttimefactorToggleTimer, 0, 0, millisecondsCountDown);

        if (timeSpan.TotalMilliseconds >= 3000)
        {
            if (DataLoadAbsolute)
            {
                ToggleUrennorm = true;
            }
            UrennormOfParttimefactorToggleTimer = 0;
        }

        millisecondsCountDown = 0;
    }
}

private async void StackLayoutLooncomponentTouch_Touch(object sender, TouchEventArgsEx args)
{
    if (args.Type == TouchActionType.Pressed)
    {
        _webClient = new WebClient() { UseDefaultCredentials = false };
        _webClient.Headers.Add("content-type", "application/x-www-form-urlencoded");
        _webClient.Headers.Add("Authorization", $"Bearer {ToestemmingData.Current.Access_token}");

        var uriTimoUpload = $"{APIConnection.APIConnection.BaseAddress}/api/Tijdregistraties/{WeeknummerDGSelector}";

        string tijdregistratieSerialized = JsonConvert.SerializeObject(_eventInfosForAdd);

        ManualResetEvent wait = new ManualResetEvent(false);
        Exception exc = null;

        Task t = Task.Run((Func<Task>)(async () =>
        {
            try
            {
                string result = await _webClient.UploadStringTaskAsync(uriTimoUpload, tijdregistratieSerialized);

                if (!String.IsNullOrEmpty(result))
                {
                    PartialView.HideFullSheet();
                    PartialView.HidePartial();

                    var mess = result.Split(';');
                    await DisplayAlert(AppResources.KlokkenCorrectieString, mess[0], "OK");
                }
                else
                {
                    await DisplayAlert(AppResources.KlokkenCorrectieString, result, "OK");
                }


            }
            catch (Exception e)
            {
                exc = e;
            }
            finally
            {
                wait.Set();
            }
        }));

        await t;
    }
}

private void StackLayoutLooncomponentTouch_TouchAsync(object sender, TouchEventArgsEx args)
{
}

WebClient _webClient;
Error error;
JsonSerializerSettings foutSettings = new JsonSerializerSettings { Error = (s, a) => a.ErrorContext.Handled = true }; //Een melding die geen JSON is geeft null in plaats van een exceptie
DetailUitstappenHandThreadPreformance DetailUitstappenHandThreadPreformance;

private async void StackLayoutLooncomponentKlokkenCorrectieTouch_Touch(object sender, TouchEventArgsEx args)
{
    try
    {
        if (args.Type == TouchActionType.Pressed)
        {
            DetailUitstappenHandThreadPreformance = new DetailUitstappenHandThreadPreformance();
            DetailUitstappenHandThreadPreformance.StartHandThreadPreformance(1);

            _webClient = new WebClient() { UseDefaultCredentials = false };
            _webClient.Headers.Add("content-type", "application/x-www-form-urlencoded");
            _webClient.Headers.Add("Authorization", $"Bearer {ToestemmingData.Current.Access_token}");

            var uriTimoUpload = $"{APIConnection.APIConnection.BaseAddress}/api/Tijdregistraties/KlokkenCorrectieOpbouwen/{PersoonIdPicker.SelectedItem}/{WeeknummerRapportage}/5/4";

            ManualResetEvent wait = new ManualResetEvent(false);
            Exception exc = null;

            Task t = Task.Run((Func<Task>)(async () =>
            {
                try
                {
                    string result = await _webClient.UploadStringTaskAsync(uriTimoUpload, string.Empty);

                    DetailUitstappenHandThreadPreformance.SluitHandThreadPreformanceScherm(1);

                    await DisplayAlert(AppResources.KlokkenCorrectieString, AppResources.AangemaaktMelding, "OK");

                    PartialView.HideFullSheet();
                    PartialView.HidePartial();
                }
                catch (Exception e)
                {
                    exc = e;
                }
                finally
                {
                    wait.Set();
                }
            }));

            await t;
            if (exc != null) throw exc;
        }
    }
    catch (System.Net.WebException ex)
    {
        error = JsonConvert.DeserializeObject<Error>(ex.Message, foutSettings);

        var answer = await DisplayAlert(AppResources.ErrorMessageString, error == null ? ex.Message : error.Message, AppResources.OKString);
    }
    catch (Exception ex)
    {
        error = JsonConvert.DeserializeObject<Error>(ex.Message, foutSettings);
        var foutmelding = error == null ? ex.Message : error.Message;
        if (foutmelding == $"{AppResources.IncorrectWerkschemaString} (Catcode=2)")
        {
            error.Message = AppResources.NoDataFounString;
        }

        var answer = await DisplayAlert(AppResources.ErrorMessageString, error == null ? ex.Message : error.Message, AppResources.OKString);
    }
}

private async void StackLayoutLooncomponentReistijdenWSNTouch_TouchAsync(object sender, TouchEventArgsEx args)
{
    try
    {
        if (args.Type == TouchActionType.Pressed)
        {
            _webClient = new WebClient() { UseDefaultCredentials = false };
            _webClient.Headers.Add("content-type", "application/x-www-form-urlencoded");
            _webClient.Headers.Add("Authorization", $"Bearer {ToestemmingData.Current.Access_token}");

            var uriTimoUpload = $"{APIConnection.APIConnection.BaseAddress}/api/Tijdregistraties/KlokkenCorrectieOpbouwen/{PersoonIdPicker.SelectedItem}/{WeeknummerRapportage}/5/6";

            ManualResetEvent wait = new ManualResetEvent(false);
            Exception exc = null;

            Task t = Task.Run((Func<Task>)(async () =>
            {
                try
                {
                    string result = await _webClient.UploadStringTaskAsync(uriTimoUpload, string.Empty);

                    await DisplayAlert(AppResources.KlokkenCorrectieString, AppResources.AangemaaktMelding, "OK");

                    PartialView.HideFullSheet();
                    PartialView.HidePartial();

                    await DisplayAlert(AppResources.ReistijdenWSNString, AppResources.AangemaaktMelding, "OK");
                }
                catch (Exception e)
                {
                    exc = e;
                }
                finally
                {
                    wait.Set();
                }
            }));

            await t;
            if (exc != null) throw exc;
        }
    }
    catch (System.Net.WebException ex)
    {
        error = JsonConvert.DeserializeObject<Error>(ex.Message, foutSettings);

        var answer = await DisplayAlert(AppResources.ErrorMessageString, error == null ? ex.Message : error.Message, AppResources.OKString);
    }
    catch (Exception ex)
    {
        error = JsonConvert.DeserializeObject<Error>(ex.Message, foutSettings);
        var foutmelding = error == null ? ex.Message : error.Message;
        if (foutmelding == $"{AppResources.IncorrectWerkschemaString} (Catcode=2)")
        {
            error.Message = AppResources.NoDataFounString;
        }

        var answer = await DisplayAlert(AppResources.ErrorMessageString, error == null ? ex.Message : error.Message, AppResources.OKString);
    }
}

private async void StackLayoutLooncomponentURENTouch_TouchAsync(object sender, TouchEventArgsEx args)
{
    IsOpenen = false;

    try
    {
        if (args.Type == TouchActionType.Pressed)
        {
            _webClient = new WebClient() { UseDefaultCredentials = false };
            _webClient.Headers.Add("content-type", "application/x-www-form-urlencoded");
            _webClient.Headers.Add("Authorization", $"Bearer {ToestemmingData.Current.Access_token}");

            int voorbereidingtype;
            bool isAfwijkingen;
            bool isExcel;

            voorbereidingtype = ManagementrapportSubtype;
            isAfwijkingen = voorbereidingtype == 0 || voorbereidingtype == 6 || voorbereidingtype == 7 || voorbereidingtype == 8 || voorbereidingtype == 9;

            isExcel = ExcelToggle.IsToggled;

            int[] pageamount;

            if (voorbereidingtype == 1 || isExcel)
            {
                pageamount = new int[] { 3 };
            }
            else if (voorbereidingtype == 6)
            {
                pageamount = new int[] { 4 };
            }
            else
            {
                if (voorbereidingtype == 0 || voorbereidingtype == 7 || voorbereidingtype == 8 || voorbereidingtype == 9)
                {
                    pageamount = new int[] { 2 };
                }
                else
                {
                    pageamount = new int[] { 1, 3, 4 };
                }
            }

            UserDialogs.Instance.ShowLoading();

            var uriTimo = $"{APIConnection.APIConnection.BaseAddress}/api/Tijdregistraties/Rapportage/{WeeknummerRapportage}/{voorbereidingtype}/1/{PersoonIdPicker.SelectedItem}/{Guid.NewGuid()}";

            ManualResetEvent wait = new ManualResetEvent(false);
            Exception exc = null;

            Task t = Task.Run((Func<Task>)(async () =>
            {
                try
                {
                    var content = await _webClient.UploadStringTaskAsync(uriTimo, AppResources.ManagementrapportageNormaleString(isAfwijkingen, pageamount));

                    if (isExcel)
                    {
                        _ = JsonConvert.DeserializeObject<string>(content);

                        var uriTimoDownload = $"{APIConnection.APIConnection.BaseAddress}/api/Trigger/";

                        UserDialogs.Instance.ShowLoading(AppResources.CheckingForLatestFileString);
                        ExecuteTrigger(uriTimoDownload, content, AppResources.ManagementrapportageWerkgeverString, new string[] { "", "" }, false, content, AppResources.ManagementrapportageWerkgeverString);
                    }
                    else
                    {
                        _ = JsonConvert.DeserializeObject<string>(content);

                        var uriTimoDownload = $"{APIConnection.APIConnection.BaseAddress}/api/Trigger/";

                        UserDialogs.Instance.ShowLoading(AppResources.CheckingForLatestFileString);
                        ExecuteTrigger(uriTimoDownload, content, AppResources.ManagementrapportageWerkgeverString, new string[] { "", "" });
                    }
                }
                catch (Exception e)
                {
                    exc = e;
                }
                finally
                {
                    wait.Set();
                }
            }));

            wait.WaitOne();

            UserDialogs.Instance.HideLoading();
            if (exc != null) throw exc;
        }


    }
    catch (System.Net.WebException ex)
    {
        error = JsonConvert.DeserializeObject<Error>(ex.Message, foutSettings);

        var answer = await DisplayAlert(AppResources.ErrorMessageString, error == null ? ex.Message : error.Message, AppResources.OKString);
    }
    catch (Exception ex)
    {
        error = JsonConvert.DeserializeObject<Error>(ex.Message, foutSettings);
        var foutmelding = error == null ? ex.Message : error.Message;
        if (foutmelding == $"{AppResources.IncorrectWerkschemaString} (Catcode=2)")
        {
            error.Message = AppResources.NoDataFounString;
        }

        var answer = await DisplayAlert(AppResources.ErrorMessageString, error == null ? ex.Message : error.Message, AppResources.OKString);
    }
}


private void PartialViewOpenen(string WeeknummerSelected)
    {
        WeeknummerRapportage = Int32.Parse(WeeknummerSelected.Substring(WeeknummerSelected.LastIndexOf(" ")));

        PartialView.PartialViewContent = DataType == "SamenvattendingSalaris" ? PartialRapportageSalarisContent : DataType == "KlokkenCorrectieRapport" ? PartialRapportageKlokkenContent : PartialRapportageReistijdenContent;
        PartialView.RaiseEvent();
    }

    private void ListViewManagementrapportages_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        Managementrapport value = (Managementrapport)(sender as ListView).SelectedItem;
        (sender as ListView).SelectedItem = null;

        if (value == null) return;

        MessagingCenter.Send(new object(), "OpenFile", value);
    }

#region Managementrapportage

Dictionary<int, int> managementrapportageTypeList;
string oldTaal = "";

        private void ManagementrapportageMainPicker_SelectedIndexChanged(object sender, EventArgs e)
{
    KeyValuePair<int, string> managementrapport = (KeyValuePair<int, string>)(sender as Picker).SelectedItem;

    managementrapportageTypeList = new Dictionary<int, int>        {
        { 14, 12 },
        { 11, 13 },
        { 12, 14 }

    };

    ManagementrapportSubtype = managementrapport.Key;
    if (managementrapport.Key != 0)
    {
        if (oldTaal != AppResources.Culture.TwoLetterISOLanguageName)
        {
            ManagementrapportSubtypeOpties = new List<KeyValuePair<int, string>>();

            var managementrapportSelector = new KeyValuePair<int, string>(-1, "Selecteer een subtype: ");
            ManagementrapportSubtypeOpties.Add(managementrapportSelector);

            var managementrapportAlgemeen = new KeyValuePair<int, string>(0, AppResources.ManagementrapportString);
            ManagementrapportSubtypeOpties.Add(managementrapportAlgemeen);

            var managementrapportAfwijkingenLooncomponenten = new KeyValuePair<int, string>(0, AppResources.ManagementrapportAfwijkingenLooncomponentenString);
            ManagementrapportSubtypeOpties.Add(managementrapportAfwijkingenLooncomponenten);

            var managementrapportDetailLooncomponent = new KeyValuePair<int, string>(1, AppResources.ManagementrapportDetailLooncomponentString);
            ManagementrapportSubtypeOpties.Add(managementrapportDetailLooncomponent);

            var managementrapportLooncomponent = new KeyValuePair<int, string>(2, AppResources.ManagementrapportLooncomponentString);
            ManagementrapportSubtypeOpties.Add(managementrapportLooncomponent);

            var managementrapportOnregelmatigheden = new KeyValuePair<int, string>(4, AppResources.ManagementrapportOnregelmatighedenString);
            ManagementrapportSubtypeOpties.Add(managementrapportOnregelmatigheden);

            var managementrapportOvertredingen = new KeyValuePair<int, string>(5, AppResources.ManagementrapportOvertredingenString);
            ManagementrapportSubtypeOpties.Add(managementrapportOvertredingen);

            var managementrapportSamenvatting = new KeyValuePair<int, string>(6, AppResources.ManagementrapportSamenvattingString);
            ManagementrapportSubtypeOpties.Add(managementrapportSamenvatting);

            var managementrapportUitzonderingen = new KeyValuePair<int, string>(7, AppResources.ManagementrapportUitzonderingenString);
            ManagementrapportSubtypeOpties.Add(managementrapportUitzonderingen);

            var managementrapportVerschillendeDienstverbanden = new KeyValuePair<int, string>(8, AppResources.ManagementrapportVerschillendeDienstverbandenString);
            ManagementrapportSubtypeOpties.Add(managementrapportVerschillendeDienstverbanden);

            var managementrapportVerantwoording = new KeyValuePair<int, string>(9, AppResources.ManagementrapportVerantwoordingString);
            ManagementrapportSubtypeOpties.Add(managementrapportVerantwoording);

            var managementrapportVerschillendeUrennormen = new KeyValuePair<int, string>(10, AppResources.ManagementrapportVerschillendeUrennormenString);
            ManagementrapportSubtypeOpties.Add(managementrapportVerschillendeUrennormen);

			ManagementrapportCrossAfwijkingenLooncomponenten.TextFormat = AppResources.AfwijkingenLooncomponentenString;
			ManagementrapportCrossDetailLooncomponent.TextFormat = AppResources.DetailLooncomponentString;
			ManagementrapportCrossLooncomponent.TextFormat = AppResources.LooncomponentenString;
			ManagementrapportCrossOnregelmatigheden.TextFormat = AppResources.OnregelmatighedenString;
			ManagementrapportCrossOvertredingen.TextFormat = AppResources.OvertredingenString;
			ManagementrapportCrossSamenvatting.TextFormat = AppResources.SamenvattingString;
			ManagementrapportCrossUitzonderingen.TextFormat = AppResources.UitzonderingenString;
			ManagementrapportCrossVerschillendeDienstverbanden.TextFormat = AppResources.VerschillendeDienstverbandenString;
			ManagementrapportCrossVerantwoording.TextFormat = AppResources.VerantwoordingString;
			ManagementrapportCrossVerschillendeUrennormen.TextFormat = AppResources.VerschillendeUrennormenString;
		}

		DataType = (managementrapportageTypeList.ContainsKey(ManagementrapportSubtype) ? managementrapportageTypeList[ManagementrapportSubtype] : 0) == 12 ? "SamenvattendingSalaris" : (managementrapportageTypeList.ContainsKey(ManagementrapportSubtype) ? managementrapportageTypeList[ManagementrapportSubtype] : 0) == 13 ? "KlokkenCorrectieRapport" : "ReistijdenWSNRapport";

        RapportageDropdownHeader.IconText = managementrapport.Key == 11 ? (string)Application.Current.Resources["ExportCheckImage"] : managementrapport.Key == 12 ? (string)Application.Current.Resources["LockedImage"] : managementrapport.Key == 12 ? (string)Application.Current.Resources["LockedImage"] : (string)Application.Current.Resources["LockedImage"];
    }
}

private async void PersoonIdPicker_SelectedIndexChanged(object sender, EventArgs e)
{
    if ((sender as Picker).SelectedItem != null)
    {
        SelectedWeek = WeeknummerRapportage;
    }
}

private void ExcelToggle_Toggled(object sender, ToggledEventArgs e)
{
    ExcelToggle.ThumbColor = e.Value ? Color.DarkGreen : Color.Red;
}

private void LayoutPartialScreen_Touch(object sender, TouchEventArgsEx args)
{
    if (String.IsNullOrEmpty(ManagementrapportSubtypeOpties.Where(s => s.Key == ManagementrapportSubtype).Select(s => s.Value).FirstOrDefault()))
    {
        ManagementrapportCross.TextFormat = $"{AppResources.RapportageString}:";
    }
    else
    {
        ManagementrapportCross.TextFormat = $"{AppResources.RapportageString}: {ManagementrapportSubtypeOpties.Where(s => s.Key == ManagementrapportSubtype).Select(s => s.Value).FirstOrDefault()}";
    }

    if (oldTaal != AppResources.Culture.TwoLetterISOLanguageName)
    {
        oldTaal = AppResources.Culture.TwoLetterISOLanguageName;

        ManagementrapportMainPicker.ItemDisplayBinding = new Binding("Value");
        var selectedmanagementrapport = ManagementrapportTypeOpties.FirstOrDefault(w => w.Key == ManagementrapportSubtype);
        if (selectedmanagementrapport.Key == -1)
        {
            ManagementrapportMainPicker.SelectedItem = ManagementrapportTypeOpties.FirstOrDefault(w => w.Key == ManagementrapportSubtype);
        }
        else
        {
            ManagementrapportMainPicker.SelectedItem = ManagementrapportTypeOpties.Where(w => w.Key >= 0).Any() ? ManagementrapportTypeOpties.Where(w => w.Key >= 0).FirstOrDefault() : (new KeyValuePair<int, string>(-1, AppResources.SelecteerRapport));
        }


            KlokkenCorrectieRapportCross.TextFormat = AppResources.KlokkenCorrectieRapportString;
            ReistijdenWSNRapportCross.TextFormat = AppResources.ReistijdenWSNRapportString;


        }
}

#endregion Managementrapportage

}
}
