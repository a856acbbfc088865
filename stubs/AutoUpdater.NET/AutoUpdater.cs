// Stand-in for Autoupdater.NET, which the package source here does not serve: it reads the update
// XML (<item><version/><url/></item>) in the background and, when the offered version is newer
// than the running program's, tells the user where to download it. It downloads and installs
// nothing itself.
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        /// <summary>
        /// The stand-in's message has no skip button; the setting is kept for its callers.
        /// </summary>
        public static bool ShowSkipButton = true;

        public static void Start(string appCast, Assembly myAssembly)
        {
            Version installed = (myAssembly ?? Assembly.GetEntryAssembly()).GetName().Version;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(appCast);
                    Version offered = new Version(document.SelectSingleNode("item/version").InnerText.Trim());
                    if (offered > installed)
                    {
                        MessageBox.Show("Version " + offered + " is available:" + Environment.NewLine + document.SelectSingleNode("item/url").InnerText.Trim(), "Update available", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch
                {
                    // Like the caller, an update check that fails is ignored.
                }
            });
        }
    }
}
