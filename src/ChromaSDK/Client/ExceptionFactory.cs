using RestSharp;

namespace ChromaSDK.Client {
    /// <summary>
    /// Creates an exception for the response of an API call.
    /// </summary>
    /// <param name="methodName">The name of the called API method.</param>
    /// <param name="response">The response of the call.</param>
    public delegate System.Exception ExceptionFactory(string methodName, IRestResponse response);
}
