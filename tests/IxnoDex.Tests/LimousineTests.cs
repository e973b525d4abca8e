using System.Linq;
using System.Net.Http;
using IxnoDex.Checkout;
using IxnoDex.Models;
using Xamarin.Forms;
using Xunit;

namespace IxnoDex.Tests
{
    public class LimousineTests : AppTest
    {
        [Fact]
        public void Shifts_ListRouteWithItsLinkedRouteByName_OrWarnWhenNone()
        {
            OpenShifts(0);
            var shifts = ((SelectShifts)Page).AllShifts;
            Assert.Equal(new[] { "07:00", "09:30", "13:00" }, shifts.Select(s => s.Name));
            Assert.Equal(new int?[] { 11, 14, 11 }, shifts.Select(s => s.RouterId));
            Assert.Equal("200 Station Road - 100 Main Street - Hải Phòng", shifts[1].RouteName);
            Assert.False(Get<Label>("ErrorWarning").IsVisible);

            // The tap hands route 14 on to the seat page; back on the list, it is route 11's again.
            OpenSeats("09:30");
            Assert.Equal(14, LimousineBookingInfo.Current.RouterId);
            Back();
            Assert.Equal(new[] { "07:00", "09:30", "13:00" }, ((SelectShifts)Page).AllShifts.Select(s => s.Name));

            Back();
            OpenShifts(1);
            shifts = ((SelectShifts)Page).AllShifts;
            Assert.Equal(new[] { "08:00", "10:30", "16:00" }, shifts.Select(s => s.Name));
            Assert.Equal(new int?[] { 12, 13, 12 }, shifts.Select(s => s.RouterId));

            Back();
            Server.Data.Shifts.Clear();
            OpenShifts(0);
            Assert.Empty(((SelectShifts)Page).AllShifts);
            Assert.True(Get<Label>("ErrorWarning").IsVisible);
        }

        [Fact]
        public void Seats_BookedDisabled_FaresOfChosenPoints_TotalFollowsTaps()
        {
            OpenShifts();
            OpenSeats("07:00", pick: 1, drop: 1);
            Assert.False(Get<Button>("Seat2").IsEnabled);
            Assert.False(Get<Button>("Seat7").IsEnabled);
            Assert.False(Get<Button>("Seat5a").IsEnabled);
            Assert.True(Get<Button>("Seat6a").IsVisible && Get<Button>("Seat6a").IsEnabled);

            // Cầu Giấy and Cát Bi add 20,000 and 30,000 to each fare.
            var shift = LimousineBookingInfo.Current.Shift;
            Assert.Equal(new[] { 300000f, 270000f, 350000f, 320000f }, new[] { shift.PriceA, shift.PriceB, shift.PriceVipA, shift.PriceVipB });
            Tap("Seat3");
            Tap("Seat1");
            Assert.Equal("Tổng tiền: " + Money(570000), Text("TotalValueLabel"));
            Tap("Seat3");
            Assert.Equal("Tổng tiền: " + Money(270000), Text("TotalValueLabel"));

            // Back from the passengers page, the chosen points stay selected and are booked again.
            Tap("NextScreen");
            Back();
            Assert.Equal(1, Get<Picker>("PickPoint").SelectedIndex);
            Assert.Equal(1, Get<Picker>("DropPoint").SelectedIndex);
            Assert.Equal("Thay đổi", Get<Button>("SetPickPoint").Text);
            Tap("NextScreen");
            Assert.Equal(new[] { "CG", "CB" }, new[] { LimousineBookingInfo.Current.PickPoint.Key, LimousineBookingInfo.Current.DropPoint.Key });
        }

        [Fact]
        public void Seats_ConfirmWithNoSeat_Alerts()
        {
            OpenShifts();
            OpenSeats();
            Tap("NextScreen");
            Assert.Equal("Choose at least 1 seat", AnswerAlert());
            Assert.IsType<LimoSelectSeats>(Page);
        }

