using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using MailBackup.Common;
using Newtonsoft.Json.Linq;

namespace MailBackup.View
{
    /// <summary>
    /// Sign-in through the browser: the user opens the sign-in address, signs in and pastes the
    /// address the browser ends on (holding "code=..."); the code is exchanged for the tokens at
    /// the token endpoint beside the sign-in address.
    /// </summary>
    internal class SysFrmAuthentication : Form
    {
        internal delegate void GetTokenValues(string p_strAccessToken, string p_strRefreshToken);

        /// <summary>Raised with the access and refresh tokens once the sign-in succeeded.</summary>
        internal event GetTokenValues eventOngetTokenValues;

        #region members
        private readonly string m_strUrl;
        private TextBox txtUrl, txtCode;
        private Label lblError;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SysFrmAuthentication(string p_strUrl)
        {
            m_strUrl = p_strUrl;
            Label lblInfo = new Label { Location = new Point(12, 12), Size = new Size(560, 36), Text = "Open the address below in your browser and sign in. Then paste here the address the browser shows at the end." };
            txtUrl = new TextBox { Location = new Point(12, 52), Width = 440, ReadOnly = true, Text = p_strUrl };
            Button btnOpen = new Button { Location = new Point(462, 50), Size = new Size(110, 26), Text = "Open browser" };
            txtCode = new TextBox { Location = new Point(12, 88), Width = 560 };
            lblError = new Label { Location = new Point(12, 116), Size = new Size(560, 36), ForeColor = Color.Firebrick };
            Button btnOK = new Button { Location = new Point(382, 156), Size = new Size(90, 28), Text = "OK" };
            Button btnCancel = new Button { Location = new Point(482, 156), Size = new Size(90, 28), Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOpen.Click += new EventHandler(btnOpen_Click);
            btnOK.Click += new EventHandler(btnOK_Click);
            Controls.AddRange(new Control[] { lblInfo, txtUrl, btnOpen, txtCode, lblError, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(584, 196);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnOpen_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(m_strUrl);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmAuthentication", "btnOpen_Click", ex);
            }
        }

        /// <summary>
        /// Exchanges the pasted code for the tokens and raises eventOngetTokenValues.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                string lCode = txtCode.Text.Trim();
                int lIndex = lCode.IndexOf("code=", StringComparison.Ordinal);
                if (lIndex >= 0)
                    lCode = HttpUtility.ParseQueryString(lCode.Substring(lIndex))["code"];
                if (string.IsNullOrEmpty(lCode))
                {
                    lblError.Text = "Paste the address that holds \"code=\".";
                    return;
                }
                Uri lUri = new Uri(m_strUrl);
                NameValueCollection lQuery = HttpUtility.ParseQueryString(lUri.Query);
                string lTokenUrl = lUri.GetLeftPart(UriPartial.Path).Replace("/authorize", "/token");
                Dictionary<string, string> lForm = new Dictionary<string, string>
                {
                    { "client_id", lQuery["client_id"] },
                    { "redirect_uri", lQuery["redirect_uri"] },
                    { "scope", lQuery["scope"] },
                    { "code", lCode },
                    { "grant_type", "authorization_code" }
                };
                using (HttpClient lClient = new HttpClient())
                {
                    HttpResponseMessage lResponse = lClient.PostAsync(lTokenUrl, new FormUrlEncodedContent(lForm)).Result;
                    JObject lJson = JObject.Parse(lResponse.Content.ReadAsStringAsync().Result);
                    if (lJson["access_token"] == null)
                    {
                        lblError.Text = (string)lJson["error_description"] ?? "The sign-in failed.";
                        return;
                    }
                    if (eventOngetTokenValues != null)
                        eventOngetTokenValues((string)lJson["access_token"], (string)lJson["refresh_token"]);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
                MessageConst.m_ExceptionLogger.LogError("SysFrmAuthentication", "btnOK_Click", ex);
            }
        }
        #endregion
    }
}
