/*
 * Turns a Set-Cookie header value into a CookieCollection in one pass. The value is cut into
 * groups at commas that begin a new name=value pair, and each group is cut at semicolons. Each
 * token then either starts a new cookie or sets an attribute on the cookie made last. That last
 * cookie carries over from one group to the next, so token order alone decides where an attribute
 * lands.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace Dorsavia.Networking.Http
{
    /// <summary>
    /// Parses Set-Cookie header values: several cookies may be joined by ',' (as a combined header) or
    /// by ';', and attributes (Expires, Path, Domain...) follow their cookie.
    /// </summary>
    public static class CookieParser
    {
        /// <summary>
        /// Splits only at a comma followed by optional spaces, a name and '='. The comma after the
        /// weekday in an Expires value is followed by a day number and a space, so it stays inside
        /// its group.
        /// </summary>
        private static readonly Regex CookieSeparator = new Regex(@",(?=\s*[^;,=\s]+=)");

        public static CookieCollection ParseCookies(string setCookieHeaderValue)
        {
            var cookies = new CookieCollection();
            // Stays null until the first name=value token, so attributes met before any cookie are
            // dropped.
            Cookie current = null;
            foreach (string header in CookieSeparator.Split(setCookieHeaderValue ?? string.Empty))
            {
                foreach (string part in header.Split(';'))
                {
                    string token = part.Trim();
                    if (token.Length == 0)
                    {
                        continue;
                    }
                    int eq = token.IndexOf('=');
                    string name = (eq < 0 ? token : token.Substring(0, eq)).Trim();
                    string value = eq < 0 ? string.Empty : token.Substring(eq + 1).Trim();
                    DateTime expires;
                    switch (name.ToLowerInvariant())
                    {
                        case "expires":
                            if (current != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out expires))
                                current.Expires = expires;
                            break;
                        case "max-age":
                            int seconds;
                            if (current != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
                                current.Expires = DateTime.Now.AddSeconds(seconds);
                            break;
                        case "path":
                            if (current != null) current.Path = value;
                            break;
                        case "domain":
                            if (current != null) current.Domain = value;
                            break;
                        case "secure":
                            if (current != null) current.Secure = true;
                            break;
                        case "httponly":
                            if (current != null) current.HttpOnly = true;
                            break;
                        case "version":
                        case "comment":
                            break;
                        default:
                            // A cookie needs a name before '='. A bare word that is not a known
                            // flag, or a token starting with '=', makes no cookie.
                            if (eq > 0)
                            {
                                current = new Cookie(name, value);
                                cookies.Add(current);
                            }
                            break;
                    }
                }
            }
            return cookies;
        }
    }
}
