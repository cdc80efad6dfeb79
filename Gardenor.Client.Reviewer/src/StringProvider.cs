/*
 * Keeps a set of user-facing texts on a designer component so that a form can translate them per
 * culture. Every property is an auto-property marked Localizable, which makes the Windows Forms
 * designer save its value in the host's resource file and reload the culture-specific value at
 * runtime. The class does no formatting or lookup itself. It only stores the strings. A property
 * stays null until designer code or a caller assigns it.
 */
using System.ComponentModel;

namespace Gardenor.Client.Reviewer
{
    public class StringProvider : Component
    {
        public StringProvider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container lets the owner dispose this component along with the
        /// owner's other components. A null container fails at the Add call, before
        /// InitializeComponent runs.
        /// </summary>
        public StringProvider(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// With Localizable(true), the designer writes this value per culture instead of as a
        /// literal in code. The same applies to each property below.
        /// </summary>
        [Localizable(true)]
        public string AbortConverting
        {
            get;
            set;
        }

        [Localizable(true)]
        public string AbortLoading
        {
            get;
            set;
        }

        [Localizable(true)]
        public string AutoSaveFailed_X_
        {
            get;
            set;
        }
        [Localizable(true)]
        public string AutoSaveSuccessed_X_
        {
            get;
            set;
        }

        [Localizable(true)]
        public string ConvertDone
        {
            get;
            set;
        }
        [Localizable(true)]
        public string Converting_X_
        {
            get;
            set;
        }

        [Localizable(true)]
        public string DeviceRefreshed
        {
            get;
            set;
        }

        [Localizable(true)]
        public string FailedToLoadFile
        {
            get;
            set;
        }
        [Localizable(true)]
        public string FailedToSaveFile
        {
            get;
            set;
        }

        [Localizable(true)]
        public string Get_X_Information
        {
            get;
            set;
        }
        [Localizable(true)]
        public string Get_X_ActiveInnerMaxFailed
        {
            get;
            set;
        }
        [Localizable(true)]
        public string Get_X_ReferenceInnerMaxFailed
        {
            get;
            set;
        }
        [Localizable(true)]
        public string Get_X_ActivePositionAndWidthFailed
        {
            get;
            set;
        }
        [Localizable(true)]
        public string GetProductSN
        {
            get;
            set;
        }

        [Localizable(true)]
        public string LoadFrom_X_
        {
            get;
            set;
        }

        [Localizable(true)]
        public string LoadProductInfo
        {
            get;
            set;
        }
        [Localizable(true)]
        public string LoadProductInfoDone
        {
            get;
            set;
        }

        [Localizable(true)]
        public string LoadThreadName
        {
            get;
            set;
        }

        [Localizable(true)]
        public string NoDataToSave
        {
            get;
            set;
        }

        [Localizable(true)]
        public string Ready
        {
            get;
            set;
        }
        [Localizable(true)]
        public string RestartDevice_X_
        {
            get;
            set;
        }

        [Localizable(true)]
        public string SaveTo_X_
        {
            get;
            set;
        }

        /// <summary>
        /// Both constructors create components through InitializeComponent, so it is normally
        /// non-null here. It is disposed only on an explicit Dispose call and not on the finalizer
        /// path, where disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both constructors call this, so the components container exists before Dispose can run.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        private System.ComponentModel.IContainer components;
    }
}
