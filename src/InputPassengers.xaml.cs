/*
 * Collects a passenger name and an optional pick-up address for each seat in a booking, then
 * passes the booking on to the customer details page. OnAppearing builds one input control per
 * seat into NameEntries. Each control's pick-up toggle adds or removes its seat in the booking's
 * VIP seat list and refreshes the total price. ConfirmButton_Clicked reads the same NameEntries,
 * so it relies on OnAppearing having run with BookingInfo set.
 */
using System;
using System.Collections.Generic;
using IxnoDex.Checkout;
using IxnoDex.Controls;
using IxnoDex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputPassengers : ContentPage
    {
        /// <summary>
        /// Set by the caller before the page appears. When it is null, OnAppearing leaves the
        /// passenger list empty.
        /// </summary>
        public LimousineBookingInfo BookingInfo;

        /// <summary>
        /// Keyed by seat id. Dictionary.Add throws if a seat id appears twice in BookingInfo.Seats.
        /// </summary>
        public Dictionary<string, PassengerInputControl> NameEntries;
        public MultiLangText Lang;
        public InputPassengers()
        {
            InitializeComponent();
            CustomerDetailsOverlayBox.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);
            CustomerDetailsOverlayBox.HasShadow = false; 
            ConfirmOverlayBox.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);
            ConfirmOverlayBox.HasShadow = false; 
            // Must run before the Lang.Get calls below, because it is what creates Lang.
            BuildMessages();
            Title = Lang.Get(5);
            InfoLabel.Text = Lang.Get(0);
            ConfirmButton.Text = Lang.Get(4);
        }

        /// <summary>
        /// The numbered comments give the index each text is read back with through Lang.Get, so
        /// new texts belong at the end to keep the existing indices.
        /// </summary>
        void BuildMessages()
        {
            this.Lang = new MultiLangText();
            //0
             this.Lang.Add("Xin nhập chính xác tên hành khách để làm thủ tục lên xe. Chúng tôi chỉ có thể đón/trả tại 3 quận nội thành Hải Phòng.",
                "Please enter the correct passenger name to check in. We can only pick up/drop off in 3 Hai Phong center districts.");
            // 1
            this.Lang.Add("Tên hành khách",
                "Passenger names");
             //2
            this.Lang.Add("Hành khách",
                "Passenger");
             //3
            this.Lang.Add("Tổng tiền: ",
                "Total price: ");
            //4
             this.Lang.Add("XÁC NHẬN HÀNH KHÁCH",
                "CONFIRM PASSENGERS");
            //5
            this.Lang.Add("Thông tin hành khách",
                "Passengers Information");
            //6
            this.Lang.Add("Xin nhập hết tên hành khách và địa chỉ",
                "Please input all passenger name and address");
        }
        protected override void OnAppearing()
        {
            // Rebuilt on every appearance, so returning to this page creates fresh controls and
            // clears earlier input.
            NameEntries = new Dictionary<string, PassengerInputControl>();
            CustomerList.Children.Clear();
            if (BookingInfo == null)
                return;
            foreach (var seatId in BookingInfo.Seats)
            {
                // passenger name input
                var pic = new PassengerInputControl() { SeatNo = seatId, BookingInfo = BookingInfo };
                pic.OnPickUpStatusChanged += NewPassenger_OnPickUpStatusChanged;
                NameEntries.Add(seatId, pic);
                CustomerList.Children.Add(pic);
                pic.RunAppearing();
            }
            // "n0" prints the price with group separators and no decimals, e.g. 1500000 becomes
            // "1,500,000" under an English culture.
            TotalValueLabel.Text = this.Lang.Get(3) + BookingInfo.CalculatePrice().ToString("n0");

        }

        /// <summary>
        /// The Contains checks keep VipSeats free of duplicates and make repeated toggles harmless.
        /// The total is recomputed after every change.
        /// </summary>
        private void NewPassenger_OnPickUpStatusChanged(object sender, EventArgs e)
        {
            var pic = (PassengerInputControl)sender;
            
            if (pic.IsPickUp)
            {
                if (!BookingInfo.VipSeats.Contains(pic.SeatNo))
                {
                    BookingInfo.VipSeats.Add(pic.SeatNo);

                }

            }
            else
            {
                if (BookingInfo.VipSeats.Contains(pic.SeatNo))
                {
                    BookingInfo.VipSeats.Remove(pic.SeatNo);
                }

            }
            TotalValueLabel.Text = this.Lang.Get(3) + BookingInfo.CalculatePrice().ToString("n0");
        }

        async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            bool hasMissingValue = false;
            // Reset on each click so repeated presses do not pile up entries. After a failed check
            // it holds only the seats before the offending one.
            BookingInfo.Names = new List<LimousineSeat>();
            foreach (var item in NameEntries)
            {
                // A missing value is a blank name, or a pick-up with no address. Either one stops the
                // check at the first offending seat.
                if (string.IsNullOrWhiteSpace(item.Value.PassengerName))
                {
                    hasMissingValue = true;
                    break;
                }
                
                if (item.Value.IsPickUp && string.IsNullOrWhiteSpace(item.Value.PickUpAddress))
                {
                    hasMissingValue = true;
                    break;
                }
                
                BookingInfo.Names.Add(new LimousineSeat
                {
                    SeatNo = item.Value.SeatNo,
                    Name = item.Value.PassengerName,
                    IsPickUp = item.Value.IsPickUp,
                    PickUpAddress = item.Value.PickUpAddress
                });
            }
            if(hasMissingValue)
            {
                await DisplayAlert("Error!", Lang.Get(6), "Ok");
                return;
            }
            // Stores the booking in the shared static before the next page opens.
            LimousineBookingInfo.Current = BookingInfo;
            var page = new CustomerDetail { BookingInfo = BookingInfo };
            await Navigation.PushAsync(page);
        }
    }
}
