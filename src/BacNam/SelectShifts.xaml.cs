/*
 * Lets the user choose departure and destination stations and a start date, searches the available
 * shifts for that route, and opens the seat page for the tapped shift. OnAppearing loads the
 * station list if needed, preselects both pickers from BookingInfo and then runs FindShift.
 * FindShift writes the picker values back into BookingInfo, checks them, queries the API and fills
 * the shift list. The same BookingInfo object is then handed to SelectSeats, so it must be
 * assigned before this page appears.
 */
using IxnoDex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoDex.BacNam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectShifts : ContentPage
    {
        /// <summary>
        /// Read during OnAppearing through its Departure and Destination codes, so it needs to be
        /// set when the page is created.
        /// </summary>
        public MainRoutesBookingInfo BookingInfo;
        public List<AvailableVehicle> AllShifts;
        public SelectShifts()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Utils.SetNavigationBarColor(Color.FromHex("#ee4735"), Color.FromHex("#ffffff"));
            StationLoading.IsRunning = true;
            StationLoading.IsVisible = true;
            BacNamFromPoint.IsEnabled = false;
            BacNamToPoint.IsEnabled = false;
            // The station list lives in a static field, so the API is called only while that list
            // is null or empty, and later appearances reuse it.
            if (Station.AllStations == null || Station.AllStations.Count == 0)
            {
                Station.AllStations = await MainRoutesApiClient.GetStations();
            }
            if (Station.AllStations.Count > 0)
            {
                BacNamFromPoint.ItemsSource = Station.AllStations;
                BacNamToPoint.ItemsSource = Station.AllStations;

                // If a code has no match, that picker stays on the first station; for example, a
                // departure match at index 3 and no destination match gives from 3 and to 0.
                int fromIndex = 0, toIndex = 0;
                for (int i = 0; i < Station.AllStations.Count; i++)
                {
                    if (Station.AllStations[i].Code == BookingInfo.Departure.Code)
                    {
                        fromIndex = i;
                    }
                    if (Station.AllStations[i].Code == BookingInfo.Destination.Code)
                    {
                        toIndex = i;
                    }
                }

                BacNamFromPoint.SelectedIndex = fromIndex;
                BacNamToPoint.SelectedIndex = toIndex;
            }
            // The pickers are re-enabled even when no stations arrived, and FindShift then takes
            // its null-selection path.
            BacNamFromPoint.IsEnabled = true;
            BacNamToPoint.IsEnabled = true;
            StationLoading.IsRunning = false;
            StationLoading.IsVisible = false;
            // This runs on every appearance, so coming back from the seat page repeats the search.
            await FindShift();
        }

        private async void BacNamSelectRoute_Clicked(object sender, EventArgs e)
        {
            await FindShift();
        }

        public async Task<int> FindShift()
        {
            var From = (Station)BacNamFromPoint.SelectedItem;
            var To = (Station)BacNamToPoint.SelectedItem;
            // With no stations fetched, nothing is selected and there is no route to search.
            if (From == null || To == null)
            {
                await DisplayAlert("Lỗi!", "Lỗi API, vui lòng thử lại sau", "Ok");
                return 0;
            }
            // The selection is stored before the checks below, so even a rejected route or date
            // stays in BookingInfo.
            BookingInfo.Departure = From;
            BookingInfo.Destination = To;
            BookingInfo.StartDate = BacNamStartDate.Date;
            if (From.Code == To.Code)
            {
                await DisplayAlert("Lỗi!", "Điểm đi và điểm đến phải khác nhau", "Ok");
                BacNamSelectShift.IsEnabled = true;
                return 0;
            }
            // Only the dates are compared, so a departure today passes.
            if (BacNamStartDate.Date < DateTime.Now.Date)
            {
                await DisplayAlert("Lỗi!", "Thời gian khởi hành phải trong tương lai", "Ok");
                BacNamSelectShift.IsEnabled = true;
                return 0;
            }
            ShiftLoading.IsVisible = true;
            ShiftLoading.IsRunning = true;
            AllShiftsList.IsVisible = false;

            // The list keeps its earlier items when the call fails, because ItemsSource is only
            // replaced on success, yet it is shown again below.
            var shiftResponse = await MainRoutesApiClient.GetShift(BookingInfo.Departure.Code, BookingInfo.Destination.Code, BookingInfo.StartDate, 0);
            if (shiftResponse.Status)
            {
                AllShifts = shiftResponse.ListShift;
                AllShiftsList.ItemsSource = AllShifts;
            }
            else
            {
                await DisplayAlert("Lỗi!", shiftResponse.Message, "Ok");
            }
            AllShiftsList.IsVisible = true;
            ShiftLoading.IsVisible = false;
            ShiftLoading.IsRunning = false;
            // This returns 1 after any search reply, and 0 only from the early exits.
            return 1;
        }

        private async void AllShiftsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast holds because the list's items come from AllShifts.
            BookingInfo.SelectedShift = (AvailableVehicle)e.Item;

            var selectSeats = new SelectSeats()
            {
                BookingInfo = BookingInfo
            };
            await Navigation.PushAsync(selectSeats);
        }
    }
}
