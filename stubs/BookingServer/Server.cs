// Stand-in for the bus company's booking server, which can't be had here: the REST API that the
// app calls under /Service.svc/rest/, computed from data.json, with holds and payments kept in
// memory. It also serves the stand-in of the card payment gateway's page, which answers unpaid:
// only a test's own in-process call to MarkPaid turns a transaction to paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace IxnoDex.BookingServer
{
    /// <summary>
    /// Serves the API through ASP.NET Core minimal APIs, with JSON property names left as declared,
    /// on port 8686 of the loopback address unless urls is given. A limousine seat counts as taken
    /// when it is sold in data.json or sits in an uncancelled hold for the same shift and date, and
    /// holds, cancels and transactions all change under one lock. Fares add the pick-up and
    /// drop-off points' surcharges to each of the shift's four prices. A booking charges the A
    /// prices for seats 3–6, 5A and 6A and the B prices otherwise, using the VIP pair for the seats
    /// sent as pick-up seats. Bus seats come only from Sold, whatever the date, and a past date
    /// gives no shifts or buses.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Server.Create(args).App.Run();
        }
    }

    public class Server
    {
        static readonly int[] SeatsA = { 3, 4, 5, 6, 10, 11 };
        const int BusSeats = 39;

        public BookingData Data { get; }
        public WebApplication App { get; }
        readonly List<Hold> holds = new List<Hold>();
        readonly List<Transaction> transactions = new List<Transaction>();
        readonly object sync = new object();

        /// <summary>
        /// Starts the server in this process on url ("http://127.0.0.1:0" takes a free port).
        /// </summary>
        public static Server Start(string url)
        {
            var server = Create(new[] { "--urls", url });
            server.App.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        /// <summary>
        /// The address the server listens on, once started.
        /// </summary>
        public string Url { get { return App.Urls.First(); } }

        /// <summary>
        /// What the card holder's bank would do; no HTTP route or setting calls it.
        /// </summary>
        public void MarkPaid(string transactionId)
        {
            lock (sync) transactions.First(t => t.Id == transactionId).Paid = true;
        }

        public static Server Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:8686");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            return new Server(builder.Build());
        }

        Server(WebApplication app)
        {
            App = app;
            Data = JsonSerializer.Deserialize<BookingData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var api = app.MapGroup("/Service.svc/rest");

            api.MapPost("/GetMessages", () => new { Status = true, Messages = Data.Messages, Eng_Messages = Data.EngMessages });
            api.MapPost("/GetCardFee", () => new { Status = true, Data.DomesticFee, Data.InternationalFee });
            api.MapGet("/GetLimousineRouters", () => new { ListRouters = Data.Routers });
            api.MapGet("/GetLimousineShifts", (int routerId, DateTime date) => new
            {
                ListShifts = date < DateTime.Today ? new object[0] : Data.Shifts.Where(s => s.RouterId == routerId).Select(s => (object)new
                {
                    s.Id, s.Name, Date = date.ToString("yyyy-MM-dd"), s.SeatCount,
                    FreeSeat = s.SeatCount - Taken(s, date).Count, s.PriceA, s.PriceB, s.PriceVipA, s.PriceVipB
                }).ToArray()
            });
            api.MapGet("/GetLimousinePoints", (int shiftId) =>
            {
                var points = Data.Points.Where(p => p.RouterId == Data.Shifts.FirstOrDefault(s => s.Id == shiftId)?.RouterId);
                return new
                {
                    Ups = points.Where(p => p.Up).Select(p => new { p.Key, p.Value }),
                    Downs = points.Where(p => !p.Up).Select(p => new { p.Key, p.Value })
                };
            });
            api.MapGet("/GetLimousinePriceByPoints", (int routerId, int shiftId, DateTime date, string pickPoint, string dropPoint) =>
            {
                var shift = Data.Shifts.FirstOrDefault(s => s.Id == shiftId && s.RouterId == routerId);
                var up = Point(shift, true, pickPoint);
                var down = Point(shift, false, dropPoint);
                if (up == null || down == null) return Results.Json(Fail("Không tìm thấy chuyến hoặc điểm đón, trả"), statusCode: 404);
                return Results.Json(Fares(shift, up, down));
            });
            api.MapGet("/GetBookedSeats", (int shiftId, DateTime date) =>
            {
                var shift = Data.Shifts.FirstOrDefault(s => s.Id == shiftId);
                // The app finds a seat's button as "Seat" + number, and seats 10 and 11 are Seat5a and Seat6a.
                return new { BookedSeats = shift == null ? new string[0] : Taken(shift, date).Select(s => SeatName(s).ToLowerInvariant()).ToArray() };
            });
            api.MapPost("/BookingLimousineTicketPickUp", (BookingRequest r) => Book(r));
            api.MapPost("/CancelLimousineTicket", (CancelRequest r) =>
            {
                lock (sync)
                {
                    var hold = holds.FirstOrDefault(h => h.ReserveId == r.TransactionId && !h.Cancelled);
                    if (hold == null) return Fail("Không tìm thấy vé giữ chỗ " + r.TransactionId);
                    hold.Cancelled = true;
                    return new { Status = true, Message = "Đã huỷ giữ chỗ " + r.TransactionId };
                }
            });
            api.MapPost("/CreateTransactionInfo", (TransactionRequest r, HttpRequest request) =>
            {
                lock (sync)
                {
                    var hold = holds.FirstOrDefault(h => h.TranId == r.TransactionId && !h.Cancelled);
                    if (hold == null) return new { TransactionId = "0", PaymentLink = "Không tìm thấy giao dịch " + r.TransactionId };
                    var transaction = new Transaction
                    {
                        Id = (transactions.Count + 1).ToString(),
                        Amount = decimal.Parse(r.TotalValue, CultureInfo.InvariantCulture),
                        PaymentType = r.PaymentType
                    };
                    transactions.Add(transaction);
                    return new { TransactionId = transaction.Id, PaymentLink = $"{request.Scheme}://{request.Host}/Service.svc/rest/PaymentPage?id={transaction.Id}" };
                }
            });
            api.MapGet("/PaymentPage", (string id) =>
            {
                Transaction transaction;
                lock (sync) transaction = transactions.FirstOrDefault(t => t.Id == id);
                if (transaction == null) return Results.NotFound();
                return Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Thanh toán</title></head><body>"
                    + $"<h1>Thanh toán thẻ</h1><p>Giao dịch {transaction.Id}: {transaction.Amount.ToString("N0", CultureInfo.InvariantCulture)} đ, {(transaction.PaymentType == 2 ? "thẻ quốc tế" : "thẻ nội địa")}</p>"
                    + $"<input type=\"hidden\" name=\"ixnodex\" value=\"{(transaction.Paid ? "success" : "pending")}\"></body></html>", "text/html; charset=utf-8");
            });

            api.MapGet("/stations", () => new { ListStation = Data.Stations });
            api.MapPost("/GetShift", (ShiftRequest r) =>
            {
                if (!Data.Stations.Any(s => s.Code == r.Departure) || !Data.Stations.Any(s => s.Code == r.Destination))
                    return (object)Fail("Không tìm thấy ga đi hoặc ga đến");
                var date = DateTime.ParseExact(r.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                return new
                {
                    Status = true, Message = "",
                    ListShift = date < DateTime.Today ? new object[0] : Data.Buses.Where(b => b.DepartureId == r.Departure && b.DestinationId == r.Destination).Select(b => (object)new
                    {
                        b.DepartureId, b.DestinationId, b.VehicleId, b.StartTime, Date = r.Date, StartDate = r.Date + " " + b.StartTime,
                        b.Price, b.PriceEat, AvailableSlot = BusSeats - b.Sold.Count
                    }).ToArray()
                };
            });
            api.MapPost("/GetSeat", (SeatRequest r) =>
            {
                var bus = Data.Buses.FirstOrDefault(b => b.VehicleId == r.Shift && b.DepartureId == r.Departure && b.DestinationId == r.Destination);
                if (bus == null) return (object)Fail("Không tìm thấy xe " + r.Shift);
                return new
                {
                    Status = true, Message = "",
                    ListSeat = Enumerable.Range(1, BusSeats).Select(s => new
                    {
                        SeatId = s, bus.Price, bus.PriceEat,
                        // The upper floor holds 8–14, 21–26 and 33–39.
                        Floor = s <= 7 || (s >= 15 && s <= 20) || (s >= 27 && s <= 32) ? 1 : 2,
                        Available = !bus.Sold.Contains(s)
                    })
                };
            });
        }

        object Book(BookingRequest r)
        {
            var shift = Data.Shifts.FirstOrDefault(s => s.Id == r.ShiftId);
            var plain = SeatNumbers(r.SeatNumber);
            var pickUp = SeatNumbers(r.SeatPickDrop);
            var seats = plain.Concat(pickUp).ToList();
            if (seats.Count == 0) return Fail("Chưa chọn ghế");
            if (shift == null) return Fail("Không tìm thấy chuyến " + r.ShiftId);
            var up = Point(shift, true, r.DepartureId);
            var down = Point(shift, false, r.DestinationId);
            if (up == null || down == null) return Fail("Không tìm thấy điểm đón hoặc điểm trả");
            var outside = seats.Where(s => s < 1 || s > shift.SeatCount).ToList();
            if (outside.Count > 0) return Fail($"Chuyến {shift.Name} không có ghế {SeatName(outside[0])}");
            var date = DateTime.ParseExact(r.StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var fares = Fares(shift, up, down);
            lock (sync)
            {
                var taken = Taken(shift, date);
                var held = seats.Where((s, i) => taken.Contains(s) || seats.IndexOf(s) != i).ToList();
                if (held.Count > 0) return Fail($"Ghế {SeatName(held[0])} đã có người đặt, xin chọn ghế khác");
                var total = plain.Sum(s => SeatsA.Contains(s) ? fares.PriceA : fares.PriceB)
                    + pickUp.Sum(s => SeatsA.Contains(s) ? fares.PriceVipA : fares.PriceVipB);
                var hold = new Hold { ReserveId = "R" + (holds.Count + 1), TranId = "T" + (holds.Count + 1), ShiftId = shift.Id, Date = date, Seats = seats };
                holds.Add(hold);
                return new
                {
                    Status = true, Message = "",
                    TicketInfomations = new
                    {
                        hold.TranId, ApiReserveId = hold.ReserveId, TicketCodes = seats.Select(s => hold.ReserveId + "-" + SeatName(s)),
                        ShiftName = shift.Name, DepartureName = up.Value, DestinationName = down.Value, TotalPrice = total, TimeCancel = Data.HoldMinutes
                    }
                };
            }
        }

        List<int> Taken(LimousineShiftData shift, DateTime date)
        {
            lock (sync)
            {
                return shift.Sold.Concat(holds.Where(h => h.ShiftId == shift.Id && h.Date == date.Date && !h.Cancelled).SelectMany(h => h.Seats)).ToList();
            }
        }

        PointData Point(LimousineShiftData shift, bool up, string key)
        {
            return Data.Points.FirstOrDefault(p => shift != null && p.RouterId == shift.RouterId && p.Up == up && p.Key == key);
        }

        static Fare Fares(LimousineShiftData shift, PointData up, PointData down)
        {
            var surcharge = up.Surcharge + down.Surcharge;
            return new Fare
            {
                PriceA = shift.PriceA + surcharge, PriceB = shift.PriceB + surcharge,
                PriceVipA = shift.PriceVipA + surcharge, PriceVipB = shift.PriceVipB + surcharge
            };
        }

        /// <summary>
        /// A comma list of seats as the app sends them; 5A and 6A are seats 10 and 11, and a seat
        /// that is no number is 0.
        /// </summary>
        static List<int> SeatNumbers(string list)
        {
            return (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(s => s == "5A" ? 10 : s == "6A" ? 11 : int.TryParse(s, out var n) ? n : 0).ToList();
        }

        static string SeatName(int seat)
        {
            return seat == 10 ? "5A" : seat == 11 ? "6A" : seat.ToString();
        }

        static object Fail(string message)
        {
            return new { Status = false, Message = message };
        }
    }
}
