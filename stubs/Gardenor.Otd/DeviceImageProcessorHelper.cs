// Stands in for the image processor commands of the Gardenor.Otd SDK (Gardenor.Otd.Client). The
// values are the board's attributes and child elements in the device file.
using System;
using System.Xml.Linq;

namespace Gardenor.Otd.Client
{
    public class DeviceImageProcessorHelper : IDisposable
    {
        public DeviceImageProcessorHelper(DeviceManager manager, DeviceID id)
        {
            XElement board = manager.Board(id);
            DirectCommand = new ProcessorCommand { Context = new ContextCommand(board), Setting = new SettingCommand(board) };
        }

        public ProcessorCommand DirectCommand { get; private set; }

        public void Dispose()
        {
        }
    }

    public class ProcessorCommand
    {
        public ContextCommand Context { get; internal set; }
        public SettingCommand Setting { get; internal set; }
    }

    /// <summary>
    /// Values of the last processed frame.
    /// </summary>
    public class ContextCommand
    {
        private readonly XElement board;

        internal ContextCommand(XElement board)
        {
            this.board = board;
        }

        public void GetState(ref byte state)
        {
            state = byte.Parse(DeviceManager.Value(board, "State"));
        }

        public void GetEdge(ref ushort left, ref ushort right)
        {
            left = ushort.Parse(DeviceManager.Value(board, "LeftEdge"));
            right = ushort.Parse(DeviceManager.Value(board, "RightEdge"));
        }

        public void GetStartRow(ref ushort row)
        {
            row = ushort.Parse(DeviceManager.Value(board, "StartRow"));
        }

        public void GetExposure(ref byte exposure)
        {
            exposure = byte.Parse(DeviceManager.Value(board, "Exposure"));
        }

        public void GetActiveInnerMax(ref byte[] values, ProgressCallback progress)
        {
            values = Read("ActiveInnerMax", progress);
        }

        public void GetReferenceInnerMax(ref byte[] values, ProgressCallback progress)
        {
            values = Read("ReferenceInnerMax", progress);
        }

        public void GetActivePositionAndWidth(ref byte[] values, ProgressCallback progress)
        {
            values = Read("ActivePositionAndWidth", progress);
        }

        public void GetAlgorithmOutput(ref byte[] values)
        {
            values = DeviceManager.Bytes(board, "AlgorithmOutput");
        }

        private byte[] Read(string name, ProgressCallback progress)
        {
            byte[] values = DeviceManager.Bytes(board, name);
            progress?.Invoke(1, 1);
            return values;
        }
    }

    /// <summary>
    /// The board's stored settings.
    /// </summary>
    public class SettingCommand
    {
        private readonly XElement board;

        internal SettingCommand(XElement board)
        {
            this.board = board;
        }

        public void GetExposure(ref byte exposure)
        {
            exposure = byte.Parse(DeviceManager.Value(board, "DefaultExposure"));
        }

        public void GetAutoExposure(ref bool on)
        {
            on = bool.Parse(DeviceManager.Value(board, "AutoExposure"));
        }

        public void GetAutoActivePosition(ref bool on)
        {
            on = bool.Parse(DeviceManager.Value(board, "AutoActivePosition"));
        }
    }
}
