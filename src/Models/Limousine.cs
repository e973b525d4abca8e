/*
 * Models for limousine booking: routes, shifts, pick and drop points, seats and tickets.
 * LimousineBookingInfo gathers one booking and can be kept in the static Current. Its seat labels
 * fall into the fixed groups SeatsA and SeatsB, which decide which of the shift's four prices
 * CalculatePrice charges. SeatsString turns the non-VIP seats into a comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxnoDex.Models
{
    public class CustomerInfo
    {
        public string FullName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }

    public class GetLimousinePriceByPointsResult
    {
        public float PriceA { get; set; }
        public float PriceB { get; set; }
        public float PriceVipA { get; set; }
        public float PriceVipB { get; set; }
    }

    public class LimousineBookingInfo
    {
        public static LimousineBookingInfo Current;

        /// <summary>
        /// Seat labels are matched as exact strings. A label in neither list adds nothing in
        /// CalculatePrice but still appears in SeatsString.
        /// </summary>
        public static List<string> SeatsA = new List<string> { "3", "4", "5", "5A", "6", "6A" };
        public static List<string> SeatsB = new List<string> { "1", "2", "7", "8", "9" };

        public int RouterId { get; set; }
        public int ShiftId { get; set; }
        public LimousineShift Shift { get; set; }
        public DateTime StartDate { get; set; }
        public LimousineDropPoint PickPoint { get; set; }
        public LimousineDropPoint DropPoint { get; set; }
        public List<string> Seats { get; set; }
        public List<string> VipSeats { get; set; }
        public List<LimousineSeat> Names { get; set; }

        public CustomerInfo CustomerInfo { get; set; }
        public LimousineTicket TicketInfo { get; set; }

        public string TransactionId { get; set; }
        public string PaymentUrl { get; set; }

        public bool IsCompleted { get; set; }
        public List<string> Logs { get; set; }

        /// <summary>
        /// Seats, Names, Shift and CustomerInfo stay null until set. SeatsString needs Seats, and
        /// CalculatePrice needs Seats and, once any seat matches a group, Shift.
        /// </summary>
        public LimousineBookingInfo()
        {
            IsCompleted = false;
            Logs = new List<string>();
            VipSeats = new List<string>();
        }

        public string SeatsString()
        {
            // Seats 3, 5A and 7 with 7 in VipSeats give 3,10. VIP seats are skipped, 5A and 6A are
            // written as 10 and 11, and the trailing comma is trimmed; no seats gives an empty
            // string.
            var ss = string.Empty;
            foreach (var seat in this.Seats)
            {
                //ignore vip booking
                if (VipSeats.Contains(seat))
                    continue;

                if (seat == "5A")
                    ss += "10,";
                else if (seat == "6A")
                    ss += "11,";
                else
                    ss += $"{seat},";
            }

            if (ss.EndsWith(","))
                ss = ss.Substring(0, ss.Length - 1);

            return ss;
        }

        /// <summary>
        /// Seats 3 and 7 with 7 in VipSeats cost Shift.PriceA plus Shift.PriceVipB. Unlike
        /// SeatsString, this method counts VIP seats, at their VIP price.
        /// </summary>
        public float CalculatePrice()
        {
            float value = 0;

            foreach (var seat in Seats)
            {
                if (SeatsA.Contains(seat))
                {
                    if (VipSeats.Contains(seat))
                        value += Shift.PriceVipA;
                    else
                        value += Shift.PriceA;
                }
                else if (SeatsB.Contains(seat))
                {
                    if (VipSeats.Contains(seat))
                        value += Shift.PriceVipB;
                    else
                        value += Shift.PriceB;
                }
            }

            return value;
        }
    }

    public class LimousineDropPoint
    {
        /// <summary>
        /// GetLimoDropPoints maps the Ups and Downs of its reply onto lists of these key/value
        /// pairs.
        /// </summary>
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class LimousinePickDropList
    {
        /// <summary>
        /// These are initialized so the empty fallback from GetLimoDropPoints has empty lists
        /// rather than null.
        /// </summary>
        public List<LimousineDropPoint> PickPoint = new List<LimousineDropPoint>();
        public List<LimousineDropPoint> DropPoint = new List<LimousineDropPoint>();
    }

    public class LimousineSeat
    {
        public string SeatNo { get; set; }
        public string Name { get; set; }
        public bool IsPickUp { get; set; }
        public string PickUpAddress { get; set; }
    }

    public class LimousineShift
    {
        /// <summary>
        /// Nullable and starting at 0; a reply that carries null leaves it null.
        /// </summary>
        public int? RouterId { get; set; } = 0;
        public int Id { get; set; }
        public string Name { get; set; }
        public string Date { get; set; }
        public int FreeSeat { get; set; }
        public float PriceA { get; set; }
        public float PriceB { get; set; }
        public float PriceVipA { get; set; }
        public float PriceVipB { get; set; }
        public int SeatCount { get; set; }
        public string RouteName { get; set; }

        /// <summary>
        /// Name 08:00 with FreeSeat 5 gives 08:00 - 5 free seats.
        /// </summary>
        public string OutShiftName { get { return Name + $" - {this.FreeSeat.ToString()} free seats"; } }
        public string OutShiftText { get { return RouteName; } }
    }

    public class LimousineTicket
    {
        public string TranId { get; set; }
        public List<string> TicketCodes { get; set; }
        public string ShiftName { get; set; }
        public string DepartureName { get; set; }
        public string DestinationName { get; set; }

        public List<string> TicketCodesEnd { get; set; }
        public string ShiftNameEnd { get; set; }
        public string DepartureNameEnd { get; set; }
        public string DestinationNameEnd { get; set; }

        public decimal TotalPrice { get; set; }
        public int TimeCancel { get; set; }
        public string ApiReserveId { get; set; }
    }

    public class Router
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Routers
    {
        private static List<Router> _all;
        /// <summary>
        /// Built on the first read and reused after that. The list is fixed in code rather than
        /// fetched like GetLimoRouters.
        /// </summary>
        public static List<Router> All
        {
            get
            {
                if (_all == null)
                {
                    _all = new List<Router>
                    { 
                        new Router {Id = 11, Name = "100 Main Street - Hải Phòng Limo" }, 
                        new Router {Id = 12, Name = "Hải Phòng - 100 Main Street Limo" }, 
                        new Router {Id = 14, Name = "200 Station Road - 100 Main Street - Hải Phòng" }, 
                        new Router {Id = 13, Name = "Hải Phòng - 100 Main Street - 200 Station Road" } 
                    };
                }

                return _all;
            }
        }
    }
}
