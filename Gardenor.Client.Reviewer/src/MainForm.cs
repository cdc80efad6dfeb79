/*
 * Runs a device-review window that lists attached devices, restarts or reads one, and shows the
 * collected product information in a check control. Device reads are handed to ProcessBackground
 * as CheckDevice. CheckDevice builds a new ProductInformation board by board, publishes it under
 * productInformationLock, and uses BeginInvoke to display and optionally auto-save it. The same
 * snapshot can be saved to or loaded from XML by hand, and a hotkey converts saved XML files into
 * bitmaps. OnStatusChanged disables the action controls while the form is busy, and Ctrl+C calls
 * AbortBackgroundProcessing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Gardenor.Client.Reviewer.Structure;
using Gardenor.Common.Controls;
using Gardenor.Otd;
using Gardenor.Otd.Client;
using Gardenor.Client.Reviewer.Properties;
using Gardenor.Common.Helpers;

namespace Gardenor.Client.Reviewer
{
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Holds the last snapshot that was read or loaded, and is null until one exists.
        /// CheckDevice replaces it under productInformationLock, and RefreshInformation reads it
        /// under the same lock.
        /// </summary>
        private ProductInformation productInformation;
        /// <summary>
        /// Guards productInformation between the reading code and the UI. The constructor creates
        /// it before RefreshInformation first locks on it, because locking on a null reference
        /// throws.
        /// </summary>
        private readonly Object productInformationLock;

        /// <summary>
        /// Wires up the check control's resize requests, then shows the initial, still-null
        /// snapshot before reporting ready.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            MainProductCheckControl.AskWidthChange += MainProductCheckControl_AskWidthChange;
            MainProductCheckControl.AskHeightChange += MainProductCheckControl_AskHeightChange;
            productInformationLock = new Object();

            RefreshInformation();
            ShowMessage(stringProvider.Ready);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Ctrl+C is acted on only if nothing else has handled the key. KeyPreview is set in
            // the designer, so the form sees the key before the focused control does.
            if (((e.KeyData == (Keys.C | Keys.Control))) && !e.Handled)
            {
                AbortBackgroundProcessing();
                e.Handled = true;
            }

            // The convert hotkey comes from settings and is F5 by default. It is ignored while
            // background work runs. Ctrl+C is checked first, so if the hotkey were set to Ctrl+C,
            // the abort branch would mark it handled and conversion would never start.
            if ((e.KeyData == Settings.Default.ConvertHotKey) && !e.Handled && !IsBackgroundProcessing)
            {
                ConvertButtion_Click(this, e);
                e.Handled = true;
            }

            // Base handling runs last, after this method may already have set Handled.
            base.OnKeyDown(e);
        }

        protected override void OnStatusChanged(StatusChangedEventArgs e)
        {
            // Busy disables all six action controls, so no second device operation, save or load
            // can start during a read. Ready re-enables the same six, and any other status leaves
            // them as they are.
            switch (e.Status)
            {
                case Status.Ready:
                    deviceComboListControl.Enabled = true;
                    RestartDeviceButton.Enabled = true;
                    CheckDeviceButton.Enabled = true;
                    MainAutoSaveControl.Enabled = true;
                    SaveInfoButton.Enabled = true;
                    LoadInfoButton.Enabled = true;
                    break;
                case Status.Busy:
                    deviceComboListControl.Enabled = false;
                    RestartDeviceButton.Enabled = false;
                    CheckDeviceButton.Enabled = false;
                    MainAutoSaveControl.Enabled = false;
                    SaveInfoButton.Enabled = false;
                    LoadInfoButton.Enabled = false;
                    break;
                default:
                    break;
            }
            base.OnStatusChanged(e);
        }

        private void RefreshInformation()
        {
            // A call from another thread is reposted to the UI thread with BeginInvoke and returns
            // at once, so the display updates later, not before this call returns.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshInformation));
                return;
            }

            try
            {
                // The lock is held while the control takes the snapshot, so a concurrent
                // assignment of productInformation cannot overlap with it.
                lock (productInformationLock)
                {
                    MainProductCheckControl.SetInformation(productInformation);
                }
            }
            catch (Exception e)
            {
                // Errors raised while displaying the snapshot are reported instead of escaping
                // from a UI callback.
                ShowError(e.Message, true);
            }
        }

        private void deviceComboListControl_RequestButtonClick(object sender, EventArgs e)
        {
            // The click is ignored while other work runs. Otherwise the refresh is passed to
            // ProcessBackground without an argument.
            if (IsBackgroundProcessing)
                return;
            ProcessBackground(RefreshDevice);
        }

        private void RestartDeviceButton_Click(object sender, EventArgs e)
        {
            // Nothing happens unless a device entry is selected. The selected value is the
            // DeviceDescription that RefreshDevice stored.
            DeviceDescription description = deviceComboListControl.SelectedValue as DeviceDescription;
            if (description == null)
                return;
            if (IsBackgroundProcessing)
                return;
            ProcessBackground<DeviceDescription>(RestartDevice, description);
        }

        private void CheckDeviceButton_Click(object sender, EventArgs e)
        {
            // The selected DeviceDescription is passed to CheckDevice, which reads the whole
            // product through it.
            DeviceDescription description = deviceComboListControl.SelectedValue as DeviceDescription;
            if (description == null)
                return;
            if (IsBackgroundProcessing)
                return;
            ProcessBackground<DeviceDescription>(CheckDevice, description);
        }

        private void SaveInfomationButton_Click(object sender, EventArgs e)
        {
            // Saving needs a snapshot from either a read or a load. Before either has happened,
            // only a message is shown.
            if (productInformation == null)
            {
                ShowMessage(stringProvider.NoDataToSave);
                return;
            }
            if (!string.IsNullOrEmpty(productInformation.ProductSN))
            {
                // Suggests a name of the form "window title - serial", for example "Reviewer -
                // A123". When there is no serial, the dialog keeps whatever file name it already
                // had.
                saveFileDialog.FileName = string.Format("{0} - {1}", Text, productInformation.ProductSN);
            }
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                // Any failure while writing produces one generic error, and the exception text is
                // not shown.
                XmlSerializeHelper.SaveToFile(productInformation, saveFileDialog.FileName);
                ShowMessage(string.Format(stringProvider.SaveTo_X_, saveFileDialog.FileName));
            }
            catch
            {
                ShowError(stringProvider.FailedToSaveFile, true);
            }
        }

        private void LoadInfoButton_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                // If loading fails, the previous snapshot stays, because the assignment happens
                // only when LoadFromFile returns.
                productInformation = XmlSerializeHelper.LoadFromFile<ProductInformation>(openFileDialog.FileName);
                ShowMessage(string.Format(stringProvider.LoadFrom_X_, openFileDialog.FileName));
            }
            catch
            {
                ShowError(stringProvider.FailedToLoadFile, true);
            }

            // Runs whether or not loading succeeded, so the control always shows the current
            // snapshot.
            RefreshInformation();
        }

        private void ConvertButtion_Click(object sender, EventArgs e)
        {
            // A separate multi-select dialog reuses the main open dialog's filter and filter
            // index, so conversion offers the same file types as loading.
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Filter = openFileDialog.Filter;
                fileDialog.FilterIndex = openFileDialog.FilterIndex;
                fileDialog.Multiselect = true;
                if (fileDialog.ShowDialog() != DialogResult.OK)
                    return;

                using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                {
                    if (folderDialog.ShowDialog() != DialogResult.OK)
                        return;

                    // The busy check comes only after both dialogs close. If work started in the
                    // meantime, the chosen files and folder are dropped without a message.
                    if (IsBackgroundProcessing)
                        return;
                    ProcessBackground<ConvertParameter>(Convert, new ConvertParameter()
                        {
                            DestinationDirectory = folderDialog.SelectedPath,
                            SourceFilenames = fileDialog.FileNames
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Bundles the destination folder and the source file list into the single object that
        /// ProcessBackground passes to Convert.
        /// </summary>
        private class ConvertParameter
        {
            public string DestinationDirectory;
            public string[] SourceFilenames;
        }

        private void Convert(object param)
        {
            try
            {
                // A wrong parameter type, a null file list or a null folder ends the conversion
                // with no message.
                ConvertParameter convertParameter = param as ConvertParameter;
                if (convertParameter == null)
                    return;
                if (convertParameter.SourceFilenames == null)
                    return;
                if (convertParameter.DestinationDirectory == null)
                    return;
                // A missing destination folder is created, together with any missing parent
                // folders.
                if (!Directory.Exists(convertParameter.DestinationDirectory))
                {
                    Directory.CreateDirectory(convertParameter.DestinationDirectory);
                }

                // Each file is converted on its own: its XML is loaded, a column container is laid
                // out with its board information, and that control is drawn into a bitmap of the
                // same size and saved.
                for (int FileIndex = 0; FileIndex < convertParameter.SourceFilenames.Length; FileIndex++)
                {
                    ShowMessage(string.Format(stringProvider.Converting_X_, convertParameter.SourceFilenames[FileIndex]));
                    try
                    {
                        ProductInformation convertProductInformation = XmlSerializeHelper.LoadFromFile<ProductInformation>(convertParameter.SourceFilenames[FileIndex]);

                        // The container is never shown on screen. Its size after SetInformation
                        // decides the bitmap's size.
                        ColumnControlContainerControl containerControl = new ColumnControlContainerControl();
                        containerControl.SetInformation(convertProductInformation.BoardInformation);

                        using (Bitmap bitmap = new Bitmap(containerControl.Width, containerControl.Height))
                        {
                            containerControl.DrawToBitmap(bitmap, new Rectangle(Point.Empty, containerControl.Size));
                            // The output keeps the source's base name with a .bmp extension, so
                            // "unit7.xml" becomes "unit7.bmp" in the destination. Sources that
                            // share a base name write to the same output file.
                            bitmap.Save(Path.Combine(convertParameter.DestinationDirectory, string.Format("{0}.bmp", Path.GetFileNameWithoutExtension(convertParameter.SourceFilenames[FileIndex]))), System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing file is reported and skipped, and the loop continues with the
                        // next one.
                        ShowMessage(ex.Message);
                    }
                    // Failed files count toward progress too, so three files always step through
                    // 1/3, 2/3 and 3/3.
                    SetProgress(FileIndex + 1, convertParameter.SourceFilenames.Length);
                }

                ShowMessage(stringProvider.ConvertDone);
            }
            catch (ThreadAbortException)
            {
                // An abort ends the batch with an abort message instead of an error. Bitmaps
                // already written stay in place.
                ShowMessage(stringProvider.AbortConverting);
            }
            catch (Exception e)
            {
                ShowError(e.Message, true);
            }
        }

        private void RefreshDevice()
        {
            // Each device is listed under its serial number, and a null serial is shown as an
            // empty string.
            List<KeyValuePair<string, DeviceDescription>> _contentList = new List<KeyValuePair<string, DeviceDescription>>();
            foreach (DeviceDescription description in DeviceManager.EnumDevices())
            {
                _contentList.Add(new KeyValuePair<string, DeviceDescription>(description.SN ?? string.Empty, description));
            }
            deviceComboListControl.SetContent(_contentList);

            ShowMessage(stringProvider.DeviceRefreshed);
        }

        private void RestartDevice(object param)
        {
            try
            {
                // Its caller passes only a non-null selection. The manager is disposed after
                // Reset, even if Reset throws.
                DeviceDescription description = param as DeviceDescription;
                ShowMessage(string.Format(stringProvider.RestartDevice_X_, description.SN));
                using (DeviceManager deviceManager = DeviceManager.Create(description))
                {
                    deviceManager.Reset();
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                ShowError(e.Message, true);
            }
        }

        private void CheckDevice(object param)
        {
            // Sets the progress units for one FCB: 480 for the image when images are enabled, 15
            // and 15 for the two brightness reads, 1 for the algorithm output, 2 for the board
            // parameters and 30 for position and width. That totals 543 with the image and 63
            // without it.
            int fcbProgress = (Settings.Default.LoadImageRequired ? 480 : 0) + 15 + 15 + 1 + 2 + 30;

            ShowMessage(stringProvider.LoadProductInfo);

            try
            {
                // When LoadConstantly is set, the whole read, publish and sleep cycle repeats
                // until an exception or an abort ends it. Otherwise it runs once.
                do
                {
                    ProductInformation information;
                    using (DeviceManager deviceManager = DeviceManager.Create(param as DeviceDescription))
                    {
                        // The touch screen is switched to working mode for the read, and the
                        // finally block below switches it off again even when a read fails.
                        deviceManager.SetTouchScreenWorkingMode(TouchScreenWorkingMode.Working);
                        try
                        {
                            List<DeviceID> ccbIDCollection = DeviceIDHelper.FilterDeviceID(DeviceUsageType.Ccb, deviceManager.DeviceIDCollection);
                            List<DeviceID> fcbIDCollection = DeviceIDHelper.FilterDeviceID(DeviceUsageType.Fcb, deviceManager.DeviceIDCollection);
                            List<DeviceID> penIDCollection = DeviceIDHelper.FilterDeviceID(DeviceUsageType.Pen, deviceManager.DeviceIDCollection);

                            // The total adds 1 for the serial, 3 per CCB, fcbProgress per FCB and
                            // 10 per pen. For one CCB, two FCBs and one pen with images on, that
                            // is 1 + 3 + 1086 + 10 = 1100, and the increments below add up to
                            // exactly that.
                            int totalProgress = 1 + 3 * ccbIDCollection.Count + fcbProgress * fcbIDCollection.Count + penIDCollection.Count * 10;
                            int currentProgress = 0;
                            List<BoardInformation> boardInformationList = new List<BoardInformation>();
                            ShowMessage(stringProvider.GetProductSN);
                            information = new ProductInformation();
                            information.ProductSN = deviceManager.GetSerialNumber();
                            currentProgress += 1;
                            SetProgress(currentProgress, totalProgress);
                            foreach (DeviceID deviceID in ccbIDCollection)
                            {
                                CcbInformation thisInformation = new CcbInformation();
                                thisInformation.DeviceID = deviceID;
                                ShowMessage(string.Format(stringProvider.Get_X_Information, deviceID));
                                // GetCcbParameters takes no device ID. Only the version is
                                // requested for the specific device.
                                CcbParameters parameters = deviceManager.GetCcbParameters();

                                thisInformation.Version = deviceManager.GetDeviceVersion(deviceID);

                                thisInformation.SN = parameters.BoardSN.ToString();
                                currentProgress += 3;
                                SetProgress(currentProgress, totalProgress);

                                boardInformationList.Add(thisInformation);
                            }

                            foreach (DeviceID deviceID in fcbIDCollection)
                            {
                                // Each FCB captures and processes a single frame before any
                                // per-board reads start in the next loop.
                                deviceManager.CaptureImage(deviceID, CaptureImageMode.SingleFrameCapture, null);
                                deviceManager.ProcessImage(deviceID);
                            }

                            foreach (DeviceID deviceID in fcbIDCollection)
                            {
                                FcbInformation thisInformation = new FcbInformation();
                                thisInformation.DeviceID = deviceID;
                                ShowMessage(string.Format(stringProvider.Get_X_Information, deviceID));

                                thisInformation.Version = deviceManager.GetDeviceVersion(deviceID);

                                {
                                    FcbParameters parameters = deviceManager.GetFcbParameters(deviceID);
                                    thisInformation.SN = parameters.BoardSN.ToString();
                                }

                                {
                                    ushort w = 0;
                                    ushort h = 0;
                                    // Width and height come back through ref arguments that start
                                    // at zero.
                                    deviceManager.GetImageSize(deviceID, ref w, ref h);
                                    thisInformation.ImageSize = new Size(w, h);
                                }
                                // This first helper reads the state, edges, start row and exposure
                                // settings directly into the board record's fields by ref.
                                using (DeviceImageProcessorHelper processor = new DeviceImageProcessorHelper(deviceManager, deviceID))
                                {
                                    processor.DirectCommand.Context.GetState(ref thisInformation.CurrentState);
                                    processor.DirectCommand.Context.GetEdge(ref thisInformation.LeftEdge, ref thisInformation.RightEdge);
                                    processor.DirectCommand.Context.GetStartRow(ref thisInformation.StartRow);
                                    processor.DirectCommand.Setting.GetExposure(ref thisInformation.DefaultExposure);
                                    processor.DirectCommand.Context.GetExposure(ref thisInformation.CurrentExposure);
                                    processor.DirectCommand.Setting.GetAutoExposure(ref thisInformation.IsAutoExposure);
                                    processor.DirectCommand.Setting.GetAutoActivePosition(ref thisInformation.IsAutoActivePosition);
                                }
                                currentProgress += 2;
                                SetProgress(currentProgress, totalProgress);

                                if (Settings.Default.LoadImageRequired)
                                {
                                    byte[] ImageArray = null;
                                    // The callback maps the transfer's cur/max onto the 480-unit
                                    // slice, so halfway through (cur = max / 2) the bar shows
                                    // currentProgress + 240.
                                    deviceManager.GetImage(deviceID, ref ImageArray, (cur, max) => SetProgress(currentProgress + cur * 480 / max, totalProgress));
                                    currentProgress += 480;
                                    SetProgress(currentProgress, totalProgress);
                                    // The image is kept only if it has exactly one byte per pixel,
                                    // for example 640 × 480 = 307200 bytes. Any other length
                                    // stores null.
                                    if (ImageArray.Length == thisInformation.ImageSize.Width * thisInformation.ImageSize.Height)
                                    {
                                        thisInformation.ImageArray = ImageArray;
                                    }
                                    else
                                    {
                                        thisInformation.ImageArray = null;
                                    }
                                }
                                else
                                {
                                    thisInformation.ImageArray = null;
                                }

                                using (DeviceImageProcessorHelper processor = new DeviceImageProcessorHelper(deviceManager, deviceID))
                                {
                                    // Each of the three measurements can fail on its own. When one
                                    // does, its field is set to null, a message names the device,
                                    // and its progress units are still added, so the bar stays in
                                    // step with the total.
                                    try
                                    {
                                        processor.DirectCommand.Context.GetActiveInnerMax(ref thisInformation.ActiveBrightness, (cur, max) => SetProgress(currentProgress + cur * 15 / max, totalProgress));
                                    }
                                    catch
                                    {
                                        thisInformation.ActiveBrightness = null;
                                        ShowMessage(string.Format(stringProvider.Get_X_ActiveInnerMaxFailed, thisInformation.DeviceID));
                                    }
                                    currentProgress += 15;
                                    SetProgress(currentProgress, totalProgress);

                                    try
                                    {
                                        processor.DirectCommand.Context.GetReferenceInnerMax(ref thisInformation.ReferenceBrightness, (cur, max) => SetProgress(currentProgress + cur * 15 / max, totalProgress));
                                    }
                                    catch
                                    {
                                        thisInformation.ReferenceBrightness = null;
                                        ShowMessage(string.Format(stringProvider.Get_X_ReferenceInnerMaxFailed, thisInformation.DeviceID));
                                    }
                                    currentProgress += 15;
                                    SetProgress(currentProgress, totalProgress);

                                    try
                                    {
                                        processor.DirectCommand.Context.GetActivePositionAndWidth(ref thisInformation.ActivePositionAndWidth, (cur, max) => SetProgress(currentProgress + cur * 30 / max, totalProgress));
                                    }
                                    catch
                                    {
                                        thisInformation.ActivePositionAndWidth = null;
                                        ShowMessage(string.Format(stringProvider.Get_X_ActivePositionAndWidthFailed, thisInformation.DeviceID));
                                    }
                                    currentProgress += 30;
                                    SetProgress(currentProgress, totalProgress);

                                    // Unlike the three measurements above, a failure here is not
                                    // caught, and it ends the whole read.
                                    processor.DirectCommand.Context.GetAlgorithmOutput(ref thisInformation.TouchCode);

                                    currentProgress += 1;
                                    SetProgress(currentProgress, totalProgress);
                                }
                                boardInformationList.Add(thisInformation);
                            }

                            foreach (DeviceID deviceID in penIDCollection)
                            {
                                PenInformation thisInformation = new PenInformation();
                                thisInformation.DeviceID = deviceID;
                                ShowMessage(string.Format(stringProvider.Get_X_Information, deviceID));

                                thisInformation.Version = deviceManager.GetDeviceVersion(deviceID);
                                // Pens get no serial number. They are described by their version
                                // and a list of key/value characteristics.
                                thisInformation.SN = null;

                                {
                                    List<PenInformation.CharacteristicsType> characteristics = new List<PenInformation.CharacteristicsType>();
                                    byte characteristicsCount = deviceManager.GetCharacteristicCount(deviceID);
                                    // Characteristics are fetched by byte index from 0 up to the
                                    // reported count. A count of zero leaves an empty array.
                                    for (byte i = 0; i < characteristicsCount; i++)
                                    {
                                        KeyValuePair<string, string> kvp = deviceManager.GetCharacteristic(deviceID, i);
                                        characteristics.Add(new PenInformation.CharacteristicsType() { Key = kvp.Key, Value = kvp.Value });
                                    }
                                    thisInformation.Characteristics = characteristics.ToArray();
                                }
                                currentProgress += 10;
                                SetProgress(currentProgress, totalProgress);
                                boardInformationList.Add(thisInformation);
                            }

                            information.BoardInformation = boardInformationList.ToArray();
                        }
                        finally
                        {
                            deviceManager.SetTouchScreenWorkingMode(TouchScreenWorkingMode.Off);
                        }
                    }

                    // The finished snapshot replaces the shared one in a single locked assignment,
                    // so readers see either the old record or the complete new one.
                    lock (productInformationLock)
                    {
                        productInformation = information;
                    }
                    ShowMessage(stringProvider.LoadProductInfoDone);
                    // Display and auto-save are posted to the UI thread, where the auto-save
                    // control's path is read. This method does not wait for them.
                    BeginInvoke(new MethodInvoker(delegate ()
                    {
                        RefreshInformation();

                        string path = MainAutoSaveControl.Path;
                        // A null path means no auto-save for this read.
                        if (path == null)
                            return;
                        // The file name is the window title, the serial and a 14-digit timestamp
                        // down to the second, with the save dialog's xml extension. Repeated reads
                        // of one product therefore land in separate files.
                        string filename = Path.Combine(path, string.Format("{0}_{1}_{2}.{3}", Text, productInformation.ProductSN, DateTime.Now.ToString("yyyyMMddHHmmss"), saveFileDialog.DefaultExt));
                        try
                        {
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            // Serialization runs under the lock, so a following read cannot swap
                            // the snapshot in the middle of the write.
                            lock (productInformationLock)
                            {
                                XmlSerializeHelper.SaveToFile(productInformation, filename);
                            }
                            ShowMessage(string.Format(stringProvider.AutoSaveSuccessed_X_, filename));
                        }
                        catch
                        {
                            // An auto-save failure is shown as a plain message, not as an error.
                            ShowMessage(string.Format(stringProvider.AutoSaveFailed_X_, filename));
                        }
                    }));
                    // Pauses after every read, 1000 ms by default. The pause also happens when
                    // LoadConstantly is off, which delays the end of a single read.
                    Thread.Sleep(Settings.Default.LoadDoneSleep_ms);
                } while (Settings.Default.LoadConstantly);
            }
            catch (ThreadAbortException)
            {
                // An abort ends the loop with an abort message instead of an error.
                ShowMessage(stringProvider.AbortLoading);
            }
            catch (Exception e)
            {
                ShowError(e.Message, true);
            }
        }

        /// <summary>
        /// The check control asks the form to grow or shrink by a pixel delta. For example, -20
        /// makes the window 20 pixels narrower.
        /// </summary>
        private void MainProductCheckControl_AskWidthChange(int delta)
        {
            Width += delta;
        }

        /// <summary>
        /// Applies the check control's requested change to the form's height in the same way as
        /// width.
        /// </summary>
        private void MainProductCheckControl_AskHeightChange(int delta)
        {
            Height += delta;
        }
    }
}
