using System.Linq;
using IxnoDex.Models;
using Xamarin.Forms;
using Xunit;

namespace IxnoDex.Tests
{
    public class BacNamTests : AppTest
    {
        [Fact]
        public void Buses_SameStationAlerts_SearchListsServerBuses()
        {
            // No stations fetched: an alert, not a crash.
            var api = ApiClient.LinkApi;
            ApiClient.LinkApi = Server.Url + "/missing/";
            Tap("BacNamSelectShift");
            Assert.Equal("Lỗi API, vui lòng thử lại sau", AnswerAlert());
            Back();
            ApiClient.LinkApi = api;

            Tap("BacNamSelectShift");
            var page = (BacNam.SelectShifts)Page;
            Assert.Equal("Vinh", ((Models.Station)Get<Picker>("BacNamToPoint").SelectedItem).NativeName);
            Assert.Equal(new[] { 6 }, page.AllShifts.Select(b => b.VehicleId));

            Run(() => Get<Picker>("BacNamToPoint").SelectedIndex = 0);
            Tap("BacNamSelectShift");
            Assert.Equal("Điểm đi và điểm đến phải khác nhau", AnswerAlert());

            Back();
            OpenBuses(to: 4);
            page = (BacNam.SelectShifts)Page;
            Assert.Equal(new[] { 1, 2 }, page.AllShifts.Select(b => b.VehicleId));
            Assert.Equal(new[] { 34, 38 }, page.AllShifts.Select(b => b.AvailableSlot));
            Assert.All(page.AllShifts, b => Assert.Equal(Tomorrow.ToString("yyyy-MM-dd"), b.Date));
        }

        [Fact]
        public void Seats_SoldDisabled_TotalFollowsSeatsAndMeal_NoMealPriceHidesSwitch()
        {
            OpenBuses(to: 4);
            Run(() => Get<ListView>("AllShiftsList").NotifyRowTapped(0, null));
            var seats = Get<Grid>("SeatsGrid").Children.OfType<Button>().ToDictionary(b => (int)b.CommandParameter);
            Assert.Equal(39, seats.Count);
            Assert.Equal(new[] { 1, 2, 3, 15, 27 }, seats.Where(s => !s.Value.IsEnabled).Select(s => s.Key).OrderBy(s => s));
            Assert.True(Get<Switch>("IncludeMeal").IsVisible);

            Run(seats[4].SendClicked);
            Run(seats[39].SendClicked);
            Assert.Equal(Money(2 * 720000), Text("TotalValueLabel"));
            Run(() => Get<Switch>("IncludeMeal").IsToggled = true);
            Assert.Equal(Money(2 * 800000), Text("TotalValueLabel"));
            Run(seats[4].SendClicked);
            Assert.Equal(Money(800000), Text("TotalValueLabel"));

            Back();
            Run(() => Get<ListView>("AllShiftsList").NotifyRowTapped(1, null));
            Assert.False(Get<Switch>("IncludeMeal").IsVisible);
        }
    }
}
