namespace Tekla.Reviewer.ViewModel.Projects
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The folder dialog of the project list over the Windows Forms folder browser: the title is
    /// shown as its description, and it is owned by the window whose handle is given.
    /// </summary>
    internal sealed class FolderBrowserDialogEx
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog { ShowNewFolderButton = true };

        public string Title
        {
            get { return dialog.Description; }
            set { dialog.Description = value; }
        }

        public string SelectedPath
        {
            get { return dialog.SelectedPath; }
            set { dialog.SelectedPath = value; }
        }

        public Environment.SpecialFolder RootFolder
        {
            get { return dialog.RootFolder; }
            set { dialog.RootFolder = value; }
        }

        /// <summary>
        /// The Windows Forms browser has no edit box of its own and always opens centred on its
        /// owner; these are kept for the callers.
        /// </summary>
        public bool ShowEditbox { get; set; }

        public FormStartPosition StartPosition { get; set; }

        public DialogResult ShowDialog(IntPtr owner)
        {
            return dialog.ShowDialog(new Owner(owner));
        }

        private sealed class Owner : IWin32Window
        {
            public Owner(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
