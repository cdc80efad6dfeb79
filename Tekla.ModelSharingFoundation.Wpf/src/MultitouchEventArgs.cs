using System;
using System.Collections.Generic;
using System.Windows.Input;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Wpf
{
    ///<summary>
    /// Event arguments used in ViewControlDX Multitouch events
    ///</summary>
    public class MultitouchEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MultitouchEventArgs(IEnumerable<MultitouchInput> inputCollection)
        {
            this.InputCollection = inputCollection;
        }

        /// <summary>
        /// Input collection
        /// </summary>
        public IEnumerable<MultitouchInput> InputCollection { get; set; }
    }

    /// <summary>
    /// Multi touch input data
    /// </summary>
    public class MultitouchInput
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MultitouchInput(Int32 id, Vector2 touchPosition, Vector2 touchContactArea, Vector2 viewSize,
            Boolean hasContactArea, Boolean moveFlag, Boolean downFlag, Boolean upFlag, Boolean inRangeFlag,
            Boolean primaryFlag, Boolean noCoaleasceFlag, Boolean palmFlag)
        {
            this.Id = id;
            this.TouchPosition = touchPosition;
            this.TouchContactArea = touchContactArea;
            this.ViewSize = viewSize;
            this.HasContactArea = hasContactArea;
            this.MoveFlag = moveFlag;
            this.DownFlag = downFlag;
            this.UpFlag = upFlag;
            this.InRangeFlag = inRangeFlag;
            this.PrimaryFlag = primaryFlag;
            this.NoCoaleasceFlag = noCoaleasceFlag;
            this.PalmFlag = palmFlag;
        }

        /// <summary>
        /// Get touch point id
        /// </summary>
        public Int32 Id { get; private set; }

        /// <summary>
        /// Touch position relative to view
        /// </summary>
        public Vector2 TouchPosition { get; private set; }
        
        /// <summary>
        /// ContactArea of touch point
        /// </summary>
        public Vector2 TouchContactArea { get; private set; }

        /// <summary>
        /// View dimensions relative to view (should be 1 by 1)
        /// </summary>
        public Vector2 ViewSize { get; private set; }

        /// <summary>
        /// Is ContactArea ok
        /// </summary>
        public Boolean HasContactArea { get; private set; }


        #region Touch Status

        /// <summary>
        /// Does the flag show movement
        /// </summary>
        public Boolean MoveFlag { get; private set; }
        /// <summary>
        /// Does the flag show down action
        /// </summary>
        public Boolean DownFlag { get; private set; }
        /// <summary>
        /// Does the flag show up action
        /// </summary>
        public Boolean UpFlag { get; private set; }
        /// <summary>
        /// Does the flag show inrange action
        /// </summary>
        public Boolean InRangeFlag { get; private set; }
        /// <summary>
        /// Does the flag show primary action
        /// </summary>
        public Boolean PrimaryFlag { get; private set; }
        /// <summary>
        /// Does the flag show nocoaleasce action
        /// </summary>
        public Boolean NoCoaleasceFlag { get; private set; }
        /// <summary>
        /// Does the flag show palm action
        /// </summary>
        public Boolean PalmFlag { get; private set; }
        #endregion


        /// <summary>
        /// string representation
        /// </summary>
        /// <returns>String describing the class variables</returns>
        public override String ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("#");
            sb.Append(this.Id);
            sb.Append(" (");
            sb.Append(this.TouchPosition.X);
            sb.Append(" ");
            sb.Append(this.TouchPosition.Y);
            sb.Append(") ");
            if (this.HasContactArea)
            {
                sb.Append(" Contact Area (");
                sb.Append(this.TouchContactArea.X);
                sb.Append(" ");
                sb.Append(this.TouchContactArea.Y);
                sb.Append(") ");
            }
            if (this.MoveFlag)
            {
                sb.Append(" Move");
            }
            if (this.DownFlag)
            {
                sb.Append(" Down");
            }
            if (this.UpFlag)
            {
                sb.Append(" Up");
            }
            if (this.InRangeFlag)
            {
                sb.Append(" InRange");
            }
            if (this.PrimaryFlag)
            {
                sb.Append(" Primary");
            }
            if (this.NoCoaleasceFlag)
            {
                sb.Append(" NoCoaleasce");
            }
            if (this.PalmFlag)
            {
                sb.Append(" Palm");
            }

            return sb.ToString();
        }
    }
}
