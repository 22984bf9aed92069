/*
 * Backs a dialog that adds or edits one CustomFileOpenTypeItem. The window being edited is passed
 * in so that the commands can close it. Save checks the title, the extensions and the program
 * path. If all three pass, it sets IsSave and closes the window. Cancel sets CurrentObject to null
 * and closes. After the window closes, IsSave and CurrentObject hold the outcome.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Model;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using HandyControl.Controls;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window
{
    public class AddOrEditCustomFileOpenTypeWindowVM: ObservableObject
    {
        private System.Windows.Window Window;
        private CustomFileOpenTypeItem _CurrentObject;

        public AddOrEditCustomFileOpenTypeWindowVM(CustomFileOpenTypeItem typeItem, System.Windows.Window window)
        {
            // A null item means adding, so an empty item is created for the form to fill.
            CurrentObject = typeItem == null ? new CustomFileOpenTypeItem() : typeItem;
            Window = window;
           
        }

        /// <summary>
        /// Only SaveCommand sets this, after all of its checks pass, so it stays false on cancel or
        /// when the window is closed some other way.
        /// </summary>
        public bool IsSave { get; set; }

        public CustomFileOpenTypeItem CurrentObject
        {
            get => _CurrentObject;
            set
            {
                _CurrentObject = value;
                OnPropertyChanged(nameof(CurrentObject));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // The checks run in order, and the first one that fails shows its message and
                // returns, so the dialog stays open for correction.
                return new RelayCommand(() =>
                {
                    if (CurrentObject.Title.IsNothing())
                    {
                        MessageBox.Info("标题不能为空！", null);
                        return;
                    }

                    if (!CurrentObject.Extends.Any())
                    {
                        MessageBox.Info("扩展名不能为空！", null);
                        return;
                    }

                    // File.Exists also returns false for a null or empty path, so an unset program
                    // path fails here.
                    if(!File.Exists(CurrentObject.AppPath))
                    {
                        MessageBox.Info("打开方式程序不存在，请设置正确的打开方式！", null);
                        return;
                    }

                    IsSave = true;

                    Window.Close();
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // With CurrentObject null and IsSave still false, a cancel can be told apart
                    // from a save.
                    CurrentObject = null;
                    Window.Close();
                });
            }
        }

        public ICommand SelectExecuteFileCommand
        {
            // A new Lazy is built on every get, so each access still yields a new RelayCommand.
            get => new Lazy<RelayCommand>(() =>
            {
                return new RelayCommand(() =>
                {
                    // The open-file dialog is filtered to exe files, and AppPath changes only when
                    // a file is chosen.
                    if (DialogHelper.ShowOpenFileDialog(out string fileName,new string[]
                    {
                        "exe"
                    }))
                    {
                        CurrentObject.AppPath = fileName;
                        
                    }
                }
                );
            }).Value;
        }
    }
}
