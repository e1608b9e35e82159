using System;
using System.IO.IsolatedStorage;

namespace Coding4Fun.Toolkit.Controls.Common
{
    /// <summary>
    /// The manifest constants are not read; any attribute name gets the same fixed version string.
    /// </summary>
    public class PhoneHelper
    {
        const string AppManifestName = "WMAppManifest.xml";
        const string AppNodeName = "App";

        /// <summary>
        ///  Returns the application's version, whichever attribute is requested
        /// </summary>
        /// <param name="attributeName">Name of the requested attribute</param>
        /// <returns> String </returns>
        public static string GetAppAttribute(string attributeName)
        {
            return "1.7.4";
        }
    }

}
