/*
 * One bookable shift from GetShiftResponse.ListShift, with display text built from its fields.
 * Because of DataContract, Newtonsoft binds only DataMember members. RStartTime and REndTime are
 * therefore never read from the reply, and StartTime and EndTime fall back to them only when their
 * own strings are blank.
 */
using System;
using System.Runtime.Serialization;

namespace IxnoDex.Models
{
    [DataContract]
    [Serializable]
    public class AvailableVehicle
    {
        private string _starttime, _endtime;

        [DataMember]
        public int DepartureId { get; set; }

        [DataMember]
        public int VehicleId { get; set; }

        public TimeSpan RStartTime { get; set; }

        [DataMember]
        public int DestinationId { get; set; }

        public TimeSpan REndTime { get; set; }

        [DataMember]
        public string Duration { get; set; }

        [DataMember]
        public int AvailableSlot { get; set; }

        [DataMember]
        public string Date { get; set; }

        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public int ShiftType { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public decimal Price { get; set; }

        [DataMember]
        public decimal PriceEat { get; set; }

        [DataMember]
        public bool Eat { get; set; }

        [DataMember]
        public bool IsDiscount { get; set; }

        [DataMember]
        public string StartTime { get
            {
                // The first read that finds a blank value caches the formatted RStartTime, for
                // example 07:05, so later changes to RStartTime no longer show. EndTime below
                // recomputes on every read instead.
                if (string.IsNullOrWhiteSpace(_starttime))
                {
                    _starttime = Utils.TimeSpanToString(RStartTime);
                }
                return _starttime;
            }
            set { _starttime = value; }
        }

        [DataMember]
        public string EndTime { get { return string.IsNullOrWhiteSpace(_endtime) ? Utils.TimeSpanToString(REndTime) : _endtime; } set { _endtime = value; } }

        [DataMember]
        public string VehicleType { get; set; }

        [DataMember]
        public string VehicleTypeEng { get; set; }

        [DataMember]
        public string RealDeparture { get; set; }

        [DataMember]
        public string RealDestination { get; set; }

        /// <summary>
        /// VehicleId 42 with a start of 07:05 gives HL0042 : 07:05.
        /// </summary>
        public string Title { get { return "HL" + VehicleId.ToString("D4") + " : " + StartTime; } }
        /// <summary>
        /// The meal-price clause is left out when PriceEat is 0. N0 uses the current culture's
        /// group separator.
        /// </summary>
        public string Detail { get { return $"Còn {AvailableSlot} chỗ trống. Giá {Price.ToString("N0")}." + (PriceEat == 0 ? "" : " Giá vé kèm ăn " + PriceEat.ToString("N0") + "."); } }
    }
}
