/*
 * Wraps the booking service's REST calls. GetClient builds an HttpClient on LinkApi, and Get and
 * Post send a request and parse the reply body into a JObject. Each endpoint method builds its
 * query string or JSON body from the shared static Username and Key, calls Get or Post, and maps
 * the JObject onto a model with ToObject. Get and Post turn any failure into null. Most endpoint
 * methods then turn a null or a mapping exception into an empty list or a fallback object marked
 * as failed, so their callers get a value rather than an exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace IxnoDex.Models
{
    public class ApiClient
    {
        /// <summary>
        /// Username and Key go with every request shown here: in the query string of GET calls, and
        /// as fields of the JSON body of POST calls, including those made through
        /// MainRoutesApiClient.
        /// </summary>
        public static string Username = "YOUR_API_USERNAME";
        public static string Key = "YOUR_API_KEY";
        /// <summary>
        /// This base ends with a slash, so under Uri rules a relative name such as GetMessages is
        /// added as a new segment after the last one rather than replacing it.
        /// </summary>
        public static string LinkApi = "https://api.busline.example:8686/Service.svc/rest/";

        /// <summary>
        /// Returns a new client on each call; Get and Post dispose it with using once the reply
        /// body has been read.
        /// </summary>
        public static HttpClient GetClient()
        {
            var client = new HttpClient { BaseAddress = new Uri(LinkApi) };

            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return client;
        }

        public static async Task<JObject> Get(string url)
        {
            try
            {
                using (var client = GetClient())
                {
                    // The status code is not checked, so an error reply whose body is a JSON
                    // object is returned like a success. A body that is empty, not JSON, or a JSON
                    // array makes JObject.Parse throw, and the catch turns that into null.
                    var content = await (await client.GetAsync(url)).Content.ReadAsStringAsync();
                    return JObject.Parse(content);
                }
            }
            catch (Exception) { }
            // Null is the only failure signal, whether the cause was a network error, a timeout or
            // a parse error.
            return null;
        }

        public static async Task<JObject> Post(string url, object @params)
        {
            try
            {
                using (var client = GetClient())
                {
                    // The property names of the anonymous object become the JSON field names
                    // exactly as written, for example username and key.
                    var stringContent = JsonConvert.SerializeObject(@params);
                    var byteContent = new ByteArrayContent(Encoding.UTF8.GetBytes(stringContent));
                    // The content type has to be set on the content itself; the Accept header from
                    // GetClient applies only to the reply.
                    byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    var content = await (await client.PostAsync(url, byteContent)).Content.ReadAsStringAsync();
                    return JObject.Parse(content);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Any failure, whether a null reply or a mapping exception, gives Status false with both
        /// message lists empty rather than null.
        /// </summary>
        public static async Task<GetMessagesResponse> GetMessages()
        {
            try
            {
                var request = new
                {
                    username = ApiClient.Username,
                    key = ApiClient.Key
                };

                var jo = await Post("GetMessages", request);
                if (jo == null)
                {
                    return new GetMessagesResponse()
                    {
                        Status = false,
                        Error = "API error",
                        Eng_Messages = new List<string>(),
                        Messages = new List<string>()
                    };
                }

                // Fields missing from the reply keep their default values, so the lists can still
                // be null after a successful parse.
                var res = jo.ToObject<GetMessagesResponse>();
                return res;
            }
            catch { }

            return new GetMessagesResponse()
            {
                Status = false,
                Error = "API error",
                Eng_Messages = new List<string>(),
                Messages = new List<string>()
            };
        }

        public static async Task<CardFeeResponse> GetCardFee()
        {
            try
            {
                var request = new
                {
                    username = ApiClient.Username,
                    key = ApiClient.Key
                };

                var jo = await Post("GetCardFee", request);
                if (jo == null)
                {
                    // The fallback sets both fees to 2 instead of leaving them at 0, so a caller
                    // that ignores Status still reads non-zero fees.
                    return new CardFeeResponse() { Status = false, Error = "Lỗi API", DomesticFee = 2, InternationalFee = 2 };
                }

                var res = jo.ToObject<CardFeeResponse>();
                return res;
            }
            catch { }

            return new CardFeeResponse() { Status = false, Error = "Lỗi API", DomesticFee = 2, InternationalFee = 2 };
        }

        public static async Task<List<Router>> GetLimoRouters()
        {
            var jo = await Get($"GetLimousineRouters?username={Username}&key={Key}");
            // There is no try block here: a null reply or a missing ListRouters property falls
            // through the null-conditional chain to an empty list.
            return jo?["ListRouters"]?.ToObject<List<Router>>() ?? new List<Router>();
        }

        public static async Task<List<LimousineShift>> GetLimoShifts(int routerId, DateTime date)
        {
            try
            {
                // The bool is interpolated as the text False, and the date is sent in yyyy-MM-dd
                // form.
                var jo = await Get($"GetLimousineShifts?username={Username}&key={Key}&routerId={routerId}&date={date.ToString("yyyy-MM-dd")}&bookingInApp={false}");
                // A null reply or a missing ListShifts makes this line throw, and the catch turns
                // that into an empty list.
                return jo["ListShifts"].ToObject<List<LimousineShift>>();
            }
            catch (Exception)
            { }
            return new List<LimousineShift>();
        }

        public static async Task<LimousinePickDropList> GetLimoDropPoints(int shiftId)
        {
            try
            {
                var jo = await Get($"GetLimousinePoints?shiftId={shiftId}&username={Username}&key={Key}");
                // Both Ups and Downs must map. If either one fails, the catch returns an empty
                // pair, whose lists are empty rather than null thanks to the field initializers of
                // LimousinePickDropList.
                var ups = jo["Ups"].ToObject<List<LimousineDropPoint>>();
                var downs = jo["Downs"].ToObject<List<LimousineDropPoint>>();

                return new LimousinePickDropList() { PickPoint = ups, DropPoint = downs };
            }
            catch (Exception)
            { }
            return new LimousinePickDropList();
        }

        public static async Task<GetLimousinePriceByPointsResult> GetLimousinePriceByPoints(int routerid, int shiftid, DateTime indate, string pickPoint, string dropPoint)
        {
            try
            {
                var jo = await Get($"GetLimousinePriceByPoints?routerId={routerid}&shiftId={shiftid}&date={indate.ToString("yyyy-MM-dd")}&pickPoint={pickPoint}&dropPoint={dropPoint}&username=" + Username + "&key=" + Key);
                return jo.ToObject<GetLimousinePriceByPointsResult>();
            }
            catch (Exception)
            { }

            // On any failure all four prices are 0, the float default.
            return new GetLimousinePriceByPointsResult();
        }

        public static async Task<List<string>> GetLimoBookedSeat(int shiftId, DateTime date)
        {
            try
            {
                var jo = await Get($"GetBookedSeats?shiftId={shiftId}&username={Username}&key={Key}" + "&date=" + date.ToString("yyyy-MM-dd"));
                return jo["BookedSeats"].ToObject<List<string>>();
            }
            catch (Exception)
            { }

            // A null reply or a missing BookedSeats gives an empty list, which looks the same as a
            // shift with no booked seats.
            return new List<string>();
        }

        public static async Task<BookingLimousineTicketResponse> BookingLimousineTicket(
            int shiftId,
            DateTime date, 
            string seats, 
            string seatpicks, 
            string fullname, 
            string phone,
            string address,
            string email,
            string dep,
            string des,
            string routerId,
            bool returnticket = false)
        {
            try
            {
                // seats and seatpicks are sent as already-formatted strings, and isUsed and
                // shouldRound are always sent as false and true.
                var request = new
                {
                    shiftid = shiftId,
                    startdate = date.ToString("yyyy-MM-dd"),
                    customerName = fullname,
                    customerPhone = phone,
                    customerEmail = email,
                    seatNumber = seats,
                    seatPickDrop = seatpicks,
                    customerAddress = address,
                    username = ApiClient.Username,
                    key = ApiClient.Key,
                    departureId = dep,
                    destinationId = des,
                    router = routerId,
                    isUsed = false,
                    shouldRound = true
                };

                var jo = await Post("BookingLimousineTicketPickUp", request);
                // A null from Post covers both network and parse failures and gets this message;
                // an exception while mapping the reply reaches the catch and gets the other
                // message.
                if (jo == null)
                {
                    return new BookingLimousineTicketResponse()
                    {
                        Status = false,
                        Message = "Lỗi API, vui lòng thử lại sau"
                    };
                }

                return jo.ToObject<BookingLimousineTicketResponse>();
            }
            catch { }

            return new BookingLimousineTicketResponse()
            {
                Status = false,
                Message = "Lỗi hệ thống. Vui lòng thử lại sau"
            };
        }

        public static async Task<ApiResponse> CancelLimoTicket(string tranId, int stepId)
        {
            try
            {
                var extInfo = Utils.Version;
                // The inner try lets the cancel request go ahead if reading DeviceInfo.Model
                // throws, and hardwarecode is then the version alone. For version 1.2 and model X
                // it is 1.2|X.
                try
                {
                    extInfo = extInfo + "|" + DeviceInfo.Model;
                }
                catch
                { }

                var request = new
                {
                    username = ApiClient.Username,
                    key = ApiClient.Key,
                    transactionid = tranId,
                    steptype = stepId,
                    hardwarecode = extInfo
                };

                var jo = await Post("CancelLimousineTicket", request);
                if (jo == null)
                {
                    return new ApiResponse()
                    {
                        Status = false,
                        Message = "Lỗi API, vui lòng thử lại sau"
                    };
                }

                return jo.ToObject<ApiResponse>();
            }
            catch { }

            return new ApiResponse()
            {
                Status = false,
                Message = "Lỗi App, vui lòng thử lại sau"
            };
        }

        public static async Task<TransactionResponse> CreateTransactionInfo(
            int paymentType, string transactionId, decimal totalValue,
            string email, string firstName, string phone, string city, string district, string address)
        {
            try
            {
                var request = new
                {
                    paymentType = paymentType,
                    TransactionId = transactionId,
                    TotalValue = totalValue.ToString("0"),
                    Email = email,
                    FirstName = firstName,
                    Phone = phone,
                    City = city,
                    District = district,
                    Note = address,
                    username = ApiClient.Username,
                    key = ApiClient.Key,
                };

                var jo = await Post("CreateTransactionInfo", request);

                if (jo == null)
                {
                    // Both fallbacks mark failure with TransactionId 0 and put the message in
                    // PaymentLink, so PaymentLink holds text, not a link, whenever either fallback
                    // is returned.
                    return new TransactionResponse()
                    {
                        TransactionId = "0",
                        PaymentLink = "Lỗi API, vui lòng thử lại sau"
                    };
                }

                return jo.ToObject<TransactionResponse>();
            }
            catch { }

            return new TransactionResponse()
            {
                TransactionId = "0",
                PaymentLink = "Lỗi hệ thống, vui lòng thử lại sau"
            };
        }
    }
}
