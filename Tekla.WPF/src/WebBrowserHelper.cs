/*
 * Uses reflection to find WebBrowser's private ActiveX browser object and sets its Silent property
 * to the given flag.
 */
using System;
using System.Windows.Controls;

namespace Tekla.WPF
{
    public class WebBrowserHelper
    {
        public static void DisableScriptErrors(WebBrowser webBrowser, Boolean disable)
        {
            var fiWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // If the private field does not exist, nothing is changed.
            if (fiWebBrowser == null) { return; }

            var objWebBrowser                 			= fiWebBrowser.GetValue(webBrowser);
            // If no native browser object is stored yet, the call returns without effect.
            if (objWebBrowser == null)                  { return; }
            objWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objWebBrowser, new object[] { disable });
        }
    }
}
