// Stands in for the Gardenor.Otd.Client device access of the Gardenor.Otd SDK. The attached devices
// and their boards are read from an XML file: the GARDENOR_OTD_DEVICES environment variable names
// it, else the appSettings key Gardenor.Otd.DeviceFile, else OtdDevices.xml beside the program.
// A value the file does not give makes its call throw.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Gardenor.Otd.Client
{
    public enum TouchScreenWorkingMode
    {
        Off,
        Working,
    }

    public enum CaptureImageMode
    {
        SingleFrameCapture,
    }

    public class DeviceDescription
    {
        internal DeviceDescription(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string SN
        {
            get { return (string)Element.Attribute("SN"); }
        }
    }

    public class DeviceManager : IDisposable
    {
        private readonly DeviceDescription description;
        private readonly Dictionary<DeviceID, byte[]> frames = new Dictionary<DeviceID, byte[]>();
        private TouchScreenWorkingMode workingMode;

        private DeviceManager(DeviceDescription description)
        {
            this.description = description;
        }

        public static IEnumerable<DeviceDescription> EnumDevices()
        {
            string file = Environment.GetEnvironmentVariable("GARDENOR_OTD_DEVICES");
            if (string.IsNullOrEmpty(file))
                file = ConfigurationManager.AppSettings["Gardenor.Otd.DeviceFile"];
            if (string.IsNullOrEmpty(file))
                file = "OtdDevices.xml";
            XDocument document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            return document.Root.Elements("Device").Select(e => new DeviceDescription(e)).ToList();
        }

        public static DeviceManager Create(DeviceDescription description)
        {
            return new DeviceManager(description);
        }

        public IEnumerable<DeviceID> DeviceIDCollection
        {
            get { return description.Element.Elements("Board").Select(IdOf).ToList(); }
        }

        public void Reset()
        {
            frames.Clear();
            workingMode = TouchScreenWorkingMode.Off;
        }

        public void SetTouchScreenWorkingMode(TouchScreenWorkingMode mode)
        {
            workingMode = mode;
        }

        public string GetSerialNumber()
        {
            return Value(description.Element, "SN");
        }

        /// <summary>
        /// Parameters of the device's first Ccb.
        /// </summary>
        public CcbParameters GetCcbParameters()
        {
            DeviceID ccb = DeviceIDHelper.FilterDeviceID(DeviceUsageType.Ccb, DeviceIDCollection).First();
            return new CcbParameters { BoardSN = Value(Board(ccb), "SN") };
        }

        public FcbParameters GetFcbParameters(DeviceID id)
        {
            return new FcbParameters { BoardSN = Value(Board(id), "SN") };
        }

        public string GetDeviceVersion(DeviceID id)
        {
            return Value(Board(id), "Version");
        }

        public void GetImageSize(DeviceID id, ref ushort width, ref ushort height)
        {
            width = ushort.Parse(Value(Board(id), "Width"));
            height = ushort.Parse(Value(Board(id), "Height"));
        }

        /// <summary>
        /// Takes a frame: each column is as bright as the board's ActiveInnerMax curve (or its
        /// Exposure when there is none) in the middle rows, fading to half at the top and bottom.
        /// </summary>
        public void CaptureImage(DeviceID id, CaptureImageMode mode, ProgressCallback progress)
        {
            if (workingMode != TouchScreenWorkingMode.Working)
                throw new InvalidOperationException("The touch screen is not in working mode.");
            XElement board = Board(id);
            ushort w = 0, h = 0;
            GetImageSize(id, ref w, ref h);
            byte[] curve = board.Element("ActiveInnerMax") != null ? Bytes(board, "ActiveInnerMax") : new[] { byte.Parse(Value(board, "Exposure")) };
            byte[] frame = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    frame[y * w + x] = (byte)(curve[x * curve.Length / w] * (2 * h - Math.Abs(2 * y - h)) / (2 * h));
            frames[id] = frame;
            progress?.Invoke(1, 1);
        }

        /// <summary>
        /// The processed values (brightness, position, touch code) are the board's values in the file.
        /// </summary>
        public void ProcessImage(DeviceID id)
        {
            Board(id);
        }

        /// <summary>
        /// Transfers the last captured frame row by row (empty when none was captured), waiting
        /// the device's TransferDelay_ms per row.
        /// </summary>
        public void GetImage(DeviceID id, ref byte[] image, ProgressCallback progress)
        {
            ushort w = 0, h = 0;
            GetImageSize(id, ref w, ref h);
            int delay = (int?)description.Element.Attribute("TransferDelay_ms") ?? 0;
            for (int row = 1; row <= h; row++)
            {
                Thread.Sleep(delay);
                progress?.Invoke(row, h);
            }
            byte[] frame;
            image = frames.TryGetValue(id, out frame) ? (byte[])frame.Clone() : new byte[0];
        }

        public byte GetCharacteristicCount(DeviceID id)
        {
            return (byte)Board(id).Elements("Characteristic").Count();
        }

        public KeyValuePair<string, string> GetCharacteristic(DeviceID id, byte index)
        {
            XElement c = Board(id).Elements("Characteristic").ElementAt(index);
            return new KeyValuePair<string, string>(Value(c, "Key"), Value(c, "Value"));
        }

        public void Dispose()
        {
        }

        internal XElement Board(DeviceID id)
        {
            return description.Element.Elements("Board").FirstOrDefault(b => IdOf(b) == id)
                ?? throw new ArgumentException(string.Format("Device {0} has no board {1}.", description.SN, id));
        }

        internal static string Value(XElement element, string name)
        {
            return (string)element.Attribute(name)
                ?? throw new InvalidDataException(string.Format("The device file gives no {0} for {1}.", name, element.Attribute("Id") ?? element.Attribute("Key") ?? (object)element.Name));
        }

        /// <summary>
        /// A child element holding hexadecimal bytes separated by spaces, e.g. "0A 3F 80".
        /// </summary>
        internal static byte[] Bytes(XElement board, string name)
        {
            XElement element = board.Element(name)
                ?? throw new InvalidDataException(string.Format("The device file gives no {0} for {1}.", name, board.Attribute("Id")));
            return element.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => byte.Parse(s, NumberStyles.HexNumber)).ToArray();
        }

        private static DeviceID IdOf(XElement board)
        {
            return (DeviceID)Enum.Parse(typeof(DeviceID), Value(board, "Id"));
        }
    }
}
