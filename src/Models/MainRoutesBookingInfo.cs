/*
 * Holds the main-route choices: both stations, the date, the chosen AvailableVehicle shift, the
 * selected seat ids and the isWithMeal flag.
 */
using System;
using System.Collections.Generic;

namespace IxnoDex.Models
{
    public class MainRoutesBookingInfo
    {
        public Station Destination { get; set; }
        public Station Departure { get; set; }
        public DateTime StartDate { get; set; }
        public AvailableVehicle SelectedShift { get; set; }
        public List<int> SelectedSeats { get; set; }

        public bool isWithMeal { get; set; }
    }
}
