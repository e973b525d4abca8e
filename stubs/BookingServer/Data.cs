/*
 * Plain property bags that System.Text.Json fills from data.json and from request bodies, and that
 * the server reads as they are; none of them checks its values.
 */
using System;
using System.Collections.Generic;

namespace IxnoDex.BookingServer
{
    /// <summary>
    /// The contents of data.json.
    /// </summary>
    public class BookingData
    {
        public List<string> Messages { get; set; }
        public List<string> EngMessages { get; set; }
        public decimal DomesticFee { get; set; }
        public decimal InternationalFee { get; set; }
        public int HoldMinutes { get; set; }
        public List<RouterData> Routers { get; set; }
        public List<PointData> Points { get; set; }
        public List<LimousineShiftData> Shifts { get; set; }
        public List<StationData> Stations { get; set; }
        public List<BusData> Buses { get; set; }
    }

    public class RouterData
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class PointData
    {
        public int RouterId { get; set; }
        public bool Up { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public decimal Surcharge { get; set; }
    }

    public class Fare
    {
        public decimal PriceA { get; set; }
        public decimal PriceB { get; set; }
        public decimal PriceVipA { get; set; }
        public decimal PriceVipB { get; set; }
    }

    public class LimousineShiftData : Fare
    {
        public int Id { get; set; }
        public int RouterId { get; set; }
        public string Name { get; set; }
        public int SeatCount { get; set; }
        public List<int> Sold { get; set; }
    }

    public class StationData
    {
        public int Code { get; set; }
        public string EnglishName { get; set; }
        public string NativeName { get; set; }
    }

    public class BusData
    {
        public int VehicleId { get; set; }
        public int DepartureId { get; set; }
        public int DestinationId { get; set; }
        public string StartTime { get; set; }
        public decimal Price { get; set; }
        public decimal PriceEat { get; set; }
        public List<int> Sold { get; set; }
    }

    public class Hold
    {
        public string ReserveId { get; set; }
        public string TranId { get; set; }
        public int ShiftId { get; set; }
        public DateTime Date { get; set; }
        public List<int> Seats { get; set; }
        public bool Cancelled { get; set; }
    }

    public class Transaction
    {
        public string Id { get; set; }
        public decimal Amount { get; set; }
        public int PaymentType { get; set; }
        public bool Paid { get; set; }
    }

    public class BookingRequest
    {
        public int ShiftId { get; set; }
        public string StartDate { get; set; }
        public string SeatNumber { get; set; }
        public string SeatPickDrop { get; set; }
        public string DepartureId { get; set; }
        public string DestinationId { get; set; }
    }

    public class CancelRequest
    {
        public string TransactionId { get; set; }
    }

    public class TransactionRequest
    {
        public string TransactionId { get; set; }
        public string TotalValue { get; set; }
        public int PaymentType { get; set; }
    }

    public class ShiftRequest
    {
        public int Departure { get; set; }
        public int Destination { get; set; }
        public string Date { get; set; }
    }

    public class SeatRequest
    {
        public int Departure { get; set; }
        public int Destination { get; set; }
        public int Shift { get; set; }
    }
}
