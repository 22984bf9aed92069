/*
 * View model for an icon picker dialog. It exposes a fixed collection of one-character glyph
 * strings for binding, and SaveCommand stores the chosen string in Result and closes the dialog.
 * Result is created in the constructor, so it is never null, and ResultContent stays unset until a
 * choice is saved.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace eVideo.UserControl.Dialogs.Controls
{
    using Dialog = EControl.Controls.Dialog;
    public class VM : ObservableRecipient, IDialogGetResultViewModel<string>
    {
        public VM()
        {
            this.Result = new DialogResult<string>();
            // Each string is used unchanged both as the displayed item and as the saved result, so
            // editing this list changes what the dialog can return.
            this.IconFontCollection = new ObservableCollection<string>() { "\uE605", "\uE653", "\uE619", "\uE895", "\uE655", "\uE67D", "\uE8E6", "\uE606", "\uE616", "\uE609", "\uE60C", "\uE630", "\uEEC0", "\uEEC2", "\uE62A", "\uE631", "\uE60D", "\uE63F", "\uE62F", "\uE617", "\uE87B", "\uE643", "\uE8DD", "\uE62C", "\uE6B2", "\uE638", "\uE824", "\uE656", "\uE632", "\uE701", "\uE620", "\uE672", "\uE75B", "\uE6CD", "\uE8AB", "\uE64A", "\uE7FD", "\uE63E", "\uE639", "\uE649", "\uE6CF", "\uE704", "\uE613", "\uE6C7", "\uE648", "\uE65E", "\uE8C1", "\uE63A", "\uE8DB", "\uE86D", "\uE86E", "\uE86F", "\uE870", "\uE871", "\uE872", "\uE636", "\uE621", "\uE60E", "\uE6B0", "\uE6A1", "\uE70A", "\uE7BD", "\uE603", "\uE64B", "\uE87D", "\uE62B", "\uE6BC", "\uE6EE", "\uE633", "\uE634", "\uE68F", "\uE8B9", "\uE754", "\uE756", "\uE757", "\uE75D", "\uE753", "\uE74E", "\uE74F", "\uE694", "\uE7A3", "\uE68C", "\uEB65", "\uEB95", "\uE6A5", "\uE681", "\uE6B5", "\uE618", "\uE624", "\uE650", "\uE716", "\uE717", "\uE718", "\uE719", "\uE7CD", "\uE7C5", "\uE72E", "\uE72F", "\uE707", "\uE708", "\uE70B", "\uE70C", "\uE70E", "\uE722", "\uE723", "\uE725", "\uE844", "\uE845", "\uE87E", "\uE87F", "\uE880", "\uE6FD" };
        }
        /// <summary>
        /// Assigning a new collection raises change notification, so a bound list rebinds to the
        /// replacement.
        /// </summary>
        public ObservableCollection<string> IconFontCollection
        {
            get { return _FontCollection; }
            set { _FontCollection = value; OnPropertyChanged("IconFontCollection"); }
        }

        public DialogResult<string> Result { get; set; }
        public Dialog Dialog { get; set; }

        /// <summary>
        /// Each property read builds a new command. The parameter is saved without any check, so a
        /// null parameter is stored as null with IsSave true. Dialog must be assigned before this
        /// runs, because Close is called on it directly.
        /// </summary>
        public ICommand SaveCommand => new Lazy<RelayCommand<string>>(() =>
        {
            return new RelayCommand<string>(delegate (string icon)
            {
                this.Result.IsSave = true;
                this.Result.ResultContent = icon;
                Dialog.Close();
            });
        }).Value;
        private ObservableCollection<string> _FontCollection;
    }
}
