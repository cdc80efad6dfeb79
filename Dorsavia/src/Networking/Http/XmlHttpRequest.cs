using System;
using System.IO;
using System.Net;
using System.Text;

namespace Dorsavia.Networking.Http
{
    /// <summary>
    /// Posts an XML document over HTTP and keeps the XML the server answers with.
    /// </summary>
    public class XmlHttpRequest
    {
        /// <summary>
        /// The body of the last response, or null when it had none.
        /// </summary>
        public string XmlResponse { get; private set; }

        public void Post(Uri uri, string xmlContent)
        {
            XmlResponse = null;
            byte[] body = Encoding.UTF8.GetBytes(xmlContent ?? string.Empty);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.ContentLength = body.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                if (responseStream != null)
                {
                    using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                    {
                        string text = reader.ReadToEnd();
                        XmlResponse = text.Length > 0 ? text : null;
                    }
                }
            }
        }
    }
}
