/*
 * Implements the shared core of HTTP cloud components: URL helpers, an open/close state tied to an
 * Authenticator, and a request pipeline behind the verb methods. Each verb's stream overload calls
 * CheckCanExecute and then DoRequest, which brackets the work with BeginWork and EndWork. When an
 * anti-freeze helper is set, DoRequest runs InternalDoRequest on a worker while pumping events.
 * InternalDoRequest resolves the URL against Url, applies authentication and headers, raises
 * BeforeHttpRequest, sends through SendRequestStream, reads through GetResponseStream and resends
 * once after a 401. All requests of one instance share its cookies, user agent and default
 * RequestInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.IO.Compression;
using QuariBex.Authentication;
using QuariBex.Common.AntiFreeze;

namespace QuariBex.Base
{
    [DesignerCategory("")]
    public abstract partial class CloudBase : ConnectableComponent , ISupportInitialize , IAuthorizable , ICloudBase
    {
        /// <summary>
        /// Set by OpenInit and DoLogin and cleared by Close; the Active getter returns it, so
        /// Active reports true only after one of those has run.
        /// </summary>
        protected bool _active;
        protected Authenticator _authenticator;
        string _displayText;
        /// <summary>
        /// True between BeginInit and EndInit; while it is, a value assigned to Active is parked in
        /// _loadingActive instead of opening or closing.
        /// </summary>
        protected bool _loading;
        protected bool _loadingActive;
        /// <summary>
        /// Count of anti-freeze requests in flight, read and written through LockCount under
        /// InternalCountLock.
        /// </summary>
        int _lockCount;
        /// <summary>
        /// True between BeginOpen and EndOpen, and surfaced through CantOpen.
        /// </summary>
        bool _cantOpen;
        /// <summary>
        /// Base address that relative request URLs are merged onto; see Url and MergerPath.
        /// </summary>
        string _url;

        /// <summary>
        /// When true, every GET gets a unique nocache query parameter, making each GET URL
        /// distinct.
        /// </summary>
        bool _addNoCacheUrlParam;

        /// <summary>
        /// One container for the life of the instance, handed to every HttpWebRequest so cookies
        /// set by one response go out with later requests.
        /// </summary>
        private readonly CookieContainer _cookieContainer = new CookieContainer();

        /// <summary>
        /// Instance-wide defaults for content type and Accept-Encoding; a per-call HttpRequestInfo
        /// overrides them field by field in InternalDoRequest.
        /// </summary>
        private HttpRequestInfo _requestInfo = new HttpRequestInfo();

        Dictionary<string, object> _stateParameters = new Dictionary<string, object>();

        protected object InternalCountLock = new object();

        protected AuthenticationRequired _authenticationRequired = AuthenticationRequired.OnDemand;

        /// <summary>
        /// Sent as the User-Agent of every request until UserAgent is changed.
        /// </summary>
        string _userAgent = "BRIRENEX Cloud SuperPack";

        bool _isNewInstance = true;

        /// <summary>
        /// Cleared while InternalDoRequest handles a WebException, so a request issued from
        /// InternalRefreshAccess runs directly in DoRequest instead of waiting on LockCount, which
        /// the outer request still holds.
        /// </summary>
        bool _enableAntiFreeze = true;

        /// <summary>
        /// Backing field of IgnoreCertificateError, read by InternalDoRequest and
        /// IgnoreCertificates.
        /// </summary>
        bool _ignoreCertificateError = false;

        #region Protected Constructors


        protected CloudBase()
        {
            InitializeComponent();
            // Adds TLS 1.1 and 1.2 to the process-wide set ServicePointManager may negotiate; the
            // |= keeps whatever protocols were already enabled.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            
        }

        
        protected CloudBase(IContainer container)
        {
            // Registers the component with the container before initializing, so Container and
            // ICloudBase.Container return it.
            container.Add(this);
            InitializeComponent();
        }


        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion
        

        #region Public Properties


        /// <summary>
        /// Free-form per-instance values; the setter replaces the whole dictionary rather than
        /// merging into it.
        /// </summary>
        public Dictionary<string, object> StateParameters
        {
            get
            {
                return _stateParameters;
            }
            set
            {
                _stateParameters = value;
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Loading
        {
            get
            {
                return _loading;
            }
        }


        public bool IsNewInstance
        {
            get
            {
                return _isNewInstance;
            }
            set
            {
                _isNewInstance = value;
            }
        }


        #endregion




        #region Protected Properties

        protected virtual bool CantOpen
        {
            get
            {
                return _cantOpen;
            }
        }

        protected bool LoggingOn
        {
            get;
            set;
        }

        protected AuthenticationRequired AuthenticationRequired
        {
            get
            {
                return _authenticationRequired;
            }
            set
            {
                _authenticationRequired = value;
            }
        }

        protected HttpRequestInfo RequestInfo
        {
            get
            {
                return _requestInfo;
            }
            set
            {
                _requestInfo = value;
            }
        }

        protected bool Initialized
        {
            get;
            set;
        }

        protected bool Synchronizing
        {
            get;
            set;
        }


        protected bool ForceSynchronize
        {
            get;
            set;
        }

        protected bool SupportSynchronization
        {
            get;
            set;
        }

        protected HttpRequestMethods MethodsToCheckForActiveState
        {
            get;
            set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected HttpRequestMethods SupportedHttpMethods
        {
            get;
            set;
        }

        protected virtual bool RestrictMethodExecution
        {
            get;
            set;
        }

        protected Authenticator Authenticator
        {
            get
            {
                return _authenticator;
            }
            set
            {
                _authenticator = value;
            }
        }

        /// <summary>
        /// Each read and each write takes InternalCountLock separately; DoRequest waits for the
        /// count to fall to zero before starting an anti-freeze request.
        /// </summary>
        protected int LockCount
        {
            get
            {
                lock ( InternalCountLock)
                {
                    return _lockCount;
                }
            }
            set
            {
                lock ( InternalCountLock)
                {
                    _lockCount = value;
                }
            }
        }
        

        protected internal virtual string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = MergerPath(_url, value);
            }
        }

        #endregion


        #region "Private Methods"

        /// <summary>
        /// Raises LoggingOn around DoLogin, which makes CheckForLogin return true without asking
        /// the Authenticator; the finally block clears it even if DoLogin throws.
        /// </summary>
        bool IAuthorizable.DoLogin()
        {
            try
            {
                LoggingOn = true;
                return DoLogin();
            }
            finally
            {
                LoggingOn = false;
            }
        }

        bool IAuthorizable.DoLogout()
        {
            return DoLogout();
        }
        #endregion



        #region Authorizable Interface Implementation

        Authenticator ICloudBase.Authenticator
        {
            get
            {
                return Authenticator;
            }
            set
            {
                Authenticator = value;
            }
        }

        #endregion

        public string UserAgent
        {
            get
            {
                return _userAgent;
            }
            set
            {
                _userAgent = value;
            }
        }


        public IAntiFreezeBase AntiFreeze
        {
            get;
            set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CookieContainer CookieContainer
        {
            get
            {
                return _cookieContainer;
            }
        }
        
        [Category("Information")]
        public virtual string DisplayText
        {
            get
            {
                // Falls back to the runtime type name, so a subclass shows its own class name
                // until DisplayText is set; assigning null restores the fallback.
                return _displayText ?? GetType().Name;
            }
            set
            {
                _displayText = value;
            }
        }
        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                // During ISupportInitialize loading the requested state is only recorded; EndInit
                // applies it.
                if (_loading)
                {
                    _loadingActive = value;
                }
                else
                {
                    // Open or Close runs only on a change, so assigning true to an already active
                    // component does not reopen it.
                    if (value != _active)
                    {
                        if (value)
                        {
                            Open();
                        }
                        else
                        {
                            Close();
                        }
                    }
                }

            }
        }

        public bool IgnoreCertificateError
        {
            get
            {
                return _ignoreCertificateError;
            }
            set
            {
                _ignoreCertificateError = value;
            }
        }

        public bool AddNoCacheUrlParam
        {
            get
            {
                return _addNoCacheUrlParam;
            }
            set
            {
                _addNoCacheUrlParam = value;
            }
        }
        

        public abstract void Open();

        public virtual void Close()
        {
            // Logout runs only when an Authenticator is set; _active is cleared after it returns.
            Authenticator?.Logout();
            _active = false;
        }


        public void RequiredActiveState()
        {
            if (!Active)
            {
                throw new RequiredActiveStateException();
            }
        }

        public void RequiredNonActiveState()
        {
            if(Active)
            {
                throw new RequiredNonActiveStateException();
            }
        }


        /// <summary>
        /// String convenience overload: wraps the request text in a CloudStringStream, runs the
        /// stream overload and returns the text written to the response stream; the CloudResponse
        /// from the stream overload is not returned.
        /// </summary>
        public virtual string Copy(string strUrl, string strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Copy(strUrl , requestStream, responseStream, httpRequestInfo);
            return responseStream.StringData;
        }

        /// <summary>
        /// The stream overloads share one shape: CheckCanExecute with error generation enabled,
        /// then DoRequest with the literal HTTP method name.
        /// </summary>
        public virtual CloudResponse Copy(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Copy, true);
            return DoRequest("COPY", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        public virtual string Patch(string strUrl, string strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Patch(strUrl, requestStream, responseStream, httpRequestInfo);
            return responseStream.StringData;
        }
        public virtual CloudResponse Patch(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.PropPatch, true);
            return DoRequest("PATCH", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        public virtual string Move(string strUrl, string strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Move(strUrl, requestStream, responseStream, httpRequestInfo);
            return responseStream.StringData;
        }

        public virtual CloudResponse Move(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Move, true);
            return DoRequest("MOVE", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        public virtual string Get(string strUrl, HttpRequestInfo requestInfo = null)
        {
            CloudStringStream responseStream = new CloudStringStream();
            Get(strUrl, responseStream, requestInfo);
            return responseStream.StringData;
        }

        public virtual CloudResponse Get(string strUrl, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Get, true);
            // A null request stream is passed, so SendRequestStream writes no body and sets no
            // ContentLength.
            return DoRequest("GET", strUrl, null, responseStream, httpRequestInfo);
        }



        public virtual string Post(string strUrl, string strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Post(strUrl, requestStream, responseStream, httpRequestInfo);
            return responseStream.StringData;
        }

        public virtual CloudResponse Post(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Post, true);
            return DoRequest("POST", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        public virtual string Put(string strUrl, string strRequest = "", HttpRequestInfo requestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Put(strUrl, requestStream, responseStream, requestInfo);
            return responseStream.StringData;
        }

        public virtual CloudResponse Put(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Put, true);
            return DoRequest("PUT", strUrl, requestStream, responseStream, httpRequestInfo);
        }


        public virtual string Update(string strUrl, string strRequest = "", HttpRequestInfo requestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Update(strUrl, requestStream, responseStream, requestInfo);
            return responseStream.StringData;
        }

        public virtual CloudResponse Update(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Update, true);
            return DoRequest("UPDATE", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        public virtual string Delete(string strUrl, string strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            CloudStringStream requestStream = new CloudStringStream();
            CloudStringStream responseStream = new CloudStringStream();
            requestStream.StringData = strRequest;
            Delete(strUrl, requestStream, responseStream, httpRequestInfo);
            return responseStream.StringData;
        }

        public virtual CloudResponse Delete(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.Delete, true);
            return DoRequest("DELETE", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        #region Public Events

        /// <summary>
        /// Handlers with a ref flag (Error, BeforeOpen, AfterOpen, BeforeHttpRequest) can set it to
        /// report that they dealt with the situation; the matching On methods return that flag.
        /// </summary>
        public event OnError Error;
        public event DefaultEvent BeforeOpen;
        public event DefaultEvent AfterOpen;
        public event OnBeforeRequest BeforeHttpRequest;
        public event OnAfterRequest AfterHttpRequest;
        public event SimpleEvent BeginWork;
        public event SimpleEvent EndWork;
        public event OnWork WorkingProgress;

        #endregion

        #region Protected Event Calls

        /// <summary>
        /// Returns false when no handler is attached or none sets fHandled; InternalDoRequest then
        /// falls back to ProcessError.
        /// </summary>
        public bool OnError(CloudResponse cloudResponse, Stream contentStream)
        {
            bool fHandled = false;
            if (Error != null)
            {
                Error(this, cloudResponse, contentStream, ref fHandled);
            }
            return fHandled;
        } 


        protected bool OnBeforeOpen()
        {
            if (BeforeOpen != null)
            {
                bool fHandled = false;
                BeforeOpen( this, ref fHandled );
                return fHandled;
            }
            return false;
        }


        protected bool OnAfterOpen()
        {
            // Opening counts as finished here, so the LoggingOn shortcut in CheckForLogin ends
            // before AfterOpen handlers run.
            LoggingOn = false;
            if (AfterOpen != null)
            {
                bool fHandled = false;
                AfterOpen( this, ref fHandled );
                return fHandled;
            }
            return false;
        }

        /// <summary>
        /// Handlers see the URL after merging, authentication and the nocache parameter; the
        /// request itself is built from InternalDoRequest's own variables, not read back from the
        /// context.
        /// </summary>
        public bool OnBeforeHttpRequest(HttpRequestContext httpRequestContext)
        {
            bool fHandled = false;
            if (BeforeHttpRequest != null)
            {
                BeforeHttpRequest( this, httpRequestContext, ref fHandled );
            }
            return fHandled;
        }

        /// <summary>
        /// Raised by SendRequestStream after the body is written and before GetResponse, so the
        /// response is not yet available in the context.
        /// </summary>
        public void OnAfterHttpRequest(HttpRequestContext httpRequestContext)
        {
            if (AfterHttpRequest != null)
            {
                AfterHttpRequest( this, httpRequestContext );
            }
        }

        /// <summary>
        /// Raised by DoRequest before and after every request; the anti-freeze helper is told as
        /// well, after the event's handlers.
        /// </summary>
        public void OnBeginWork()
        {
            if (BeginWork != null)
            {
                BeginWork( this );
            }
            if (AntiFreeze != null)
            {
                AntiFreeze.BeginWork(this);
            }
        }
        public void OnEndWork()
        {
            if (EndWork != null)
            {
                EndWork( this );
            }
            if (AntiFreeze != null)
            {
                AntiFreeze.EndWork(this);
            }
        }
        /// <summary>
        /// Called once per 4 KB chunk while sending and receiving, including a final call for the
        /// zero-byte read; nContentLength is the request stream length when sending and the
        /// response ContentLength, which is -1 when unknown, when receiving.
        /// </summary>
        public void OnWorkingProgress(HttpWorkType httpWorkType, HttpRequestContext httpRequestContext, long nWorkCount, long nContentLength)
        {
            if (WorkingProgress != null)
            {
                WorkingProgress(this, httpWorkType , httpRequestContext, nWorkCount, nContentLength);
            }
            if (AntiFreeze != null)
            {
                AntiFreeze.WorkingProgress(httpWorkType,httpRequestContext,nWorkCount,nContentLength);
            }
        }
        

        #endregion


        #region Implementation for ISupportInitialize
        /// <summary>
        /// Initialization code brackets property assignments with BeginInit and EndInit, so an
        /// Active set in between opens only after the other properties are in place.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            _loading = true;
        }

        void ISupportInitialize.EndInit()
        {
            _loading = false;

            // Only a requested true is replayed.
            if (_loadingActive)
            {
                Active = true;
            }
        }
        #endregion



        /// <summary>
        /// Detaches every subscriber from all eight events.
        /// </summary>
        public void ResetEvents()
        {
            Error = null;
            BeforeOpen = null;
            AfterOpen = null;
            BeforeHttpRequest = null;
            AfterHttpRequest = null;
            BeginWork = null;
            EndWork = null;
            WorkingProgress = null;
        }

        #region Static Helpers

        /// <summary>
        /// Turns off automatic redirects so the 3xx reply itself comes back, then returns the
        /// redirect location its CloudResponse reports; the body goes into a throwaway stream.
        /// </summary>
        public String GetRedirectUrl(string strUrl)
        {
            CloudStringStream responseStream = new CloudStringStream();
            return Get(strUrl, responseStream, new HttpRequestInfo() {AllowAutoRedirect = false}).RedirectLocation;
        }


        /// <summary>
        /// Splits a status line on spaces. Example: 'HTTP/1.1 404 Not Found' gives Protocol 'HTTP',
        /// ProtocolVersion '1.1' and StatusCode 404, and the reason words are ignored. Null or
        /// empty yields null, and a non-numeric code makes Convert.ToInt16 throw FormatException.
        /// </summary>
        static public CloudStatus SeparateStatus(string strStatus)
        {
            if (string.IsNullOrEmpty(strStatus))
            {
                return null;
            }
            CloudStatus cloudStatus = new CloudStatus();
            string[] statusLines = strStatus.Split(' ');
            string[] protocolInfo = statusLines[0].Split('/');
            cloudStatus.Protocol = protocolInfo[0];
            if (protocolInfo.Length > 1)
            {
                cloudStatus.ProtocolVersion = protocolInfo[1];
            }
            if (statusLines.Length > 1)
            {
                cloudStatus.StatusCode = (HttpStatusCode)Convert.ToInt16(statusLines[1]);
            }

            return cloudStatus;
        }

        static public string ExtractDomain(string strUrl)
        {
            if (strUrl.IndexOf("://") != -1)
            {
                strUrl = strUrl.Substring(strUrl.IndexOf("://") + 3, strUrl.Length - (strUrl.IndexOf("://") + 3));
            }
            if (strUrl.IndexOf('/') != -1)
            {
                strUrl = strUrl.Substring(0, strUrl.IndexOf('/'));
            }
            return strUrl;
        }

        static public string AbsoluteUrl(string strUrl)
        {
            if (!string.IsNullOrEmpty(strUrl) && strUrl.IndexOf('?') > -1 )
            {
                return RemoveLastSlash(strUrl.Substring(0, strUrl.IndexOf('?')));
            }
            else if (!string.IsNullOrEmpty(strUrl) && strUrl.IndexOf('#') > -1)
            {
                return RemoveLastSlash(strUrl.Substring(0, strUrl.IndexOf('#')));
            }
            return RemoveLastSlash(strUrl);
        }

        /// <summary>
        /// Removes every trailing slash, not just one: 'a/b//' gives 'a/b' and '///' gives an empty
        /// string.
        /// </summary>
        static public string RemoveLastSlash(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return strValue;
            }
            for (int i = strValue.Length-1 ; i >= 0 ; i--)
            {
                if (strValue[i] != '/')
                {
                    return strValue.Substring(0, i+1);
                }
            }
            return string.Empty;
        }


        static public string ExpandServerPath(string strUrl)
        {
            if (strUrl.IndexOf("://") != -1)
            {
                strUrl = strUrl.Substring(strUrl.IndexOf("://") + 3, strUrl.Length - (strUrl.IndexOf("://") + 3));
            }
            if (strUrl.IndexOf('/') != -1)
            {
                strUrl = strUrl.Substring(strUrl.IndexOf('/') + 1, strUrl.Length - (strUrl.IndexOf('/') + 1));
            }
            return strUrl;
        }

        static public string ExpandProtocolAndDomain(string strUrl)
        {
            int nSlashCount = 0;
            int nPosition = 0;
            for (int i = 0; i < strUrl.Length; i++)
            {
                if (strUrl[i] == '/')
                {
                    nSlashCount++;
                }
                if (nSlashCount == 3)
                {
                    break;
                }
                nPosition = i;
            }
            return strUrl.Substring(0, nPosition + 1);
        }

        static public string MergerPath(string strUrl1, string strUrl2)
        {
            if (string.IsNullOrEmpty(strUrl2))
            {
                return strUrl1;
            }
            else if (string.IsNullOrEmpty(strUrl1))
            {
                return strUrl2;
            }
            if (strUrl2.IndexOf("://") != -1)
            {
                return strUrl2;
            }
            // Trims trailing slashes from strUrl1 so the join below adds exactly one; if strUrl1
            // is nothing but slashes the loop never breaks and it stays as it was.
            for ( int i = strUrl1.Length; i > 0;  i--)
            {
                if (strUrl1[i-1] != '/')
                {
                    strUrl1 = strUrl1.Substring(0, i);
                    break;
                }
            }
            if (strUrl2[0] == '/')
            {
                return ExpandProtocolAndDomain(strUrl1) + strUrl2;
            }
            else
            {
                return strUrl1 + "/" + strUrl2;
            }
        }


        /// <summary>
        /// Everything before the last slash: 'a/b/c.txt' gives 'a/b' and '/c.txt' gives an empty
        /// string; input without a slash is returned whole.
        /// </summary>
        static public string GetPath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return strPath;
            }
            for (int nPosition = strPath.Length - 1; nPosition > -1 ; nPosition-- )
            {
                if (strPath[nPosition] == '/')
                {
                    return strPath.Substring(0, nPosition);
                }
            }
            return strPath;
        }

        /// <summary>
        /// Everything after the last slash: 'a/b/c.txt' gives 'c.txt' and 'a/b/' gives an empty
        /// string; input without a slash is returned whole.
        /// </summary>
        static public string GetFileName(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return strPath;
            }
            for (int nPosition = strPath.Length - 1; nPosition > -1; nPosition--)
            {
                if (strPath[nPosition] == '/')
                {
                    return strPath.Substring(nPosition + 1, strPath.Length - nPosition - 1);
                }
            }
            return strPath;
        }

        public static string UrlEncode(string strFileName)
        {
            return WebUtility.UrlEncode(strFileName);
        }


        public static string UrlEncode3986(string strFileName)
        {
            // Post-processes WebUtility.UrlEncode output: the loop upper-cases the two hex digits
            // after each '%', its bound of Length - 2 keeping both inside the array, and then '+'
            // (UrlEncode's space), '(' and ')' are escaped. Example: 'a b(1)' becomes 'a+b(1)' and
            // then 'a%20b%281%29'.
            char[] chars = WebUtility.UrlEncode(strFileName).ToCharArray();
            
            //update the hex values to have uppercase representation
            //http://www.ietf.org/rfc/rfc3986.txt
            //uppercase hex within the string
            for ( int nPosition = 0; nPosition < chars.Length - 2 ; nPosition++ )
            {
                if (chars[nPosition] == '%')
                {
                    chars[nPosition + 1] = char.ToUpper(chars[nPosition + 1]);
                    chars[nPosition + 2] = char.ToUpper(chars[nPosition + 2]);
                }
            }
            // No replacement value contains a key, so the order of the three replacements does not
            // change the result.
            Dictionary<string,string> replaceChars = new Dictionary<string, string>() {{"+","%20"},{"(","%28"},{")","%29"}};
            StringBuilder stringBuilder = new StringBuilder(new string(chars));
            foreach ( string strChar in replaceChars.Keys )
            {
                stringBuilder.Replace(strChar,replaceChars[strChar]);    
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Escapes a literal '+' as %2B before decoding so it survives as a plus instead of turning
        /// into a space; '(' and ')' are escaped and then decoded back unchanged. Example:
        /// 'a%20b+c' gives 'a b+c'.
        /// </summary>
        public static string UrlDecode3986(string strFileName)
        {
            Dictionary<string, string> replaceChars = new Dictionary<string, string>() { { "+", "%2B" }, { "(", "%28" }, { ")", "%29" } };
            StringBuilder stringBuilder = new StringBuilder(strFileName);
            foreach (string strChar in replaceChars.Keys)
            {
                stringBuilder.Replace(strChar, replaceChars[strChar]);
            }
            return WebUtility.UrlDecode(stringBuilder.ToString());
        }

        #endregion



        /// <summary>
        /// Certificate validation callback: accepts when there are no policy errors and otherwise
        /// returns IgnoreCertificateError. InternalDoRequest installs it on a request only when
        /// IgnoreCertificateError is true.
        /// </summary>
        public bool IgnoreCertificates(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None || IgnoreCertificateError;
        }


        /// <summary>
        /// BeginWork and EndWork bracket every call through the try/finally, even when the request
        /// throws.
        /// </summary>
        protected virtual CloudResponse DoRequest(string strMethod, string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            if ( string.IsNullOrEmpty(strUrl) )
            {
                // A null or empty URL fails before any event is raised.
                throw new ArgumentNullException(strUrl);
            }
            

            try
            {
                OnBeginWork();
                // With an anti-freeze helper, the request runs on a worker through the delegate's
                // BeginInvoke while this thread keeps calling DoEvents; a new request first waits,
                // pumping events, while LockCount shows another in progress.
                if (AntiFreeze != null && _enableAntiFreeze)
                {
                    while (LockCount > 0)
                    {
                        AntiFreeze.DoEvents();
                    }
                    try
                    {
                        LockCount++;
                        bool fDone = false;
                        HttpDoRequest httpDoRequest = InternalDoRequest;
                        // The completion callback sets fDone, ending the DoEvents loop below;
                        // delegate BeginInvoke throws PlatformNotSupportedException outside .NET
                        // Framework.
                        var asyncResult = httpDoRequest.BeginInvoke(strMethod, strUrl, requestStream, responseStream, httpRequestInfo,(x) => { fDone = true; }, null);
                        while (!fDone)
                        {
                            AntiFreeze.DoEvents();
                        }
                        // EndInvoke returns the worker's CloudResponse or rethrows the exception
                        // it raised, so failures reach the caller as on the direct path.
                        return httpDoRequest.EndInvoke(asyncResult);
                    }
                    finally
                    {
                        // Decremented in finally so a failed request still releases the next
                        // waiting one.
                        LockCount--;
                    }
                }
                // Without the helper, or while _enableAntiFreeze is cleared, the request runs
                // synchronously on the calling thread.
                return InternalDoRequest(strMethod, strUrl, requestStream, responseStream, httpRequestInfo);
            }


            finally
            {
                OnEndWork();
            }
        }


        protected virtual CloudResponse InternalDoRequest(string strMethod, string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo)
        {
            // nRefreshCount limits the 401 recovery to one resend; strReloadUrl keeps the caller's
            // URL because strUrl is rewritten below by merging, authentication and the nocache
            // parameter.
            int nRefreshCount = 0;
            string strReloadUrl = strUrl;
            do
            {
                try
                {

                    // Relative URLs are resolved against Url on every pass, the resend included.
                    strUrl = MergerPath(Url, strUrl);
                    httpRequestInfo = httpRequestInfo ?? new HttpRequestInfo();


                    if (!httpRequestInfo.DontSendAuthorization && Authenticator != null)
                    {
                        // First authentication hook: the Authenticator receives the URL and
                        // request stream by reference and may replace either before the request is
                        // built.
                        Authenticator.RequestAuthentication(ref strUrl, ref requestStream, httpRequestInfo);
                    }
                    
                    if ( _addNoCacheUrlParam  && strMethod == "GET")
                    {
                        strUrl += (strUrl.IndexOf('?') > -1 ? "&" : "?") + "nocache=" + Guid.NewGuid();
                    }
                    // A handler that sets fHandled has answered the request itself (into the response
                    // stream), so it is not sent and no CloudResponse is returned.
                    HttpRequestContext httpRequestContext = new HttpRequestContext() { Method = strMethod, RequestInfo = httpRequestInfo, RequestStream = requestStream, ResponseStream = responseStream, Url = strUrl };
                    if (OnBeforeHttpRequest(httpRequestContext))
                    {
                        return null;
                    }
                    HttpWebRequest httpWebRequest = WebRequest.Create(strUrl) as HttpWebRequest;


                    // DefaultCredentials answers server challenges with the current user's
                    // credentials; PreAuthenticate sends credentials on later requests to the same
                    // URI after the first successful authentication.
                    httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                    httpWebRequest.UserAgent = UserAgent;
                    httpWebRequest.CookieContainer = CookieContainer;
                    httpWebRequest.PreAuthenticate = true;
                    if (IgnoreCertificateError)
                    {
                        httpWebRequest.ServerCertificateValidationCallback = IgnoreCertificates;
                    }




                    httpWebRequest.Method = strMethod;
                    httpWebRequest.AllowAutoRedirect = httpRequestInfo.AllowAutoRedirect;

                    // Instance defaults first; the block below lets non-empty per-call values
                    // replace them.
                    httpWebRequest.ContentType = RequestInfo.ContentType;
                    // AutomaticDecompression is not set, so a gzip or deflate reply arrives
                    // compressed and GetResponseStream inflates it.
                    httpWebRequest.Headers["Accept-Encoding"] = RequestInfo.AcceptEncoding;


                    // Uploads get ten minutes and every other method two; Timeout is in
                    // milliseconds.
                    if ( strMethod == "POST" || strMethod == "PUT")
                    {
                        httpWebRequest.Timeout = 600 * 1000;
                    }
                    else
                    {
                        httpWebRequest.Timeout = 120 * 1000;
                    }

                    if (httpRequestInfo != null)
                    {
                        if (!string.IsNullOrEmpty(httpRequestInfo.ContentType))
                        {
                            httpWebRequest.ContentType = httpRequestInfo.ContentType;
                        }
                        else if (!string.IsNullOrEmpty(RequestInfo.ContentType))
                        {
                            httpWebRequest.ContentType = RequestInfo.ContentType;
                        }
                        httpWebRequest.Headers["Accept-Encoding"] = string.IsNullOrEmpty(httpRequestInfo.AcceptEncoding) ? RequestInfo.AcceptEncoding : httpRequestInfo.AcceptEncoding;

                        // Per-call headers go in last with Set, replacing any value under the same
                        // name; names HttpWebRequest treats as restricted, such as User-Agent,
                        // make Set throw ArgumentException.
                        foreach (string strHeader in httpRequestInfo.Headers.Keys)
                        {
                            httpWebRequest.Headers.Set(strHeader, httpRequestInfo.Headers[strHeader]);
                        }
                    }

                    if (!httpRequestInfo.DontSendAuthorization && Authenticator != null)
                    {
                        // Second authentication hook, after all headers, so it acts on the final
                        // request object and per-call headers cannot overwrite what it sets.
                        Authenticator.RequestAuthentication(httpWebRequest);
                    }

                    SendRequestStream(requestStream, httpWebRequest, httpRequestContext);
                    // GetResponse throws WebException for 4xx and 5xx statuses; those are handled
                    // in the catch below.
                    WebResponse webResponse = httpWebRequest.GetResponse();
                    GetResponseStream(webResponse, responseStream, httpRequestContext);
                    // The CloudResponse wraps the HTTP response and the caller's stream, which now
                    // holds the decoded body.
                    CloudResponse cloudResponse = new CloudResponse((HttpWebResponse)webResponse, responseStream);
                    return cloudResponse;
                }
                catch ( WebException webException )
                {
                    try
                    {
                        // Cleared before InternalRefreshAccess can run and restored on both paths
                        // below.
                        _enableAntiFreeze = false;
                        // Resends only on the first 401 of this call, when authorization is
                        // allowed and InternalRefreshAccess reports success; the base
                        // InternalRefreshAccess returns true, so by default a 401 leads to one
                        // resend.
                        if (nRefreshCount == 0 && !httpRequestInfo.DontSendAuthorization && webException.Response != null && ((HttpWebResponse)webException.Response).StatusCode == HttpStatusCode.Unauthorized && InternalRefreshAccess())
                        {
                            nRefreshCount++;
                            // Restores the caller's URL so the resend starts from it rather than
                            // from the rewritten one.
                            strUrl = strReloadUrl;
                            _enableAntiFreeze = true;
                            continue;
                        }
                        _enableAntiFreeze = true;
                        HttpWebResponse httpWebResponse = (HttpWebResponse)webException.Response;
                        // No response means a transport failure such as a timeout or a name
                        // resolution error; the original WebException is rethrown.
                        if (httpWebResponse == null)
                        {
                            throw ;
                        }
                        // The error body is read into the caller's stream so Error handlers and
                        // ProcessError can inspect it.
                        GetResponseStream(httpWebResponse, responseStream, new HttpRequestContext() { Method = strMethod, RequestInfo = httpRequestInfo, RequestStream = requestStream, Url = strUrl });
                        CloudResponse cloudResponse = new CloudResponse(httpWebResponse, responseStream);
                        // With IgnoreErrors the error response is returned like a success;
                        // otherwise Error handlers get the first chance and ProcessError runs only
                        // if none handled it.
                        if (httpRequestInfo == null || !httpRequestInfo.IgnoreErrors)
                        {
                            if (!OnError(cloudResponse, responseStream))
                            {
                                ProcessError(cloudResponse, responseStream);
                            }
                        }
                        return cloudResponse;
                    }
                    catch (CloudWebException)
                    {
                        // A CloudWebException, as the base ProcessError throws, propagates as is;
                        // any other failure while handling the error is replaced by the original
                        // WebException.
                        throw;
                    }
                    catch
                    {
                        throw webException;
                    }


                }
            }
            while (true);
        }

        /// <summary>
        /// Writes the body in 4 KB chunks and reports progress after each read. Position is reset
        /// to 0 first, so the same stream can be sent again on the 401 resend, and ContentLength
        /// comes from Length, so the stream must support seeking.
        /// </summary>
        protected internal void SendRequestStream(Stream requestStream, HttpWebRequest httpWebRequest, HttpRequestContext httpRequestContext)
        {
            if (requestStream != null)
            {
                requestStream.Position = 0;
                httpWebRequest.ContentLength = requestStream.Length;
                using (var webStream = httpWebRequest.GetRequestStream())
                {
                    byte[] aData = new byte[4096];
                    int nWorkCount = 0;
                    int nReadCount = 0;

                    do
                    {
                        nReadCount = requestStream.Read(aData, 0, aData.Length);
                        nWorkCount += nReadCount;
                        if (nReadCount > 0)
                        {
                            // Mono sends its buffered body again on a write of no bytes.
                            webStream.Write(aData, 0, nReadCount);
                        }
                        OnWorkingProgress(HttpWorkType.Sending, httpRequestContext, nWorkCount, requestStream.Length);
                    } while (nReadCount > 0);

                }
            }
            // Raised even when there is no body, so AfterHttpRequest fires on every send, the
            // resend included.
            OnAfterHttpRequest(httpRequestContext);
        }

        /// <summary>
        /// A compressed reply is buffered raw in a MemoryStream and then inflated into
        /// outputStream, while an uncompressed one is copied straight into it. Progress counts
        /// bytes as they arrive, so for compressed content it tracks the compressed size.
        /// </summary>
        protected virtual void GetResponseStream(WebResponse webResponse, Stream outputStream, HttpRequestContext httpRequestContext)
        {
            Stream contentStream = outputStream;
            if (webResponse.Headers["Content-Encoding"] == "gzip" || webResponse.Headers["Content-Encoding"] == "deflate")
            {
                contentStream = new MemoryStream();
            }
            using (var responseStream = webResponse.GetResponseStream())
            {
                byte[] aData = new byte[4096];
                int nReadCount = 0;
                long nWorkCount = 0;
                do
                {
                    nReadCount = responseStream.Read(aData, 0, aData.Length);
                    // The final zero-length read writes nothing and still reports progress once
                    // more.
                    contentStream.Write(aData, 0, nReadCount);
                    nWorkCount += nReadCount;
                    OnWorkingProgress(HttpWorkType.Receiving, httpRequestContext, nWorkCount, webResponse.ContentLength);
                }
                while (nReadCount > 0);
            }
            if (webResponse.Headers["Content-Encoding"] == "gzip" || webResponse.Headers["Content-Encoding"] == "deflate")
            {
                Stream extractStream = null;
                try
                {
                    // Rewinds the buffered compressed bytes before decompressing them.
                    contentStream.Position = 0;
                    if (webResponse.Headers["Content-Encoding"] == "deflate")
                    {
                        // leaveOpen is true, so disposing the decompressor leaves the MemoryStream
                        // open.
                        extractStream = new DeflateStream(contentStream, CompressionMode.Decompress, true);
                    }
                    else
                    {
                        extractStream = new GZipStream(contentStream, CompressionMode.Decompress, true);
                    }
                    extractStream.Flush();
                    extractStream.CopyTo(outputStream);
                }
                finally
                {
                    if (extractStream != null)
                    {
                        extractStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Default error handling turns the status into a CloudWebException, which
        /// InternalDoRequest lets through unchanged.
        /// </summary>
        protected virtual void ProcessError(CloudResponse cloudResponse, Stream responseStream)
        {
            throw new CloudWebException(cloudResponse.StatusCode);
        }

        /// <summary>
        /// The base permits every method: it returns false and throws nothing, and the verb methods
        /// ignore the return value, so only an override that throws can block a request.
        /// </summary>
        protected virtual bool CheckCanExecute(HttpRequestMethods httpRequestMethod, bool fGenerateError)
        {
            return false;
        }

        protected virtual void Reset()
        {
            //dummy , will be overriden in inherited objects
        }


        protected virtual bool CheckForLogin()
        {
            // Short-circuits: while logging on, or when authentication is not Always, the result
            // is true without consulting the Authenticator; only in the Always case is
            // CheckForAuthentication called.
            return LoggingOn || AuthenticationRequired.Always != AuthenticationRequired || Authenticator.CheckForAuthentication();
        }


        protected virtual bool OpenInit()
        {
            // Sets _active on success but never clears it, so a failed check leaves the current
            // state as it was.
            bool fActive = CheckForLogin();
            if (fActive)
            {
                _active = true;
            }
            return fActive;
        }


        protected override void Dispose(bool fDisposing)
        {
            // Disposing closes first, which logs out through the Authenticator when one is set.
            Close();
            base.Dispose(fDisposing);
        }


        protected void InitializeComponent()
        {
        }


        protected virtual void BeginOpen()
        {
            // BeginOpen and EndOpen bracket an opening, so CantOpen reads true in between.
            _cantOpen = true;
        }

        protected virtual void EndOpen()
        {
            _cantOpen = false;
        }

        protected virtual bool DoLogin()
        {
            // Marks the component active before OpenInit; under IAuthorizable.DoLogin LoggingOn is
            // set, so OpenInit's CheckForLogin succeeds without asking the Authenticator.
            _active = true;
            OpenInit();
            return true;
        }

        protected virtual bool DoLogout()
        {
            Authenticator.Cleanup();
            return true;
        }

        /// <summary>
        /// Called after a 401 on the first attempt; returning true causes one resend with the
        /// original URL, and the base returns true unconditionally.
        /// </summary>
        protected virtual bool InternalRefreshAccess()
        {
            return true;
        }

        /// <summary>
        /// Maps each Locale to its two-letter ISO 639-1 code; Default maps to an empty string and
        /// any unlisted value throws ArgumentOutOfRangeException.
        /// </summary>
        protected virtual string LocaleToString(Locale locale)
        {
            switch (locale)
            {
                case Locale.Default:
                    return "";
                case Locale.English:
                    return "en";
                case Locale.Dutch:
                    return "nl";
                case Locale.German:
                    return "de";
                case Locale.French:
                    return "fr";
                case Locale.Spanish:
                    return "es";
                case Locale.Italian:
                    return "it";
                case Locale.Portuguese:
                    return "pt";
                case Locale.Greek:
                    return "el";
                case Locale.Danish:
                    return "da";
                case Locale.Russian:
                    return "ru";
                case Locale.Romanian:
                    return "ro";
                case Locale.Swedish:
                    return "sv";
                case Locale.Finnish:
                    return "fi";
                case Locale.Turkish:
                    return "tr";
                case Locale.Japanese:
                    return "ja";
                default:
                    throw new ArgumentOutOfRangeException("locale");
            }
        }


        /// <summary>
        /// Exposes the component's Container, which is set when the IContainer constructor added
        /// the component.
        /// </summary>
        IContainer ICloudBase.Container
        {
            get
            {
                return Container;
            }
        }
    }
}
