using System.ComponentModel;
using System.Windows.Forms;

namespace QuariBex.Authentication
{
    /// <summary>
    /// Base of the sign-in panels. The configured panel is the primary one; each request gets a
    /// copy made from it that knows the authenticator it works for.
    /// </summary>
    public abstract class OAuthPanel : Component, IOAuthPanel
    {
        protected OAuthPanel()
        {
        }

        protected OAuthPanel(OAuthPanel parent, OAuthAuthenticator oAuth)
        {
            OAuthAuthenticator = oAuth;
            FormText = parent.FormText;
        }

        public string Left { get; set; }
        public string Top { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string FormText { get; set; }
        protected bool IsPrimaryPanel { get; set; }
        public OAuthAuthenticator OAuthAuthenticator { get; private set; }

        public string CallbackUrl { get { return OAuthAuthenticator == null ? null : OAuthAuthenticator.CallbackUrl; } }
        public string OobCallbackUrl { get { return OAuthAuthenticator == null ? null : OAuthAuthenticator.OobCallbackUrl; } }

        public virtual object BaseObject { get { return this; } }
        public bool Opening { get { return OAuthAuthenticator != null && OAuthAuthenticator.Opening; } }
        public abstract bool AsyncPanel { get; }
        public abstract void RequestForPanel(string strUrl, OAuthAuthenticator oAuth);
    }

    /// <summary>
    /// The form shown when the panel was given none: a browser over a strip with a cancel button.
    /// </summary>
    public class OAuthDefaultForm : Form
    {
        public OAuthDefaultForm()
        {
            WebBrowser = new WebBrowser { Dock = DockStyle.Fill };
            Button = new Button { Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            Panel = new Panel { Dock = DockStyle.Bottom, Height = 32 };
            Panel.Controls.Add(Button);
            Controls.Add(WebBrowser);
            Controls.Add(Panel);
            CancelButton = Button;
        }

        public WebBrowser WebBrowser { get; private set; }
        public Panel Panel { get; private set; }
        public Button Button { get; private set; }
    }
}