        [Fact]
        public void Passengers_OneControlASeat_PickUpAtVipFare_NamesAndAddressesRequired()
        {
            OpenShifts();
            OpenSeats();
            OpenPassengers("1", "6A");
            var page = (InputPassengers)Page;
            Assert.Equal(new[] { "1", "6A" }, page.NameEntries.Keys);
            Assert.Equal("Hành khách 6A", page.NameEntries["6A"].FindByName<Label>("SeatLabel").Text);

            Passenger("1", "An");
            Tap("ConfirmButton");
            Assert.Equal("Xin nhập hết tên hành khách và địa chỉ", AnswerAlert());

            Passenger("6A", "Bình", "");
            Assert.Equal("Tổng tiền: " + Money(220000 + 300000), Text("TotalValueLabel"));
            Tap("ConfirmButton");
            Assert.Equal("Xin nhập hết tên hành khách và địa chỉ", AnswerAlert());

            Passenger("6A", "Bình", "12 Lê Lợi");
            Tap("ConfirmButton");
            Assert.IsType<CustomerDetail>(Page);
            var names = LimousineBookingInfo.Current.Names;
            Assert.Equal(new[] { "An", "Bình" }, names.Select(n => n.Name));
            Assert.Equal("12 Lê Lợi", names[1].PickUpAddress);

            // Back on the page, the switch agrees with the total it shows.
            Back();
            Assert.True(((InputPassengers)Page).NameEntries["6A"].IsPickUp);
            Assert.Equal("Tổng tiền: " + Money(220000 + 300000), Text("TotalValueLabel"));
        }

        [Fact]
        public void Booking_NeedsContact_ThenHoldsSeatsAtShownTotalAndOpensPayment()
        {
            OpenContact("1", "3");
            var contact = (CustomerDetail)Page;
            Assert.Equal("Thanh toán bằng thẻ nội địa (+" + Money(2000) + ")", Get<Button>("DomesticPayment").Text);
            Assert.Equal("Thanh toán bằng thẻ quốc tế (+" + Money(5000) + ")", Get<Button>("InternationalPayment").Text);
            Tap("InternationalPayment");
            Assert.Equal("Xin hãy nhập đầy đủ thông tin liên lạc", AnswerAlert());

            FillContact();
            Tap("InternationalPayment");
            var booking = LimousineBookingInfo.Current;
            Assert.IsType<Payment>(Page);
            Assert.Equal("Tổng tiền: " + Money(booking.TicketInfo.TotalPrice), contact.FindByName<Label>("TotalValueLabel").Text);
            Assert.Equal(new[] { "2", "7", "5a", "1", "3" }, BookedSeats());
            Assert.Contains("thẻ quốc tế", new HttpClient().GetStringAsync(booking.PaymentUrl).Result);

            // Tapped before the card fees arrive, the button still picks the card type.
            Tap("CancelBottomButton");
            AnswerAlert(true);
            Back();
            Passenger("1", "An");
            Passenger("3", "Bình");
            Run(() =>
            {
                Get<Button>("ConfirmButton").SendClicked();
                Get<Entry>("FullName").Text = Get<Entry>("PhoneNumber").Text = Get<Entry>("EmailAddress").Text = "An";
                Get<Button>("InternationalPayment").SendClicked();
            });
            Assert.Contains("thẻ quốc tế", new HttpClient().GetStringAsync(LimousineBookingInfo.Current.PaymentUrl).Result);
        }

        [Fact]
        public void Booking_SeatTakenMeanwhile_ShowsServerMessage()
        {
            OpenContact("3");
            FillContact();
            Assert.True(ApiClient.BookingLimousineTicket(101, Tomorrow, "3", "", "3:Khác", "0900000000", "", "x@example.com", "MS", "LT", "11").Result.Status);
            Tap("DomesticPayment");
            Assert.Equal("Ghế 3 đã có người đặt, xin chọn ghế khác", AnswerAlert());
            Assert.IsType<CustomerDetail>(Page);
            Assert.True(Get<Button>("DomesticPayment").IsVisible);
        }

        [Fact]
        public void Payment_CancelReleasesHold_PaidTurnsButtonAndGoesHome()
        {
            OpenContact("4");
            FillContact();
            Tap("DomesticPayment");
            var url = LimousineBookingInfo.Current.PaymentUrl;
            Assert.Equal(url, ((UrlWebViewSource)Get<WebView>("MainWebView").Source).Url);
            Assert.Equal(url, Get<Entry>("MainUrl").Text);
            Tap("CancelBottomButton");
            Assert.Equal("Bạn có chắc muốn đóng cửa sổ thanh toán không?", AnswerAlert(true));
            Assert.IsType<CustomerDetail>(Page);
            Assert.DoesNotContain("4", BookedSeats());

            Tap("DomesticPayment");
            var button = Get<Button>("CancelBottomButton");
            Server.MarkPaid(LimousineBookingInfo.Current.TransactionId);
            Run(button.SendClicked);
            Assert.Equal("Đặt vé mới", button.Text);
            Assert.IsType<MainPage>(Page);
            Assert.Contains("4", BookedSeats());
        }
    }
}
