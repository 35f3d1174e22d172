/*
 * Shows OAuth sign-in pages in a Windows Forms WebBrowser and finishes sign-in when the browser
 * reaches the callback address. The instance set up by the user is the primary panel and holds
 * settings. For each request, RequestForPanel makes a non-primary copy that shares the primary's
 * browser and form, or builds a default form when neither is set. The copy's Navigated handler
 * passes the callback values to its OAuthAuthenticator, asks it for tokens and a login, and lets
 * go of the browser. AsyncPanel is true, so the authenticator expects the result later, through
 * Login.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.Authentication
{
    [DesignTimeVisible(true)]
	public class OAuthWinformsPanel : OAuthPanel 
	{
        private string _cancelButtonText =  "Cancel";
        private bool _showCancelButton =    true;
        private bool _showModal =           true;
        private WebBrowser _browser;
        private Form _form;
        private FormStartPosition _startPosition = FormStartPosition.WindowsDefaultLocation;
        private FormWindowState _windowState;
        /// <summary>
        /// Counts zoom steps including the starting size, so 1 sends no zoom keys.
        /// </summary>
        private int _zoomOps =              1;
        /// <summary>
        /// Kept per instance, so each panel zooms only on its first navigation.
        /// </summary>
        private bool _zoomed;
        /// <summary>
        /// Owner window passed to Show and ShowDialog.
        /// </summary>
        private IWin32Window _parent;

        public OAuthWinformsPanel()
		{
			// The base class stores geometry as text; the int properties below convert it both
			// ways.
			Top =                           0;
			Left =                          0;
			Width =					        640;
			Height =			            480;

			// Instances made by the designer or by code are primary; only the copies made in
			// RequestForPanel are not.
			IsPrimaryPanel =                true;		
		}

		protected OAuthWinformsPanel(OAuthWinformsPanel parent, OAuthAuthenticator oAuth)
            :base(parent, oAuth)
		{
            // The Browser setter hooks this copy's InternalNavigated to the shared browser, next
            // to any handler the primary already has.
            Browser =                       parent.Browser;
            // Non-primary, so InternalNavigated on this copy acts on callback URLs.
            IsPrimaryPanel =                false;
            Top =                           parent.Top;
            Left =                          parent.Left;
            Width =                         parent.Width;
            Height =                        parent.Height;

            // The Form setter hooks InternalFormClose on this copy.
            Form =                          parent.Form;
            FormText =                      parent.FormText;
            WindowState =                   parent.WindowState;
            StartPosition =                 parent.StartPosition;
            CancelButtonText =              parent.CancelButtonText;
            ZoomOps =                       parent.ZoomOps;
            ShowModal =                     parent.ShowModal;
            ShowCancelButton =              parent.ShowCancelButton;
            Parent =                        parent.Parent;
        }        

        public int Left
		{
			// Throws FormatException when the stored text is not a whole number.
			get {return Convert.ToInt32(base.Left);}
			set {base.Left =		        value.ToString();}
		}
		public int Top
		{
			get {return Convert.ToInt32(base.Top);}
			set {base.Top =			        value.ToString();}
		}
		public int Width
		{
			get {return Convert.ToInt32(base.Width);}
			set {base.Width =		        value.ToString();}
		}
		public int Height
		{
			get {return Convert.ToInt32(base.Height);}
			set {base.Height =		        value.ToString();}
		}
        public FormWindowState WindowState
        {
            get {return _windowState;}
            set {_windowState =             value;}
        }
        public FormStartPosition StartPosition
        {
            get {return _startPosition;} 
            set {_startPosition =           value;}
        }
        public int ZoomOps
        {
            get {return _zoomOps;}
            set {_zoomOps =                 value;}
        }
        public IWin32Window Parent
        {
            get {return _parent;}
            set {_parent =                  value;}
        }
        public string CancelButtonText
        {
            get {return _cancelButtonText;}
            set { _cancelButtonText =       value;}
        }
        public bool ShowCancelButton
        {
            get {return _showCancelButton;}
            set { _showCancelButton =       value;}
        }
        
        public WebBrowser Browser
        {
            get {return _browser;}
            set
            {
                // Unhooking the old browser first stops it from calling a panel it no longer
                // belongs to.
                if(_browser != null)
                    _browser.Navigated -=   InternalNavigated;
                
                if(value != null)
                    value.Navigated +=      InternalNavigated;

                _browser =                  value;
            }
        }
        public bool ShowModal
        {
            get {return _showModal;}
            set {_showModal =               value;}
        }
        public Form Form
        {
            get {return _form;}
            set
            {
                // The old form is unhooked the same way before the new one is kept.
                if(_form != null)
                    _form.Closed -=         InternalFormClose;

                if (value != null)
                    value.Closed +=         InternalFormClose;

                _form =                     value;
            }
        }

        public override bool AsyncPanel
        {
            // Always true, so CheckForAuthentication returns false and leaves Opening set for
            // Login.
            get {return true;}
        }

        public bool ShowForm()
        {
            // ShowDialog returns only when the form closes, while Show returns at once. The result
            // only says whether a form existed.
            if(_form != null)
            {
                if(ShowModal)
                    Form.ShowDialog(_parent);
                else
                    Form.Show(_parent);
            }
            return _form != null;
        }

        public bool CloseForm()
        {
            // Close raises Closed, which runs InternalFormClose on the panel that hooked this
            // form.
            if(_form != null)
                _form.Close();

            return _form != null;
        }

        public override void RequestForPanel(string strUrl, OAuthAuthenticator oAuth)
        {
            // Each request works on a fresh copy, so its browser hook and callback handling end
            // with it and leave the primary's settings untouched.
            OAuthWinformsPanel oOAuthPanel = new OAuthWinformsPanel(this, oAuth);

            // With neither a form nor a browser set, a default form supplies both. Its cancel
            // panel shows only for a modal dialog with ShowCancelButton on.
            if(oOAuthPanel.Form == null && oOAuthPanel.Browser == null) 
            {
                oOAuthPanel.Form =			                new OAuthDefaultForm();
                oOAuthPanel.Browser =                       ((OAuthDefaultForm)oOAuthPanel.Form).WebBrowser;
                ((OAuthDefaultForm)oOAuthPanel.Form).Panel.Visible =    oOAuthPanel.ShowCancelButton && ShowModal;
                ((OAuthDefaultForm)oOAuthPanel.Form).Button.Text =      CancelButtonText;
            }

            // A user-supplied form and the default one alike take the primary's position, size,
            // title, start position and window state.
            if(oOAuthPanel.Form != null)
            {
                oOAuthPanel.Form.Top =                      Top;
                oOAuthPanel.Form.Left =                     Left;
                oOAuthPanel.Form.Width =                    Width;
                oOAuthPanel.Form.Height =                   Height;
                oOAuthPanel.Form.Text =                     FormText;
                oOAuthPanel.Form.StartPosition =            StartPosition;
                oOAuthPanel.Form.WindowState =              WindowState;
            }

            // Navigation starts before ShowForm, so the page is already loading when the form
            // appears.
            oOAuthPanel.Browser.Navigate(strUrl);

            oOAuthPanel.ShowForm();

            // A closed dialog is only hidden, so the default form made here is disposed.
            if (ShowModal && Form == null)
                oOAuthPanel.Form?.Dispose();
        }

        private void InternalNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Every panel hooked to the browser, the primary included, zooms once.
            Zoom();

            // The primary only lends its browser; its copy handles the callback.
            if (IsPrimaryPanel)
                return;

            // Both addresses are upper-cased before going through CloudBase.AbsoluteUrl, so case
            // differences do not matter.
            if (CloudBase.AbsoluteUrl(e.Url.ToString().ToUpper()) == CloudBase.AbsoluteUrl(CallbackUrl.ToUpper()))
            {
                string strQuery = "";

                // The query wins, and the fragment is read only when the query is empty or just
                // "?"; the leading '?' or '#' is cut. Example: an address ending in
                // "#access_token=t&state=s" gives "access_token=t&state=s".
                if (string.IsNullOrEmpty(e.Url.Query) || e.Url.Query == "?")
                {
                    if (!string.IsNullOrEmpty(e.Url.Fragment) && e.Url.Fragment != "#")
                        strQuery = e.Url.Fragment.Substring(1, e.Url.Fragment.Length - 1);
                }
                else
                    strQuery = e.Url.Query.Substring(1, e.Url.Query.Length - 1);

                NameValueCollection rawQuery = HttpValueCollection.ParseQueryString(strQuery);

                // The form is closed before token exchange and login, so a modal dialog stops
                // blocking before that work runs. The copy lets go of the browser, so a later
                // request's callback is not handled here again.
                Browser =                   null;
                CloseForm();

                // ReadResultQuery throws on an error value, so no tokens are requested after a
                // refused sign-in.
                OAuthAuthenticator.ReadResultQuery(rawQuery);
                OAuthAuthenticator.GetAuthTokens();
                OAuthAuthenticator.Login();
            }
            else if (!string.IsNullOrEmpty(OobCallbackUrl) &&
                     CloudBase.AbsoluteUrl(e.Url.ToString().ToUpper()) == CloudBase.AbsoluteUrl(OobCallbackUrl.ToUpper()) &&
                     e.Url.Fragment.StartsWith("#code"))
            {
                // Substring(6) drops "#code=", so "#code=xyz" gives "xyz"; anything after the
                // code, including '&' parts, stays in it.
                string strCode = e.Url.Fragment.Substring(6);
                NameValueCollection rawQuery = new NameValueCollection();
                rawQuery.Add("code", strCode);

                // Same order as the callback branch: release the browser and close the form before
                // the authenticator runs.
                Browser =                   null;
                CloseForm();

                OAuthAuthenticator.ReadResultQuery(rawQuery);
                OAuthAuthenticator.GetAuthTokens();
                OAuthAuthenticator.Login();
            }
        }

        /// <summary>
        /// A copy whose form closes, the user's cancel included, lets go of the shared browser.
        /// </summary>
        private void InternalFormClose(object sender, EventArgs e)
        {
            if (!IsPrimaryPanel)
                Browser =                   null;
        }

        private void Zoom()
        {
            // _zoomed is set even when the browser never took focus, so zooming is tried only
            // once.
            if (!_zoomed)
            {
                Browser.Focus();

                // SendKeys goes to the focused window, so Ctrl and '+' is sent only while the
                // browser has focus, ZoomOps - 1 times. Example: ZoomOps 3 gives two steps.
                for (int i = 1; i < _zoomOps; i++)
                    if(Browser.Focused)
                        SendKeys.SendWait("^{+}");

                _zoomed = true;
            }
        }
    }
}
