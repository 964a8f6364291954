using System;
using MailBackup.Common;
using MailBackup.View;
using SYSLocalLibrary;
using System.Runtime.CompilerServices;


namespace MailBackup.Presenter
{
    /// <summary>
    ///  This class feed data to AboutUs.cs 
    /// </summary>
    internal class AboutUsPresenter
    {
        /// <summary>
        /// The view every method writes into; only the constructor assigns it, so all later text
        /// goes to the view given there.
        /// </summary>
        AboutUs m_ObjAboutUs = null;

        /// <summary>
        ///  assigning prefetched data to an object local to AboutUsPresenter
        /// </summary>
        /// <param name="p_ObjAboutUs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal AboutUsPresenter(AboutUs p_ObjAboutUs)
        {
            // The view must not be null: nothing here checks it, and ReadResources has no catch,
            // so a null view throws at its first property write.
            m_ObjAboutUs = p_ObjAboutUs;
        }

        /// <summary>
        /// 
        ///   Method texts to label in AboutUs 
        ///   
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadResources()
        {
            // One manager serves every lookup below, and each GetString call passes
            // AppSettings.AppLanguage; the strings are copied into the view at call time, so after
            // a language change ReadResources must run again to refresh them.
            ClassResourceManager _ObjClsResMgr = Common.Common.GetResourceManager();

            m_ObjAboutUs.LblAboutUsText = _ObjClsResMgr.GetString("ABOUTUS_LABLEL_ABOUTUS", AppSettings.AppLanguage);

            // The name line is not localized: it joins ProductTitle and VersionSequence with one
            // space, so a title X and a version Y show as "X Y".
            m_ObjAboutUs.LblAppNameText = (AppSettings.ProductTitle + " " + AppSettings.VersionSequence);
            m_ObjAboutUs.LnkLblBlogText = _ObjClsResMgr.GetString("ABOUTUS_BLOG_LINK", AppSettings.AppLanguage);
            m_ObjAboutUs.LblBlogText = _ObjClsResMgr.GetString("ABOUTUS_BLOG_TEXT", AppSettings.AppLanguage);
            m_ObjAboutUs.LblCopyRightsText = @"@ " + DateTime.Now.Year.ToString() + " " + _ObjClsResMgr.GetString("ABOUTUS_COPYRIGHT", AppSettings.AppLanguage);
            m_ObjAboutUs.LblFaqsText = _ObjClsResMgr.GetString("ABOUTUS_FAQ_TEXT", AppSettings.AppLanguage);
            m_ObjAboutUs.LblSupportText = _ObjClsResMgr.GetString("ABOUTUS_LABLEL_CONTACT_SUPPORT", AppSettings.AppLanguage);
            m_ObjAboutUs.LblTicketText = _ObjClsResMgr.GetString("ABOUTUS_LABLEL_SUBMIT_TICKET", AppSettings.AppLanguage);
            m_ObjAboutUs.LblWarningContentText = _ObjClsResMgr.GetString("ABOUT_LABEL_WARNING", AppSettings.AppLanguage);

            m_ObjAboutUs.LnkLblFaqsText = _ObjClsResMgr.GetString("ABOUTUS_FAQ_LINK", AppSettings.AppLanguage);
            m_ObjAboutUs.LnklblSupportText = _ObjClsResMgr.GetString("ABOUTUS_LABLE_SUPPORT_MAIL_ID", AppSettings.AppLanguage);

            // Only one branch runs, the first whose test matches ProductName; for a product none
            // of these tests names, no helper runs and LnklblAppNameText keeps whatever value it
            // already had.
            if (Constants.ProductName == Product.GmailBackup)
                SetGmailProductWebsite();
            else if (Constants.ProductName == Product.GmailBackup)
                SetSingleUserGAppsProductWebsite();
            else if (Constants.ProductName == Product.YahooBackup)
                SetYahooBackupProductLink();
            else if (Constants.ProductName == Product.HotMailBackup)
                SetHotmailBackupProductLink();
            else if (Constants.ProductName == Product.OutlookBackup)
                SetOutlookBackupProductLink();

            // These two links are set after the product branch and do not depend on the product.
            m_ObjAboutUs.LnkLblCoreDataText = _ObjClsResMgr.GetString("ABOUTUS_COREDATA_LINK", AppSettings.AppLanguage);
            m_ObjAboutUs.LnkLblPrinovexText = _ObjClsResMgr.GetString("ABOUTUS_PRINOVEX_LINK", AppSettings.AppLanguage);
        }

