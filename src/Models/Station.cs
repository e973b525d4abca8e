/*
 * A station from GetStations. The static AllStations is shared by all code and stays null until it
 * is assigned.
 */
using System.Collections.Generic;

namespace IxnoDex.Models
{
    public class Station
    {
        public static List<Station> AllStations;

        public int Code { get; set; }
        public string EnglishName { get; set; }
        public string NativeName { get; set; }
    }
}
