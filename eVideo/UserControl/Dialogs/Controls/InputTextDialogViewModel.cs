/*
 * View model for a single-line or multi-line text input dialog that keeps its answer in Result.
 * The constructor presets Result.ResultContent to the default text, so a cancelled dialog still
 * holds that default without IsSave being set. SaveCommand overwrites the content only for
 * non-blank input.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using HandyControl.Controls;
using System.Windows.Input;

namespace eVideo.UserControl.Dialogs.Controls
{
    using Dialog = EControl.Controls.Dialog;
    public class InputTextDialogViewModel : IDialogGetResultViewModel<string>
    {
        /// <summary>
        /// Title gets a "请输入" prefix and a "：" suffix unless it already starts with "请输入"; for
        /// example, "名称" becomes "请输入名称：". A null titleName throws on StartsWith. A multi-line
        /// dialog lets the text box grow to 999 instead of 35.
        /// </summary>
        public InputTextDialogViewModel(bool isMulit, string titleName = "标题", string defaultText = "")
        {
            this.TextBoxMaxHeight = isMulit ? 999 : 35;
            this.Title = titleName.StartsWith("请输入") ? titleName : "请输入" + titleName + "：";
            this.Result = new DialogResult<string>();
            this.Result.ResultContent = defaultText;
            this.IsMulit = isMulit;
        }

        public bool IsMulit { get; set; }
        public DialogResult<string> Result { get; set; }
        public string Title { get; set; }
        public double TextBoxMaxHeight { get; set; } = 35.0;
        public Dialog Dialog { get; set; }

        /// <summary>
        /// Each read of this property builds a fresh command. Blank or whitespace input shows an
        /// error message built from Title and leaves the dialog open. Dialog must be set before a
        /// valid save, because Close is called on it without a null check.
        /// </summary>
        public ICommand SaveCommand => new Lazy<RelayCommand<string>>(() =>
        {
            return new RelayCommand<string>(delegate (string str)
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    MessageBox.Error($"{this.Title}不能为空！");
                    return;
                }
                this.Result.IsSave = true;
                this.Result.ResultContent = str;
                Dialog.Close();
            });
        }).Value;
    }
}
