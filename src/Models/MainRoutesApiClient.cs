/*
 * Main-route booking calls made through ApiClient's Get and Post. GetStations lists stations,
 * GetShift lists the shifts for a departure, destination and date, and GetSeat lists the seats for
 * a shift. Each one turns a failure into an empty list or a response with Status false and an
 * error message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxnoDex.Models
{
    public class MainRoutesApiClient
    {
        public static async Task<List<Station>> GetStations()
        {
            try
            {
                var jo = await ApiClient.Get($"stations?username={ApiClient.Username}&key={ApiClient.Key}");
                // A null reply or a missing ListStation throws here, and the catch returns an
                // empty list.
                return jo["ListStation"].ToObject<List<Station>>();
            }
            catch (Exception)
            { }
            return new List<Station>();
        }

        public static async Task<GetShiftResponse> GetShift(int departure, int destination, DateTime date, int isroundtrip)
        {
            try
            {
                // The isroundtrip argument is sent under the field name isRefund, and the date in
                // yyyy-MM-dd form.
                var request = new
                {
                    username = ApiClient.Username,
                    key = ApiClient.Key,
                    departure = departure,
                    destination = destination,
                    date = date.ToString("yyyy-MM-dd"),
                    isRefund = isroundtrip
                };

                var jo = await ApiClient.Post("GetShift", request);

                // A null from Post gets the API message here; an exception while mapping gets the
                // system message in the fallback below.
                if (jo == null)
                {
                    return new GetShiftResponse()
                    {
                        Status = false,
                        Message = "Lỗi API, vui lòng thử lại sau"
                    };
                }

                return jo.ToObject<GetShiftResponse>();
            }
            catch (Exception)
            { }

            return new GetShiftResponse()
            {
                Status = false,
                Message = "Lỗi hệ thống. Vui lòng thử lại sau"
            };
        }

        public static async Task<GetSeatResponse> GetSeat(int departure, int destination, int shift, string startdate, string date)
        {
            try
            {
                // Unlike in GetShift, both dates arrive as strings and are sent unchanged, so
                // their format is up to the caller.
                var request = new
                {
                    username = ApiClient.Username,
                    key = ApiClient.Key,
                    departure = departure,
                    destination = destination,
                    shift = shift,
                    startDate = startdate,
                    date = date
                };

                var jo = await ApiClient.Post("GetSeat", request);
                
                if (jo == null)
                {
                    return new GetSeatResponse()
                    {
                        Status = false,
                        Message = "Lỗi API, vui lòng thử lại sau"
                    };
                }

                return jo.ToObject<GetSeatResponse>();
            }
            catch (Exception)
            { }

            return new GetSeatResponse()
            {
                Status = false,
                Message = "Lỗi hệ thống. Vui lòng thử lại sau"
            };
        }
    }
}
