/*
 * Tests three parts of the Reviewer. Product information saved as XML must read back with each
 * board's subtype. Batch conversion of saved files must produce one bitmap per readable file and
 * skip unreadable ones. A device check must read boards from an XML device description and
 * auto-save the result. Each test instance owns a fresh temporary folder, made in the constructor
 * and removed with all its contents in Dispose. The conversion test reaches the form's non-public
 * Convert method and its nested parameter type through reflection.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Gardenor.Client.Reviewer;
using Gardenor.Client.Reviewer.Structure;
using Gardenor.Common.Controls;
using Gardenor.Common.Helpers;
using Gardenor.Otd;
using Xunit;

namespace Gardenor.Tests
{
    public class ReviewerTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps tests from sharing or overwriting each other's files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "gardenor-" + Guid.NewGuid().ToString("N"));

        public ReviewerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds a new product on every call, with one board of each of three kinds. Two calls
        /// give equal data, so one call can supply expected values for another.
        /// </summary>
        private static ProductInformation Product()
        {
            return new ProductInformation
            {
                ProductSN = "P-1",
                BoardInformation = new BoardInformation[]
                {
                    new CcbInformation { DeviceID = DeviceID.Ccb1, SN = "C-1", Version = "1.0" },
                    new FcbInformation { DeviceID = DeviceID.Fcb1, SN = "F-1", ImageSize = new Size(4, 2), ImageArray = new byte[] { 0, 40, 80, 120, 160, 200, 240, 255 },
                        ActiveBrightness = new byte[] { 10, 200, 30 }, TouchCode = new byte[] { 1, 2 }, LeftEdge = 3, IsAutoExposure = true },
                    new PenInformation { DeviceID = DeviceID.Pen1, Characteristics = new[] { new PenInformation.CharacteristicsType { Key = "Color", Value = "Red" } } },
                }
            };
        }

        [Fact]
        public void SavedInformationLoadsBack()
        {
            string file = Path.Combine(dir, "p.xml");
            XmlSerializeHelper.SaveToFile(Product(), file);
            ProductInformation loaded = XmlSerializeHelper.LoadFromFile<ProductInformation>(file);

            Assert.Equal("P-1", loaded.ProductSN);
            // The test compares element types, not just their count, so the XML must keep each
            // board's subtype across the round trip.
            Assert.Equal(new[] { typeof(CcbInformation), typeof(FcbInformation), typeof(PenInformation) }, loaded.BoardInformation.Select(b => b.GetType()));
            FcbInformation fcb = (FcbInformation)loaded.BoardInformation[1];
            Assert.Equal(DeviceID.Fcb1, fcb.DeviceID);
            Assert.Equal(new Size(4, 2), fcb.ImageSize);
            // A second Product() call supplies the expected bytes, since the first product was
            // only written to disk.
            Assert.Equal(Product().BoardInformation.OfType<FcbInformation>().Single().ImageArray, fcb.ImageArray);
            Assert.Equal(3, fcb.LeftEdge);
            Assert.Equal("Red", ((PenInformation)loaded.BoardInformation[2]).Characteristics[0].Value);
        }

        [Fact]
        public void ConvertDrawsOneBitmapPerFile()
        {
            // The third file is not XML. The results below show that it yields no bitmap while the
            // other two each yield one.
            string[] files = { Path.Combine(dir, "a.xml"), Path.Combine(dir, "b.xml"), Path.Combine(dir, "broken.xml") };
            XmlSerializeHelper.SaveToFile(Product(), files[0]);
            XmlSerializeHelper.SaveToFile(Product(), files[1]);
            File.WriteAllText(files[2], "not xml");
            string output = Path.Combine(dir, "out");

            using (MainForm form = new MainForm())
            {
                // ConvertParameter and Convert are non-public, so the test reaches both by
                // reflection. MethodInfo.Invoke calls Convert directly, and the assertions follow
                // at once.
                Type parameterType = typeof(MainForm).GetNestedType("ConvertParameter", BindingFlags.NonPublic);
                object parameter = Activator.CreateInstance(parameterType);
                parameterType.GetField("SourceFilenames").SetValue(parameter, files);
                parameterType.GetField("DestinationDirectory").SetValue(parameter, output);
                typeof(MainForm).GetMethod("Convert", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new[] { parameter });

                ToolStripProgressBar progress = form.Controls.OfType<StatusStrip>().Single().Items.OfType<ToolStripProgressBar>().Single();
                // The progress bar is full even though one of the three files failed.
                Assert.Equal(progress.Maximum, progress.Value);
                Assert.Equal("Conversion done.", FormTest.StatusLabel(form).Text);
            }
            // Each output name is the source name with a .bmp extension. OrderBy keeps the check
            // independent of directory listing order.
            Assert.Equal(new[] { "a.bmp", "b.bmp" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
            using (Bitmap bitmap = new Bitmap(Path.Combine(output, "a.bmp")))
            {
                Assert.Equal(ImageFormat.Bmp, bitmap.RawFormat);
                // The bitmap is 646 wide and 40 + 260 + 40 = 340 high.
                Assert.Equal(new Size(646, 40 + 260 + 40), bitmap.Size);
                // The Fcb row shows the image's first row of grey levels at its left.
                int[] colours = Enumerable.Range(0, 200).Select(x => bitmap.GetPixel(x, 40 + 30).ToArgb()).ToArray();
                // These are the first four bytes of the 4 × 2 image, which form its top row.
                foreach (int grey in new[] { 0, 40, 80, 120 })
                    Assert.Contains(Color.FromArgb(grey, grey, grey).ToArgb(), colours);
            }
        }

        [Fact]
        public void CheckDeviceReadsTheBoardsAndAutoSaves()
        {
            string devices = Path.Combine(dir, "devices.xml");
            // ActiveInnerMax and AlgorithmOutput hold space-separated hex bytes. The Pen board has
            // no SN attribute.
            File.WriteAllText(devices, @"<Devices><Device SN='D-7'>
  <Board Id='Ccb1' SN='C-7' Version='1.1' />
  <Board Id='Fcb1' SN='F-7' Version='2.2' Width='8' Height='4' State='1' LeftEdge='1' RightEdge='6' StartRow='2' Exposure='90' DefaultExposure='80' AutoExposure='true' AutoActivePosition='false'>
    <ActiveInnerMax>10 80 F0</ActiveInnerMax><AlgorithmOutput>AA 55</AlgorithmOutput></Board>
  <Board Id='Pen1' Version='0.1'><Characteristic Key='Tip' Value='1 mm' /></Board>
</Device></Devices>");
            // The test points GARDENOR_OTD_DEVICES at this file. The saved product, D-7, shows
            // that the form took its device from it.
            Environment.SetEnvironmentVariable("GARDENOR_OTD_DEVICES", devices);
            string autoSave = Path.Combine(dir, "auto");

            using (MainForm form = new MainForm())
            {
                // Showing the form creates its child controls, so Find can reach them.
                form.Show();
                ComboListControl deviceList = (ComboListControl)form.Controls.Find("deviceComboListControl", true).Single();
                AutoSaveControl autoSaveControl = (AutoSaveControl)form.Controls.Find("MainAutoSaveControl", true).Single();
                Button check = (Button)form.Controls.Find("CheckDeviceButton", true).Single();
                // The auto-save folder is typed into the control's only TextBox, as a user would
                // type it.
                autoSaveControl.Controls.OfType<TextBox>().Single().Text = autoSave;

                // The device list's button starts a background job, which must end before the
                // check runs.
                deviceList.Controls.OfType<Button>().Single().PerformClick();
                FormTest.WaitReady(form);
                check.PerformClick();
                // The check button stays disabled while its job runs and is enabled again once
                // WaitReady returns.
                Assert.False(check.Enabled);
                FormTest.WaitReady(form);
                Assert.True(check.Enabled);
                Assert.StartsWith("Auto-saved to ", FormTest.StatusLabel(form).Text);
            }

            ProductInformation saved = XmlSerializeHelper.LoadFromFile<ProductInformation>(Directory.GetFiles(autoSave).Single());
            Assert.Equal("D-7", saved.ProductSN);
            // The pen board's missing SN stays null rather than becoming empty.
            Assert.Equal(new[] { "C-7", "F-7", null }, saved.BoardInformation.Select(b => b.SN));
            FcbInformation fcb = (FcbInformation)saved.BoardInformation[1];
            // 32 bytes = Width 8 × Height 4, taken from the board's attributes.
            Assert.Equal(32, fcb.ImageArray.Length);
            // "10 80 F0" is read as hex bytes 0x10, 0x80 and 0xF0, not as decimal numbers.
            Assert.Equal(new byte[] { 0x10, 0x80, 0xF0 }, fcb.ActiveBrightness);
            // The device file gave no element for it, so ReferenceBrightness stays null.
            Assert.Null(fcb.ReferenceBrightness);
            Assert.Equal(new byte[] { 0xAA, 0x55 }, fcb.TouchCode);
            // DefaultExposure takes the attribute's 80, not Exposure's 90.
            Assert.Equal(80, fcb.DefaultExposure);
            Assert.Equal("1 mm", ((PenInformation)saved.BoardInformation[2]).Characteristics.Single().Value);
        }
    }
}
