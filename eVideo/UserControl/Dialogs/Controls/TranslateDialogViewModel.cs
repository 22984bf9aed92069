/*
 * View model for a translation dialog. TranslateCommand sends OriginalText to the Baidu translate
 * API on a worker thread while a loading dialog is shown, then stores the reply in TranslatedText.
 * SaveCommand copies a non-blank translation into Result and closes the dialog. Result starts out
 * holding the original text, so closing without saving still yields that text without IsSave being
 * set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using eVideo.Tools.Extension;
using HandyControl.Controls;
using System.Windows.Input;

namespace eVideo.UserControl.Dialogs.Controls
{
    using Dialog = EControl.Controls.Dialog;
    public class TranslateDialogViewModel : ObservableRecipient, IDialogGetResultViewModel<string>
    {
        public TranslateDialogViewModel(string originalStrValue)
        {
            this.Result = new DialogResult<string>();
            this.Result.ResultContent = originalStrValue;
            this.OriginalText = originalStrValue;
        }

        public DialogResult<string> Result { get; set; }

        /// <summary>
        /// A blank translation keeps the dialog open. Dialog must be set before a valid save,
        /// because Close is called on it without a null check.
        /// </summary>
        public ICommand SaveCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                if (string.IsNullOrWhiteSpace(TranslatedText))
                {
                    MessageBox.Info("未发现任何翻译内容！");
                    return;
                }
                this.Result.IsSave = true;
                this.Result.ResultContent = TranslatedText;
                Dialog.Close();
            });
        }).Value;
        public Dialog Dialog { get; set; }
        public string OriginalText
        {
            get { return _OriginalText; }
            set { _OriginalText = value; OnPropertyChanged("OriginalText"); }
        }
        public string TranslatedText
        {
            get { return _TranslatedText; }
            set { _TranslatedText = value; OnPropertyChanged("TranslatedText"); }
        }

        public ICommand TranslateCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(async () =>
            {
                if (string.IsNullOrWhiteSpace(OriginalText))
                {
                    MessageBox.Info("请输入需要翻译的内容，不超过2000字！");
                    return;
                }
                // The loading dialog is shown through Dialog.Show with this dialog as the first
                // argument. It is closed after the await, and because errors are caught inside the
                // task, that close is always reached.
                Dialog dialog = Dialog.Show(Dialog, new LoadingCircleWithTitleDialog());
                await Task.Run(() =>
                {
                    try
                    {
                        // Line breaks are sent as the two characters backslash and n and restored
                        // in the reply. "\r" and "\n" are replaced separately, so "a\r\nb" is sent
                        // as "a\\n\\nb" and its escapes come back as two line feeds. Only the
                        // first trans_result entry is used. TranslatedText is assigned on the
                        // worker thread.
                        this.TranslatedText = BaiDuApi.TranslateApi.Translate(OriginalText.Replace("\n", "\\n").Replace("\r", "\\n")).trans_result[0].dst.Replace("\\n", "\n");
                    }
                    catch (Exception ex)
                    {
                        // The error box is shown on the UI thread through the dispatcher because
                        // this catch runs on the worker thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Error($"翻译失败！\n{ex.GetAllMessages()}");
                        });
                    }
                });

                dialog.Close();
            });
        }).Value;
        private string _OriginalText;
        private string _TranslatedText;
    }
}
