// Stands in for the pen-board helper Reviewer.SmartIntegration.exe, which the 3D view starts with
// its input window's handle once it serves RemoteActivationService on the IPC channel
// SMART_<user name>:RemoteAccessChannel. Instead of a pen board, the strokes come from an XML file:
// the REVIEWER_SMART_STROKES environment variable names it, else the appSettings key
// Reviewer.SmartIntegration.StrokeFile, else Strokes.xml beside the program. No file, or a file
// that can't be read, sends nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Xml.Linq;
using Tekla;

namespace Reviewer.SmartIntegration
{
    internal static class Program
    {
        /// <summary>
        /// Pause between two contacts, about the rate at which a pen board reports.
        /// </summary>
        private const int ContactInterval_ms = 10;

        /// <summary>
        /// The only argument is the input window's handle; the stroke points are already in that
        /// window's pixels.
        /// </summary>
        private static void Main(string[] args)
        {
            List<Stroke> strokes;
            try
            {
                strokes = ReadStrokes();
            }
            catch (Exception)
            {
                return;
            }

            // The app registers its server channel secured; a "secure" client connects at the
            // identification level it asks for (an unsecured one would connect anonymously).
            ChannelServices.RegisterChannel(new IpcClientChannel(new Hashtable { { "secure", true } }, null), false);
            string channelName = string.Format("{0}_{1}:RemoteAccessChannel", "SMART", Environment.UserName);
            var service = (IRemoteActivation)Activator.GetObject(
                typeof(IRemoteActivation), string.Format("ipc://{0}/RemoteActivationService", channelName));

            int id = 0;
            foreach (Stroke stroke in strokes)
            {
                if (stroke.Color != null)
                    service.ColorChange(stroke.Color);
                id++;
                for (int i = 0; i < stroke.Points.Count; i++)
                {
                    int x = stroke.Points[i].Item1, y = stroke.Points[i].Item2;
                    if (i == 0)
                        service.PointDown(x, y, id, stroke.Type);
                    else
                        service.PointMove(x, y, id, stroke.Type);
                    Thread.Sleep(ContactInterval_ms);
                }
                Tuple<int, int> last = stroke.Points.Last();
                service.PointUp(last.Item1, last.Item2, id, stroke.Type);
                Thread.Sleep(ContactInterval_ms);
            }
        }

        /// <summary>
        /// Format: &lt;Strokes&gt; holding &lt;Stroke Type="Pen|Eraser" Color="#RRGGBB" Points="x,y x,y …"/&gt;;
        /// Color is optional. Type 1 is the pen, 2 the eraser, as the app counts contacts.
        /// </summary>
        private static List<Stroke> ReadStrokes()
        {
            string file = Environment.GetEnvironmentVariable("REVIEWER_SMART_STROKES");
            if (string.IsNullOrEmpty(file))
                file = ConfigurationManager.AppSettings["Reviewer.SmartIntegration.StrokeFile"];
            if (string.IsNullOrEmpty(file))
                file = "Strokes.xml";
            XDocument document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            return document.Root.Elements("Stroke").Select(ReadStroke).ToList();
        }

        /// <summary>
        /// A stroke with another type, a colour the app can't read, or no points makes the whole
        /// file unreadable.
        /// </summary>
        private static Stroke ReadStroke(XElement element)
        {
            var stroke = new Stroke
            {
                Type = Array.IndexOf(new[] { "Pen", "Eraser" }, (string)element.Attribute("Type")) + 1,
                Color = (string)element.Attribute("Color"),
                Points = ((string)element.Attribute("Points")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(point => point.Split(','))
                    .Select(xy => Tuple.Create(int.Parse(xy[0], CultureInfo.InvariantCulture), int.Parse(xy[1], CultureInfo.InvariantCulture)))
                    .ToList(),
            };
            if (stroke.Type == 0 || stroke.Points.Count == 0)
                throw new FormatException("A stroke needs Type Pen or Eraser and at least one point.");
            if (stroke.Color != null)
                ColorTranslator.FromHtml(stroke.Color);
            return stroke;
        }

        private sealed class Stroke
        {
            public int Type { get; set; }

            public string Color { get; set; }

            public List<Tuple<int, int>> Points { get; set; }
        }
    }
}
