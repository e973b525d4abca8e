/*
 * Lists limousine shifts for the booking's start date and passes the tapped one to the seat page.
 * Each time the page appears it loads shifts for the opened route and for one companion route. It
 * tags every shift with its route id and name, merges both lists and sorts them by name. A tap
 * stores the shift in the shared current booking and pushes the seat page.
 */
using System;
using IxnoDex.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace IxnoDex
{
    /// <summary>
    /// The indexes of the texts added in SelectShifts.BuildMessages.
    /// </summary>
    public enum LANG : byte
    {
        CHON_CHUYEN = 0,
        NGAY_KHOI_HANH = 1,
        NGAY_DA_HET_CHUYEN = 2
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectShifts : ContentPage
    {
        /// <summary>
        /// Must be set before the page appears, since OnAppearing reads its StartDate and RouterId.
        /// </summary>
        public LimousineBookingInfo BookingInfo;
        public List<LimousineShift> AllShifts = new List<LimousineShift>();
        MultiLangText Lang;
        // The route this page was opened for: a tap sets BookingInfo's RouterId to the tapped
        // shift's route for the seat page, so later appearances list this one again.
        int? OpenedRouterId;
        public SelectShifts()
        {
            InitializeComponent();
            SelectShiftOverlayBox.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);
            SelectShiftOverlayBox.HasShadow = false;
            SelectShiftWhiteBox.HasShadow = false;
            BuildMessages();
            // BuildMessages has to run first; until then Lang is null and Get would throw.
            this.Title = Lang.Get((byte)LANG.CHON_CHUYEN);
        }

        private void BuildMessages()
        {
            Lang = new MultiLangText();
            // The order of these Add calls must match the LANG values: this first text is index 0,
            // CHON_CHUYEN.
            Lang.Add("Chọn chuyến", "Select buses");
            Lang.Add("Ngày khởi hành: ", "Departure date: ");
            Lang.Add("Ngày được chọn đã hết chuyến, xin chọn ngày khác", "There are no more buses on the selected date, please another date");
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            BusyIndicator.IsVisible = true;
            BusyIndicator.IsRunning = true;
            AllShiftsList.IsVisible = false;
            DateSelected.Text = Lang.Get((byte)LANG.NGAY_KHOI_HANH) + BookingInfo.StartDate.ToString("dd/MM/yyyy");
            ErrorWarning.Text = Lang.Get((byte)LANG.NGAY_DA_HET_CHUYEN);
            OpenedRouterId = OpenedRouterId ?? BookingInfo.RouterId;
            // Assigning a fresh list on each appearance keeps shifts from piling up across returns
            // to the page.
            AllShifts = await ApiClient.GetLimoShifts(OpenedRouterId.Value, BookingInfo.StartDate);
            foreach (var ashift in AllShifts)
            {
                ashift.RouterId = OpenedRouterId.Value;
                // First throws if Routers.All has no entry with this id.
                ashift.RouteName = Routers.All.First(r => r.Id == OpenedRouterId.Value).Name;
            }
            // The companion route is 14 when the opened route is 11, and 13 for any other route.
            int subRouterId = 13;
            if (OpenedRouterId.Value == 11) subRouterId = 14;
            var subShifts = await ApiClient.GetLimoShifts(subRouterId, BookingInfo.StartDate);
            foreach (var ashift in subShifts)
            {
                ashift.RouterId = subRouterId;
                ashift.RouteName = Routers.All.First(r => r.Id == subRouterId).Name;
            }
            AllShifts.AddRange(subShifts);
            // Sorting by Name interleaves both routes' shifts in one list.
            AllShifts = AllShifts.OrderBy(ashift => ashift.Name).ToList();               
            AllShiftsList.ItemsSource = AllShifts;
            if (AllShifts == null || AllShifts.Count == 0) ErrorWarning.IsVisible = true;
            AllShiftsList.IsVisible = true;
            BusyIndicator.IsVisible = false;
            BusyIndicator.IsRunning = false;
        }

        async void AllShiftsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Disabling the list until navigation finishes stops a second tap from pushing another
            // seat page.
            AllShiftsList.IsEnabled = false;
            LimoSelectSeats nextPage = new LimoSelectSeats();
            var selectedShift = e.Item as LimousineShift;
            if (selectedShift != null)
            {
                LimousineBookingInfo.Current.ShiftId = selectedShift.Id;
                LimousineBookingInfo.Current.Shift = selectedShift;
                // Value is safe for listed shifts because OnAppearing set RouterId on each one.
                LimousineBookingInfo.Current.RouterId = selectedShift.RouterId.Value;
                nextPage.BookingInfo = LimousineBookingInfo.Current;                
                await Navigation.PushAsync(nextPage);
            }
            AllShiftsList.IsEnabled = true;
        }
    }
}
