// Stand-in for Play services' common API (Android.Gms.Common): the status exception its tasks fail with.
namespace Android.Gms.Common.Apis
{
    /// <summary>Stand-in for com.google.android.gms.common.api.ApiException.</summary>
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(int statusCode, string message) : base(statusCode + ": " + message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
