/*
 * Lets the user pick a limousine shift's boarding and drop-off points and its seats, then hands
 * the booking to the passenger page. OnAppearing fetches the point lists and booked seats through
 * ApiClient, locks the booked seat buttons and labels the page. SetPickPoint_Clicked fixes the
 * chosen points, loads their prices and reveals the seat grid. Each seat click toggles
 * SelectedSeats and reprices through CalculatePrice. NextScreen_Clicked copies the points and
 * sorted seats into BookingInfo before pushing InputPassengers, and BookingInfo must be assigned
 * before the page appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxnoDex.Models;

namespace IxnoDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LimoSelectSeats : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Read in OnAppearing without a null check, so the caller sets it before the page is
        /// shown.
        /// </summary>
        public LimousineBookingInfo BookingInfo;
        public LimousinePickDropList LimoDropPoints;
        /// <summary>
        /// Holds the Text of each seat button the user has toggled on, with no duplicates because
        /// SeatSelect_Clicked removes a seat on its second click.
        /// </summary>
        public List<string> SelectedSeats = new List<string>();
        public List<string> BookedSeats = new List<string>();
        public MultiLangText Lang;
        /// <summary>
        /// True while the points are fixed and the seat grid is shown; it also picks the label of
        /// SetPickPoint.
        /// </summary>
        public bool IsPickpointSelected = false;

        public LimoSelectSeats()
        {
            InitializeComponent();

            // Alpha 0.45 over black gives both overlay boxes a half-transparent dark backdrop.
            SelectDropPointsOverlayBox.BackgroundColor = Color.FromRgba(0d, 0d, 0d, 0.45);
            SelectDropPointsOverlayBox.HasShadow = false;
            SelectSeatOverlayBox.BackgroundColor = Color.FromRgba(0d, 0d, 0d, 0.45);
            SelectSeatOverlayBox.HasShadow = false;
            BuildMessages();
        }

        public void BuildMessages()
        {
            Lang = new MultiLangText();

            // The order of these Add calls fixes the number each text is read by with Lang.Get, so
            // inserting or reordering one shifts every index used below.
            Lang.Add("Chọn ghế", "Select seats");
            Lang.Add("Lái xe", "Driver");
            Lang.Add("Tổng tiền: ", "Total price: ");
            Lang.Add("XÁC NHẬN GHẾ", "CONFIRM SEATS");
            Lang.Add("Thông tin chuyến", "Buses Information");
            Lang.Add("Điểm lên", "Departure");
            Lang.Add("Điểm xuống", "Destination");
            Lang.Add("Ghế trống", "Empty seat");
            Lang.Add("Ghế đã đặt", "Booked seat");
            Lang.Add("Ghế chọn", "Seleced seat");
            Lang.Add("Chú thích", "Legends");
            Lang.Add("Chọn điểm đi", "Set Pick Point");
            Lang.Add("Thay đổi", "Change Pick Point");
            Lang.Add("Đang xử lý", "Loading");

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Display placeholder data on UI while waiting for API data
            BusyIndicator.IsVisible = true;
            BusyIndicator.IsRunning = true;

            // Download drop points data from API
            LimoDropPoints = await ApiClient.GetLimoDropPoints(BookingInfo.ShiftId);
            PickPoint.ItemsSource = LimoDropPoints.PickPoint;
            DropPoint.ItemsSource = LimoDropPoints.DropPoint;
            // Selecting index 0 presets the first point of each list, so NextScreen always has a
            // point to read unless a list is empty; once the points are set, as on a return from
            // the passengers page, the lists fetched anew select them again by Key.
            PickPoint.SelectedIndex = 0;
            DropPoint.SelectedIndex = 0;
            // FindIndex yields -1 when a saved Key is missing from the freshly fetched list.
            if (IsPickpointSelected)
            {
                PickPoint.SelectedIndex = LimoDropPoints.PickPoint.FindIndex(p => p.Key == BookingInfo.PickPoint.Key);
                DropPoint.SelectedIndex = LimoDropPoints.DropPoint.FindIndex(p => p.Key == BookingInfo.DropPoint.Key);
            }

            // Adjust layout by seat count
            if (BookingInfo.Shift.SeatCount == 11)
            {
                Seat5a.IsVisible = true;
                Seat5a.HeightRequest = 40;
                Seat6a.IsVisible = true;
                Seat6a.HeightRequest = 40;
            }
            else
            {
                Seat5a.IsVisible = false;
                Seat5a.HeightRequest = 0;
                Seat6a.IsVisible = false;
                Seat6a.HeightRequest = 0;
            }


            // Locking booked seat
            BookedSeats = await ApiClient.GetLimoBookedSeat(BookingInfo.ShiftId, BookingInfo.StartDate);
            foreach (string seatNumber in BookedSeats)
            {
                Button theSeat = SeatGrid.FindByName<Button>("Seat" + seatNumber);
                if (theSeat != null)
                {
                    theSeat.BackgroundColor = Color.Gray;
                    // A disabled button raises no Clicked, so a booked seat can never enter
                    // SelectedSeats.
                    theSeat.IsEnabled = false;
                }
            }


            ButtonSize.Text = Seat1.Height.ToString();
            this.Title = Lang.Get(4); //"Thông tin chuyến" : "Buses Information";
            NextScreen.Text = Lang.Get(3); //"XÁC NHẬN GHẾ" : "CONFIRM SEATS";
            TotalValueLabel.Text = Lang.Get(2); //"Tổng tiền: " : "Total price: ";
            DriverButton.Text = Lang.Get(1); //"Lái xe" : "Driver";
            SelectSeatLabel.Text = Lang.Get(0); //"Chọn ghế" : "Select seats";
            PickPoint.Title = Lang.Get(5); // "Điểm lên" : "Departure";
            DropPoint.Title = Lang.Get(6); // "Điểm xuống" : "Destination";
            EmptySeatLabel.Text = Lang.Get(7); // "Ghế trống" : "Empty seat";
            BookedLabel.Text = Lang.Get(8); //"Ghế đã đặt" : "Booked seat";
            SelectedLabel.Text = Lang.Get(9); //"Ghế chọn" : "Seleced seat";
            SetPickPoint.Text = Lang.Get(IsPickpointSelected ? 12 : 11); // "Chọn điểm đi" : "Set Pick Point", or "Thay đổi" once set
            // Prices the seats already held, as after a return from the passenger page.
            CalculatePrice();



            // End of Display placeholder data on UI
            BusyIndicator.IsVisible = false;
            BusyIndicator.IsRunning = false;

            PostLoadGrid.IsVisible = true;
        }

        protected async void SetPickPoint_Clicked(object sender, EventArgs e)
        {
            if (IsPickpointSelected == false)
            {
                // While the price request runs, the button is disabled and shows the loading text,
                // so a second tap cannot start another request.
                SetPickPoint.IsEnabled = false;
                SetPickPoint.Text = Lang.Get(13);
                IsPickpointSelected = true;
                PickPoint.IsEnabled = false;
                DropPoint.IsEnabled = false;
                BookingInfo.PickPoint = (LimousineDropPoint)PickPoint.SelectedItem;
                BookingInfo.DropPoint = (LimousineDropPoint)DropPoint.SelectedItem;
                var limousinePriceResult = await ApiClient.GetLimousinePriceByPoints(BookingInfo.RouterId, BookingInfo.ShiftId, BookingInfo.StartDate, BookingInfo.PickPoint.Key, BookingInfo.DropPoint.Key);

                
                // The four prices are written onto the shared Shift, so CalculatePrice and later
                // pages use the prices for this pair of points.
                BookingInfo.Shift.PriceA = limousinePriceResult.PriceA;
                BookingInfo.Shift.PriceB = limousinePriceResult.PriceB;
                BookingInfo.Shift.PriceVipA = limousinePriceResult.PriceVipA;
                BookingInfo.Shift.PriceVipB = limousinePriceResult.PriceVipB;
                CalculatePrice();

                SeatSelector.IsVisible = true;
                SetPickPoint.Text = Lang.Get(12);
                SetPickPoint.IsEnabled = true;
                
            }
            else
            {
                // Unlocking only reopens the pickers and hides the grid; SelectedSeats and the
                // loaded prices stay until the points are set again.
                IsPickpointSelected = false;
                PickPoint.IsEnabled = true;
                DropPoint.IsEnabled = true;
                SeatSelector.IsVisible = false;
                SetPickPoint.Text = Lang.Get(11);
            }

        }

        private void SeatSelect_Clicked(object sender, EventArgs e)
        {
            Button selectedSeat = (Button)sender;
            string theText = selectedSeat.Text;
            // Buttons with blank Text are ignored, so they never reach SelectedSeats or the total.
            if (!string.IsNullOrWhiteSpace(theText))
            {
                if (SelectedSeats.Contains(theText))
                {
                    selectedSeat.BackgroundColor = Color.White;
                    SelectedSeats.Remove(theText);
                }
                else
                {
                    selectedSeat.BackgroundColor = Color.PaleVioletRed;
                    SelectedSeats.Add(theText);
                }

                CalculatePrice();
            }
        }

        private async void NextScreen_Clicked(object sender, EventArgs e)
        {
            // Disabled during navigation against a double push; it is enabled again on the
            // empty-seat error and after PushAsync completes.
            NextScreen.IsEnabled = false;
            if (SelectedSeats.Count == 0)
            {
                NextScreen.IsEnabled = true;
                await DisplayAlert("Error!", "Choose at least 1 seat", "Ok");
                return;

            }

            BookingInfo.PickPoint = (LimousineDropPoint)PickPoint.SelectedItem;
            BookingInfo.DropPoint = (LimousineDropPoint)DropPoint.SelectedItem;
            // List<string>.Sort uses the default string comparer, so "10", "2" and "5a" stay in
            // that order rather than numeric order.
            SelectedSeats.Sort();
            // The same list object is assigned, not a copy, so later toggles on this page also
            // change BookingInfo.Seats.
            BookingInfo.Seats = SelectedSeats;

            LimousineBookingInfo.Current = BookingInfo;
            InputPassengers nextScreen = new InputPassengers();
            nextScreen.BookingInfo = BookingInfo;
            await Navigation.PushAsync(nextScreen);
            NextScreen.IsEnabled = true;
        }
        /// <summary>
        /// Adds PriceA for each seat listed in SeatsA and PriceB for each in SeatsB; a seat in both
        /// adds both, one in neither adds nothing, and the VIP prices are not used. E.g. two A
        /// seats at 250000 and one B seat at 200000 total 700000.
        /// </summary>
        private void CalculatePrice()
        {
            float totalPrice = 0;
            foreach (string seat in SelectedSeats)
            {
                if (LimousineBookingInfo.SeatsA.Contains(seat))
                {
                    totalPrice = totalPrice + BookingInfo.Shift.PriceA;
                }
                if (LimousineBookingInfo.SeatsB.Contains(seat))
                {
                    totalPrice = totalPrice + BookingInfo.Shift.PriceB;
                }
            }

            // The "n0" format drops decimals and adds group separators from the current culture,
            // e.g. 700000 shows as "700,000" in en-US.
            TotalValueLabel.Text = Lang.Get(2) + totalPrice.ToString("n0");
        }
    }
}
