using System;
using System.Collections.Generic;
using IxnoDex.Models;
using Xunit;

namespace IxnoDex.Tests
{
    public class RulesTests
    {
        [Fact]
        public void SeatsString_Sends5AAnd6AAs10And11_AndLeavesPickUpSeatsOut()
        {
            var booking = new LimousineBookingInfo { Seats = new List<string> { "1", "5A", "6A", "3" } };
            Assert.Equal("1,10,11,3", booking.SeatsString());
            booking.VipSeats.Add("3");
            Assert.Equal("1,10,11", booking.SeatsString());
            booking.VipSeats.AddRange(new[] { "1", "5A", "6A" });
            Assert.Equal("", booking.SeatsString());
        }

        [Fact]
        public void CalculatePrice_ChargesEachSeatItsClassFare_VipForPickUpSeats()
        {
            var booking = new LimousineBookingInfo
            {
                Seats = new List<string> { "5A", "6", "1", "9" },
                Shift = new LimousineShift { PriceA = 1, PriceB = 10, PriceVipA = 100, PriceVipB = 1000 }
            };
            Assert.Equal(22, booking.CalculatePrice());
            booking.VipSeats.AddRange(new[] { "6", "9" });
            Assert.Equal(1111, booking.CalculatePrice());
        }

        [Fact]
        public void MultiLangText_FollowsLanguage_OutOfRangeIsEmpty()
        {
            var text = new MultiLangText();
            text.Add("Chọn ghế", "Select seats");
            try
            {
                Utils.Language = Languages.Vie;
                Assert.Equal("Chọn ghế", text.Get(0));
                Assert.Equal("Chọn ghế", text.Get(" Chọn ghế "));
                Utils.Language = Languages.Eng;
                Assert.Equal("Select seats", text.Get(0));
                Assert.Equal("Select seats", text.Get("Chọn ghế"));
                Assert.Equal("", text.Get(1));
                Assert.Equal("", text.Get(-1));
                Assert.Equal("", text.Get("Không có"));
            }
            finally
            {
                Utils.Language = Languages.Vie;
            }
        }

        [Fact]
        public void TimeSpanToString_PadsHoursAndMinutes()
        {
            Assert.Equal("07:05", Utils.TimeSpanToString(new TimeSpan(7, 5, 0)));
            Assert.Equal("21:30", Utils.TimeSpanToString(new TimeSpan(21, 30, 0)));
            Assert.Equal("", Utils.TimeSpanToString(null));
        }
    }
}
