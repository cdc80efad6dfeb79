namespace Tekla.Reviewer.Primitives.IfcParser
{
    using System;


    /// <summary>
    /// Abstract class for IFC file header item
    /// </summary>
    public abstract class HeaderGroupData
    {
        /// <summary>
        /// Construct
        /// </summary>
        protected HeaderGroupData()
        {
        }
    }

    /// <summary>
    /// Class for IFC file header list begin marker
    /// </summary>
    public class HeaderGroupDataBeginList : HeaderGroupData
    {
        /// <summary>
        /// Construct
        /// </summary>
        public HeaderGroupDataBeginList()
            : base()
        {
        }
    }

    /// <summary>
    /// Class for IFC file header list end marker
    /// </summary>
    public class HeaderGroupDataEndList : HeaderGroupData
    {
        /// <summary>
        /// Construct
        /// </summary>
        public HeaderGroupDataEndList()
            : base()
        {
        }
    }

    /// <summary>
    /// Class for IFC file header string value
    /// </summary>
    public class HeaderGroupDataString : HeaderGroupData
    {
        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="text">String value</param>
        public HeaderGroupDataString(string text)
            : base()
        {
            // The value is stored exactly as passed, with no null check, trimming or unescaping,
            // and cannot change after construction because the setter is private. The begin and
            // end list markers carry no data, so this is the only header item here that holds a
            // value.
            this.Text = text;
        }

        /// <summary>
        /// Returns the string value
        /// </summary>
        public string Text { get; private set; }
    }
}
