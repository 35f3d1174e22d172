/*
 * Declares the event and callback signatures that cloud components use around requests, work
 * progress, errors and sign-in, plus IInitialize.
 */
namespace QuariBex.Base
{
    /// <summary>
    /// All handlers of a delegate with a ref flag share that one variable, so the caller sees the
    /// value the last handler left.
    /// </summary>
    public delegate void DefaultEvent(object sender, ref bool fHandled);

    public delegate void SimpleEvent(object sender);

    public delegate void AsyncRequest(System.IO.Stream stream, CloudResponse cloudResponse);

    public delegate CloudResponse HttpDoRequest(string strMethod, string strUrl, System.IO.Stream requestStream, System.IO.Stream responseStream, HttpRequestInfo httpRequestInfo);

    public delegate void OnWork(object sender, HttpWorkType httpWorkType, HttpRequestContext httpRequestContext, long nWorkCount, long nContentLength);

    public delegate void OnBeforeRequest(object sender, HttpRequestContext httpRequestContext, ref bool fHandled);

    public delegate void OnAfterRequest(object sender, HttpRequestContext httpRequestContext);

    public delegate void OnAuthentication(object args, string strUsername, string strPassword);

    public delegate void OnError(object sender, CloudResponse cloudResponse, System.IO.Stream contentStream, ref bool fHandled);

    public interface IInitialize
    {
        void Initialize();
    }
}
