using System;
using IxnoDex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoDex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PassengerInputControl : ContentView
    {
        public string SeatNo { get; set; }
        public LimousineBookingInfo BookingInfo { get; set; }
        MultiLangText Lang;

        /// <summary>
        /// Raised with this control as sender whenever the pick-up switch changes.
        /// </summary>
        public event EventHandler OnPickUpStatusChanged;

        public string PassengerName { get { return NameEntry.Text; } }
        public bool IsPickUp { get { return PickUpSwitch.IsToggled; } }
        public string PickUpAddress { get { return AddressEntry.Text; } }

        public PassengerInputControl()
        {
            InitializeComponent();
            BuildMessages();
        }

        void BuildMessages()
        {
            Lang = new MultiLangText();
            Lang.Add("Hành khách", "Passenger");
            Lang.Add("Tên hành khách", "Passenger name");
            Lang.Add("Địa chỉ đón", "Pick-up address");
            Lang.Add("Đón tại địa chỉ", "Pick up at an address");
        }

        /// <summary>
        /// Sets the texts in the current language, and the switch from the booking's pick-up
        /// seats, so that it agrees with the total the page shows.
        /// </summary>
        public void RunAppearing()
        {
            SeatLabel.Text = Lang.Get(0) + " " + SeatNo;
            NameEntry.Placeholder = Lang.Get(1);
            AddressEntry.Placeholder = Lang.Get(2);
            PickUpLabel.Text = Lang.Get(3);
            PickUpSwitch.IsToggled = BookingInfo.VipSeats.Contains(SeatNo);
        }

        void PickUpSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            AddressEntry.IsVisible = e.Value;
            OnPickUpStatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
