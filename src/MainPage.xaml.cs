/*
 * Shows the booking start screen: a route picker and date for the limousine trips, and a button
 * into the North-South booking flow. On each appearance the page sets the earliest allowed date,
 * then ApplyMessage rebuilds the text table in Lang, fills the labels and the route list from it,
 * and starts fetching server notices into entry 7. The two booking buttons copy the chosen date
 * and route or stations into a booking object and push the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxnoDex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoDex {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage {
		public List<Router> Routers;
		public Router SelectedRouter;
		/// <summary>
		/// Text table read by position: each Add call takes the next index in both languages, so 3
		/// is the start-date label and 10 the North-South button.
		/// </summary>
		public MultiLangText Lang;

		public MainPage() {
			InitializeComponent();
			
			// Black at 0.45 alpha gives a see-through dark backing.
			BoxHnHp.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);
			BoxHnHp.HasShadow = false;

			BoxVersion.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);
			BoxVersion.HasShadow = false;
		}

		public async void BuildMessages() {
			Lang = new MultiLangText();
			Lang.Add("Hà Nội - Hải Phòng Limo", "Ha Noi - Hai Phong Limo");
			Lang.Add("Hải Phòng - Hà Nội Limo", "Hai Phong - Ha Noi Limo");
			Lang.Add("Chọn chiều đi", "Choose a route");
			Lang.Add("Ngày xuất phát", "Start date");
			Lang.Add("Tìm chuyến", "Search buses");
			Lang.Add("eng.jpg", "vn.jpg");
			Lang.Add("Change language", "Thay ngôn ngữ");
			// Entry 7 starts empty here and is replaced by the fetched notices once the request
			// returns.
			Lang.Add("", "");

			Lang.Add("27 Cầu Diễn - Hải Phòng Limo", "27 Cau Dien - Hai Phong Limo");
			Lang.Add("Hải Phòng - 27 Cầu Diễn Limo", "Hai Phong - 27 Cau Dien Limo");
			Lang.Add("Vé Bắc Nam", "North-South tickets");

			// Everything above runs before this first await, so Lang is already filled when the
			// caller continues.
			GetMessagesResponse Messages = await ApiClient.GetMessages();
			if (Messages.Status) {
				string MessagesText = string.Empty;
				string EngMessagesText = string.Empty;

				foreach (string item in Messages.Messages) {
					// A line break goes before every notice but the first, so repeated notices keep
					// their own lines.
					if (MessagesText.Length > 0) MessagesText += Environment.NewLine;
					MessagesText += "- " + item;
				}
				foreach (string item in Messages.Eng_Messages) {
					if (EngMessagesText.Length > 0) EngMessagesText += Environment.NewLine;
					EngMessagesText += "- " + item;
				}

				// Overwriting index 7 in both lists keeps the notices in step with the language
				// switch.
				Lang.Vie[7] = MessagesText;
				Lang.Eng[7] = EngMessagesText;

				// With no notices, or a failed request, the notice box is hidden, not shown empty.
				if (Lang.Get(7).Length > 0) {
					InfoMessage.IsVisible = true;
					InfoMessage.Text = Lang.Get(7);
				} else {
					InfoMessage.IsVisible = false;
				}
			} else {
				InfoMessage.IsVisible = false;
			}
		}

		public void ApplyMessage() {
			// Not awaited: the labels below read Lang at once, and the notice box updates later.
			BuildMessages();

			startDateLabel.Text = Lang.Get(3);
			fromPoint.Title = Lang.Get(2);
			NextScreen.Text = Lang.Get(4);
			LanguageButton.Source = Lang.Get(5);
			LanguageChangeLabel.Text = Lang.Get(6);
			BacNamSelectShift.Text = Lang.Get(10);

			Routers = new List<Router>();
			// Ids 11 and 12 go into the booking info as RouterId; only the display names change
			// with language.
			Routers.Add(new Router { Id = 11, Name = Lang.Get(0) });
			Routers.Add(new Router { Id = 12, Name = Lang.Get(1) });
			fromPoint.ItemsSource = Routers;
			fromPoint.ItemDisplayBinding = new Binding("Name");
			fromPoint.SetBinding(Picker.SelectedItemProperty, "SelectedRouter");
			// Preselects the first route, so SelectedItem is set unless the list is replaced.
			fromPoint.SelectedIndex = 0;
		}

		protected override void OnAppearing() {
			base.OnAppearing();

			VersionNameLabel.Text = "Version: " + Utils.Version;

			fromPoint.BackgroundColor = Color.Transparent;
			startDate.BackgroundColor = Color.Transparent;

			startDate.MinimumDate = DateTime.Now.Date;
			// Hour above 20 means from 21:00 on, when the earliest date moves to tomorrow.
			if (DateTime.Now.Hour > 20) {
				startDate.MinimumDate = DateTime.Now.AddDays(1).Date;
			}

			Utils.SetNavigationBarColor(Color.FromHex("#ffffff"), Color.FromHex("#ba131a"));

			ApplyMessage();
		}

		async void nextScreen_Clicked(object sender, EventArgs e) {
			// Disabled while the next page is pushed or the alert is shown, so repeated taps can't
			// push twice.
			NextScreen.IsEnabled = false;
			SelectShifts SelectionPage = new SelectShifts();
			if (fromPoint.SelectedItem != null) {
				LimousineBookingInfo BookingInfo = new LimousineBookingInfo {
					RouterId = ((Router)fromPoint.SelectedItem).Id,
					StartDate = startDate.Date
				};

				// Stored in the static Current as well as handed to the new page.
				LimousineBookingInfo.Current = BookingInfo;
				SelectionPage.BookingInfo = BookingInfo;
				await Navigation.PushAsync(SelectionPage);
			} else {
				await DisplayAlert("Error!", "Please choose a route.", "Ok");

			}
			NextScreen.IsEnabled = true;
		}

		async void BacNamSelectShift_Clicked(object sender, EventArgs e) {
			BacNamSelectShift.IsEnabled = false;
			// Stations are fetched only when the static list is empty, then reused on later taps.
			if (Station.AllStations == null || Station.AllStations.Count == 0) {
				Station.AllStations = await MainRoutesApiClient.GetStations();
			}
			// The first search runs between the first two stations; with fewer, SelectShifts
			// preselects the first one.
			bool hasTwo = Station.AllStations.Count > 1;
			MainRoutesBookingInfo BookingInfo = new MainRoutesBookingInfo {
				StartDate = startDate.Date,
				Departure = hasTwo ? Station.AllStations[0] : new Station(),
				Destination = hasTwo ? Station.AllStations[1] : new Station()
			};
			await Navigation.PushAsync(new BacNam.SelectShifts { BookingInfo = BookingInfo });
			BacNamSelectShift.IsEnabled = true;
		}

		private void LanguageButton_Clicked(object sender, EventArgs e) {
			// Any language other than English switches to English; ApplyMessage then rebuilds all
			// text and fetches the notices again.
			if (Utils.Language == Languages.Eng) {
				Utils.Language = Languages.Vie;
			} else {
				Utils.Language = Languages.Eng;
			}

			ApplyMessage();
		}
	}
}
