/*
 * A seat entry in GetSeatResponse.ListSeat. With DataContract present, Newtonsoft fills only
 * members marked DataMember, so every property here carries that attribute.
 */
using System.Runtime.Serialization;

namespace IxnoDex.Models
{
    [DataContract]
    public class Seat
    {
        [DataMember]
        public int SeatId { get; set; }

        [DataMember]
        public decimal Price { get; set; }

        [DataMember]
        public decimal PriceEat { get; set; }

        [DataMember]
        public int Floor { get; set; }

        [DataMember]
        public string PositionX { get; set; }

        [DataMember]
        public string PositionY { get; set; }

        [DataMember]
        public bool Available { get; set; }
    }
}
