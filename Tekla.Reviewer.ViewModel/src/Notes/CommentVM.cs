using System;
using System.Windows.Input;
using Tekla.BIM.Toolkit;
using Tekla.WPF.Commands;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// The comment being written on a note: saving hands its text to the note, cancelling
    /// clears it.
    /// </summary>
    public sealed class CommentVM : BindingSource
    {
        private string text = string.Empty;

        public CommentVM(Action<string> save)
        {
            SaveCommand = new RelayCommand(o => { save(Text); Text = string.Empty; }, o => HasText);
            CancelCommand = new RelayCommand(o => Text = string.Empty, o => HasText);
        }

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public bool HasText
        {
            get { return !string.IsNullOrWhiteSpace(text); }
        }

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; RaisePropertyChanged("Text", "HasText"); }
        }
    }
}
