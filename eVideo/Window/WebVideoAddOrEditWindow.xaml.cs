/*
 * Code-behind for a dialog that adds or edits a web video entry through
 * WebVideoAddOrEditViewModel, with the window size registered first. Depending on the mode, the
 * constructor sets the title, hides the delete panel when adding and sets EditMode to Edit when
 * editing. Buttons open and close the batch-add popup, and OnClosing ends by calling the base
 * handler.
 */
using HandyControl.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window;

/// <summary>
/// WebVideoAddOrEditWindow.xaml 的交互逻辑
/// </summary>
public partial class WebVideoAddOrEditWindow
{
    public Window.ViewModel.WebVideoAddOrEditViewModel VM { get; set; }
    public WebVideoAddOrEditWindow(eVideo.Data.Enum.Base.EditMode mode, Server.Models.WebVideo book)
    {
        InitializeComponent();
        Data.GlobalData.RegisterWindowSizeConfig(this);
        DataContext = VM = new(book, mode, this);
        switch (mode)
        {
            case eVideo.Data.Enum.Base.EditMode.Add:
                Title = "添加网络影视";
                // A new entry has nothing to delete, so the delete panel is collapsed.
                UIDeletePanel.Visibility = Visibility.Collapsed;
                break;
            case eVideo.Data.Enum.Base.EditMode.Edit:
                Title = "编辑 " + VM.CurrentWebVideo.Title + " 信息";
                VM.EditMode = eVideo.Data.Enum.Base.EditMode.Edit;
                break;
            default:
                break;
        }
    }
    protected override void OnClosing(CancelEventArgs e)
    {
        switch (VM.EditMode)
        {
            case eVideo.Data.Enum.Base.EditMode.Add:
                break;
            case eVideo.Data.Enum.Base.EditMode.Edit:
                break;
            case eVideo.Data.Enum.Base.EditMode.Save:
                break;
            case eVideo.Data.Enum.Base.EditMode.Delete:
                break;
            default:
                break;
        }
        base.OnClosing(e);
    }

    private void UIBatchAddBtn_Click(object sender, RoutedEventArgs e)
    {
        // Opening the popup shows the batch-add input; UICancalBatAddBtn_Click closes it again.
        UIBatchAddPopup.IsOpen = true;
    }
    private void UICancalBatAddBtn_Click(object sender, RoutedEventArgs e)
    {
        UIBatchAddPopup.IsOpen = false;
    }
}
