/*
 * Dialog for adding or editing one person. The view model is created from the person, the mode and
 * this window before the mode switch runs, because the edit title reads the name from the view
 * model's current person. Add mode also hides the delete panel.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using eVideo.Tools;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    public partial class PersonAddOrEditWindow : HandyControl.Controls.Window
    {
        public PersonAddOrEditViewModel VM { get; set; }
        public PersonAddOrEditWindow(EditMode mode,Person person)
        {
            InitializeComponent();

            // Window size settings are registered right after the XAML is loaded and before the
            // view model exists.
            GlobalData.RegisterWindowSizeConfig(this);
            DataContext = VM = new PersonAddOrEditViewModel(person , mode, this);
            switch (mode)
            {
                case EditMode.Add:
                    Title = "添加人员信息";
                    UIDeletePanel.Visibility = Visibility.Collapsed;
                    break;
                case EditMode.Edit:
                    Title = "编辑 " + VM.CurrentPerson.Name + " 信息";
                    VM.EditMode = EditMode.Edit;
                    break;
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

        }

        protected override void OnClosing(CancelEventArgs e)
        {

        }

    }
}
