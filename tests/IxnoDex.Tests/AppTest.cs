using System;
using System.Collections.Generic;
using System.Linq;
using IxnoDex.BookingServer;
using IxnoDex.ConsoleHost;
using IxnoDex.Controls;
using IxnoDex.Models;
using Xamarin.Forms;
using Xunit;

// The app keeps static state (Application.Current, LimousineBookingInfo.Current, Utils.Language,
// Station.AllStations), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxnoDex.Tests
{
    /// <summary>
    /// Starts the booking server stand-in on a free loopback port and the app against it, as the
    /// console host does, and drives the page shown.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
        protected readonly Server Server = Server.Start("http://127.0.0.1:0");
        protected ConsolePlatform Platform;

        protected AppTest()
        {
            Utils.Language = Languages.Vie;
            Station.AllStations = null;
            StartApp();
        }

        public void Dispose()
        {
            Server.App.StopAsync().Wait();
        }

        protected void StartApp()
        {
            Platform = ConsolePlatform.Start(Server.Url + "/Service.svc/rest/");
        }

        protected Page Page { get { return Platform.CurrentPage; } }

        protected T Get<T>(string name) where T : Element
        {
            return Page.FindByName<T>(name) ?? throw new ArgumentException(name + " is not on " + Page.GetType().Name);
        }

        protected void Run(Action action)
        {
            Platform.Run(action);
        }

        protected void Tap(string name)
        {
            Run(Get<Button>(name).SendClicked);
        }

        protected void Back()
        {
            Run(() => Platform.Navigation.SendBackButtonPressed());
        }

        protected string Text(string name)
        {
            return Get<Label>(name).Text;
        }

        protected string AnswerAlert(bool accept = false)
        {
            Assert.NotNull(Platform.Alert);
            var message = Platform.Alert.Message;
            Platform.Answer(accept);
            return message;
        }

        protected static string Money(decimal value)
        {
            return value.ToString("n0");
        }

        protected List<string> BookedSeats(int shiftId = 101)
        {
            return ApiClient.GetLimoBookedSeat(shiftId, Tomorrow).Result;
        }

        // The limousine steps, each from the page that the one before leaves shown.

        protected void OpenShifts(int route = 0)
        {
            Run(() =>
            {
                Get<Picker>("fromPoint").SelectedIndex = route;
                Get<DatePicker>("startDate").Date = Tomorrow;
            });
            Tap("NextScreen");
        }

        protected void OpenSeats(string shiftName = "07:00", int pick = 0, int drop = 0)
        {
            Run(() => Get<ListView>("AllShiftsList").NotifyRowTapped(((SelectShifts)Page).AllShifts.FindIndex(s => s.Name == shiftName), null));
            Run(() =>
            {
                Get<Picker>("PickPoint").SelectedIndex = pick;
                Get<Picker>("DropPoint").SelectedIndex = drop;
            });
            Tap("SetPickPoint");
        }

        protected void OpenPassengers(params string[] seats)
        {
            foreach (var seat in seats) Tap("Seat" + seat.ToLowerInvariant());
            Tap("NextScreen");
        }

        protected void Passenger(string seat, string name, string address = null)
        {
            var control = ((InputPassengers)Page).NameEntries[seat];
            Run(() =>
            {
                control.FindByName<Entry>("NameEntry").Text = name;
                control.FindByName<Switch>("PickUpSwitch").IsToggled = address != null;
                control.FindByName<Entry>("AddressEntry").Text = address;
            });
        }

        protected void OpenContact(params string[] seats)
        {
            OpenShifts();
            OpenSeats();
            OpenPassengers(seats);
            foreach (var seat in seats) Passenger(seat, "Khách " + seat);
            Tap("ConfirmButton");
        }

        protected void FillContact()
        {
            Run(() =>
            {
                Get<Entry>("FullName").Text = "Nguyễn Văn An";
                Get<Entry>("PhoneNumber").Text = "0901234567";
                Get<Entry>("EmailAddress").Text = "an@example.com";
            });
        }

        // The North-South steps.

        protected void OpenBuses(int to = 4)
        {
            Tap("BacNamSelectShift");
            Run(() =>
            {
                Get<Picker>("BacNamToPoint").SelectedIndex = to;
                Get<DatePicker>("BacNamStartDate").Date = Tomorrow;
            });
            Tap("BacNamSelectShift");
        }
    }
}
