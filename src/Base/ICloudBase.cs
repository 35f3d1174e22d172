/*
 * Defines what every cloud component offers: opening and closing, HTTP verbs in a string form and
 * a stream form, events around work, requests, errors and opening, and the Authenticator that
 * signs its requests. Each verb-named method has a string-returning form and a stream form that
 * returns a CloudResponse, and httpRequestInfo may be left out.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Net;
using QuariBex.Authentication;
using QuariBex.Common.AntiFreeze;

namespace QuariBex.Base
{
    /// <summary>
    /// Basic interface for any cloud provider with initial HTTP operations support
    /// </summary>
    public interface ICloudBase
    {
        /// <summary>
        /// BeginWork and EndWork pair with OnBeginWork and OnEndWork below and with
        /// IAntiFreezeBase's BeginWork and EndWork.
        /// </summary>
        event SimpleEvent BeginWork;
        event SimpleEvent EndWork;
        event OnError Error;
        event OnWork WorkingProgress;
        /// <summary>
        /// BeforeHttpRequest, BeforeOpen and AfterOpen carry a ref fHandled flag that their
        /// handlers can set.
        /// </summary>
        event OnBeforeRequest BeforeHttpRequest;
        event OnAfterRequest AfterHttpRequest;
        event DefaultEvent BeforeOpen;
        event DefaultEvent AfterOpen;
        event EventHandler Disposed;

        bool                    IsNewInstance { get; set; }
        string                  UserAgent { get; set; }
        string                  DisplayText { get; }
        bool                    Active { get; set; }
        bool                    IgnoreCertificateError { get; set; }
        bool                    AddNoCacheUrlParam { get; set; }
        /// <summary>
        /// Can hold any Authenticator subclass, such as CredentialAuthenticator or
        /// OAuthAuthenticator, each built with a CloudBase parent.
        /// </summary>
        Authenticator           Authenticator { get; set; }
        CookieContainer         CookieContainer { get; }
        ISite                   Site { get; set; }
        IContainer              Container { get; }
        IAntiFreezeBase         AntiFreeze { get; set; }

        void                    Open();
        void                    Close();

        string                  Get(string strServerPath, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Get(string strServerPath, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        /// <summary>
        /// OAuthAuthenticator.GetAuthTokens uses this string form of Post, with a form-encoded
        /// body.
        /// </summary>
        string                  Post(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Post(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);

        string                  Put(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Put(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        string                  Update(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Update(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        string                  Patch(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Patch(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        string                  Copy(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Copy(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        string                  Move(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Move(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        /// <summary>
        /// Unlike Get, Delete takes a request body in both forms.
        /// </summary>
        string                  Delete(string strServerPath, string strRequest, HttpRequestInfo httpRequestInfo = null);
        CloudResponse           Delete(string strServerPath, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null);
        
        /// <summary>
        /// Same signatures as Notify and GetNotify in IConnectableObjects.
        /// </summary>
        void                    Notify(object sender, string strMessage, object values);
        void                    GetNotify(object sender, string strMessage, object values);
        void                    RequiredActiveState();
        void                    RequiredNonActiveState();

        /// <summary>
        /// These methods mirror the events above. OnBeforeHttpRequest and OnError return bool,
        /// while their delegates carry ref fHandled.
        /// </summary>
        void                    OnBeginWork();
        void                    OnEndWork();
        void                    OnWorkingProgress(HttpWorkType httpWorktype, HttpRequestContext httpRequestContext, long nWorkCount, long nContentLength);
        bool                    OnBeforeHttpRequest(HttpRequestContext httpRequestContext);
        void                    OnAfterHttpRequest(HttpRequestContext httpRequestContext);
        bool                    OnError(CloudResponse cloudResponse, Stream contentStream);
    }
}