        /// <summary>
        /// Maps the language to a buy link read from settings, one key per language; the key suffix
        /// is not always the language code, for example "de-de" reads "Buy Linkde" and "zh-cn"
        /// reads "Buy Linkcn".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetOutlookBackupProductLink()
        {
            // A failure in GetSettingValue or in reading the language is swallowed, so
            // ReadResources goes on to set the remaining links.
            try
            {
                // Lower-casing makes the match case-insensitive, so "FR" and "fr" both pick the
                // first case, but only exact codes match: "fr-fr" falls to default. If AppLanguage
                // is null, ToLower throws and the empty catch leaves the link as it was.
                switch (AppSettings.AppLanguage.ToLower())
                {
                    case "fr":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkfr");
                        break;

                    case "de-de":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkde");
                        break;

                    case "ja":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkja");
                        break;

                    case "pt-pt":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkpt");
                        break;

                    case "es-es":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkes");
                        break;
                    case "it":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkit");
                        break;
                    case "zh-cn":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkcn");
                        break;
                    case "ru":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkru");
                        break;
                    case "nl":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linknl");
                        break;
                    case "id":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkid");
                        break;
                    // Any language without its own case, including plain "de" or "es", gets the
                    // general product website.
                    default:
                        m_ObjAboutUs.LnklblAppNameText = AppSettings.ProductWebsite;
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses the same language-to-settings-key mapping as SetOutlookBackupProductLink, so a
        /// change to one list has to be copied to the other to keep both products in step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetHotmailBackupProductLink()
        {
            try
            {
                switch (AppSettings.AppLanguage.ToLower())
                {
                    case "fr":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkfr");
                        break;

                    case "de-de":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkde");
                        break;

                    case "ja":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkja");
                        break;

                    case "pt-pt":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkpt");
                        break;

                    case "es-es":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkes");
                        break;
                    case "it":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkit");
                        break;
                    case "zh-cn":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkcn");
                        break;
                    case "ru":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkru");
                        break;
                    case "nl":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linknl");
                        break;
                    case "id":
                        m_ObjAboutUs.LnklblAppNameText = Common.Settings.GetSettingValue("Buy Linkid");
                        break;
                    default:
                        m_ObjAboutUs.LnklblAppNameText = AppSettings.ProductWebsite;
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Covers only five languages, with fixed page addresses in the code instead of settings
        /// keys; "it", "zh-cn", "ru", "nl", "id" and every other code fall to ProductWebsite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetYahooBackupProductLink()
        {
            try
            {
                // As in the other helpers, the lower-cased code must equal a case label exactly,
                // and an exception here is swallowed, leaving the link unchanged.
                switch (AppSettings.AppLanguage.ToLower())
                {
                    case "fr":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.fr.vendor-site.example/sauvegarde-yahoo.html");
                        break;

                    case "de-de":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.de.vendor-site.example/yahoo-backup.html");
                        break;

                    case "ja":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.jp.vendor-site.example/yahoo-backup.html");
                        break;

                    case "pt-pt":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.pt.vendor-site.example/de-yahoo-backup.html");
                        break;

                    case "es-es":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.es.vendor-site.example/copia-de-seguridad-yahoo.html");
                        break;

                    default:
                        m_ObjAboutUs.LnklblAppNameText = AppSettings.ProductWebsite;
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Single User GMail Backup product link language based
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetSingleUserGAppsProductWebsite()
        {
            // Same five language cases and fallback as the Yahoo helper, but with this product's
            // own fixed addresses, so changing a page means editing its literal here.
            try
            {
                switch (AppSettings.AppLanguage.ToLower())
                {
                    case "fr":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.fr.vendor-site.example/google-apps-sauvegarde-mail.html");
                        break;

                    case "de-de":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.de.vendor-site.example/google-app-mail-backup.html");
                        break;

                    case "ja":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.jp.vendor-site.example/google-apps-email-backup.html");
                        break;

                    case "pt-pt":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.pt.vendor-site.example/google-apps-de-backup-de-e-mail.html");
                        break;

                    case "es-es":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.es.vendor-site.example/google-apps-backup-de-correo-electrónico.html");
                        break;

                    default:
                        m_ObjAboutUs.LnklblAppNameText = AppSettings.ProductWebsite;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gmail Backup product link language based
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetGmailProductWebsite()
        {
            try
            {
                // The region codes "de-de", "pt-pt" and "es-es" must arrive in that full form to
                // match, while "fr" and "ja" are matched on their own.
                switch (AppSettings.AppLanguage.ToLower())
                {
                    case "fr":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.fr.vendor-site.example/outil-sauvegarde-de-gmail.html");
                        break;

                    case "de-de":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.de.vendor-site.example/google-mail-backup-tool.html");
                        break;

                    case "ja":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.jp.vendor-site.example/gmail-backup.html");
                        break;

                    case "pt-pt":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.pt.vendor-site.example/ferramenta-de-backup-gmail.html");
                        break;

                    case "es-es":
                        m_ObjAboutUs.LnklblAppNameText = ("http://www.es.vendor-site.example/copia-de-seguridad-gmail-tool.html");
                        break;

                    default:
                        m_ObjAboutUs.LnklblAppNameText = AppSettings.ProductWebsite;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
