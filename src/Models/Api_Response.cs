/*
 * Reply models that ApiClient and MainRoutesApiClient fill with Newtonsoft's ToObject, matching by
 * property name. The endpoint methods also build them by hand as failure fallbacks with Status
 * false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IxnoDex.Models
{
    public class ApiResponse
    {
        public string Message { get; set; }
        public bool Status { get; set; }
    }

    public class BookingLimousineTicketResponse
    {
        public string Message { get; set; }
        public bool Status { get; set; }
        /// <summary>
        /// ApiClient's booking fallbacks leave this null.
        /// </summary>
        public LimousineTicket TicketInfomations { get; set; }
    }

    public class CardFeeResponse
    {
        public decimal DomesticFee { get; set; }
        public decimal InternationalFee { get; set; }
        public bool Status { get; set; }
        public string Error { get; set; }
    }

    public class GetMessagesResponse
    {
        public string Error { get; set; }
        public List<string> Messages { get; set; }
        public List<string> Eng_Messages { get; set; }
        public bool Status { get; set; }
    }

    /// <summary>
    /// When DataContract is present, Newtonsoft binds only the members marked DataMember, so any
    /// new property here needs that attribute to be filled from the reply.
    /// </summary>
    [DataContract]
    [KnownType(typeof(string))]
    public class GetSeatResponse
    {
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public bool Status { get; set; }
        [DataMember]
        public string ErrCode { get; set; }
        [DataMember]
        public List<Models.Seat> ListSeat { get; set; }
    }

    [DataContract]
    [KnownType(typeof(AvailableVehicle))]
    public class GetShiftResponse
    {
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public bool Status { get; set; }
        [DataMember]
        public string ErrCode { get; set; }
        [DataMember]
        public List<AvailableVehicle> ListShift { get; set; }
    }

    /// <summary>
    /// This type has no Status field; the fallbacks in CreateTransactionInfo signal failure with
    /// TransactionId 0 instead.
    /// </summary>
    public class TransactionResponse
    {
        public string TransactionId { get; set; }
        public string PaymentLink { get; set; }
    }
}
