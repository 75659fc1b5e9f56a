/*
 * Holds an API call's outcome as a value, an API error or an exception; IsSuccess needs a value
 * and neither error, and ErrorMessage prefers the API error's message.
 */
using System;

namespace BusArrivals.Core.Tfl
{
    public class ApiResult<T>
    {
        public T Success { get; set; }
        public Api.ApiError ApiError { get; set; }
        public Exception Exception { get; set; }

        public bool IsSuccess => Success != null && ApiError == null && Exception == null;
        public string ErrorMessage
        {
            get
            {
                if (ApiError != null)
                    return ApiError.Message;

                if (Exception != null)
                    return Exception.Message;

                return null;
            }
        }
    }
}
