namespace BelbeLio.Services
{
    /// <summary>
    /// Thrown by ApiHelper when the service answers 401 (wrong or expired credentials, or an
    /// account that is not active). Derives from ApiException, so callers that catch only
    /// ApiException catch it too; internal like its base.
    /// </summary>
    class ApiUnauthorizedException : ApiException
    {
        public ApiUnauthorizedException() : base()
        {

        }
    }
}
