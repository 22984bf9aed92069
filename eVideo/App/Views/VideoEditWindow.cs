using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using MessageBox = HandyControl.Controls.MessageBox;

namespace App.Views
{
    public sealed class VideoEditWindow : HandyControl.Controls.Window, IComponentConnector
    {
        public VideoEditWindow(EditMode editMode, Video video, VideoDBType videoType)
        {
            this.InitializeComponent();
            this.dialogToken = TokenFactory.qj();
            HandyControl.Controls.Dialog.SetToken(this, this.dialogToken);
            this.EditMode = editMode;
            video.VideoType = videoType;
            base.DataContext = this.ViewModel =
                new VideoEditViewModel(video, this.dialogToken);
            if (SystemParameters.PrimaryScreenHeight <= base.Height * 0.9)
            {
                base.Height = base.MinHeight;
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            switch (this.EditMode)
            {
                case EditMode.Add:
                    switch (this.ViewModel.CurrentVideo.VideoType)
                    {
                        case VideoDBType.Movie:
                        case VideoDBType.TVShow:
                            base.Title = this.ViewModel.CurrentVideo.VideoType ==
                                VideoDBType.Movie
                                ? ResourceStrings.pj(-1785798032)
                                : ResourceStrings.pj(-1785798047);
                            if (VideoValidator.ajs(this.ViewModel.CurrentVideo, false))
                            {
                                VideoService.rd(this.ViewModel.CurrentVideo, default(DeleteOption));
                            }
                            else
                            {
                                this.ViewModel.GetFileTitleCommand.Execute(null);
                            }

                            break;
                        case VideoDBType.URLMovie:
                            base.Title = ResourceStrings.pj(-1785798141);
                            break;
                        case VideoDBType.URLTVShow:
                            base.Title = ResourceStrings.pj(-1785798122);
                            this.ViewModel.CurrentVideo.Path = ImagePathResolver.qf();
                            break;
                    }

                    break;
                case EditMode.Edit:
                    base.Title = ResourceStrings.pj(-1785820245) + this.ViewModel.CurrentVideo.Name +
                                 ResourceStrings.pj(-1785798107);
                    if (this.ViewModel.CurrentVideo.VideoType ==
                        VideoDBType.URLTVShow)
                    {
                        this.ViewModel.CurrentVideo.Path =
                            ImagePathResolver.pr((int)this.ViewModel.CurrentVideo.ID);
                    }

                    this.ViewModel.IsEditModel = true;
                    break;
            }

            this.DetailsButton.Visibility = this.ViewModel.CurrentVideo.VideoType ==
                                            VideoDBType.Movie
                ? Visibility.Visible
                : Visibility.Collapsed;
            switch (this.ViewModel.CurrentVideo.VideoType)
            {
                case VideoDBType.Movie:
                case VideoDBType.TVShow:
                    this.SelectFileButton.Content = this.ViewModel.CurrentVideo.VideoType ==
                                                    VideoDBType.TVShow
                        ? ResourceStrings.pj(-1785797687)
                        : ResourceStrings.pj(-1785798086);
                    this.FileBorder.Visibility = Visibility.Collapsed;
                    this.SelectFolderButton.Visibility = Visibility.Collapsed;
                    return;
                case VideoDBType.URLMovie:
                case VideoDBType.URLTVShow:
                    this.SelectFileButton.Visibility = Visibility.Collapsed;
                    this.ImportButton.Visibility = Visibility.Collapsed;
                    this.DeleteFilesCheckBox.Visibility = Visibility.Collapsed;
                    this.FileBorder.Visibility = Visibility.Visible;
                    this.SelectFolderButton.Visibility = Visibility.Collapsed;
                    if (this.ViewModel.CurrentVideo.VideoType ==
                        VideoDBType.URLTVShow)
                    {
                        this.PathActionButton.Visibility = Visibility.Collapsed;
                        this.PathTextBox.Visibility = Visibility.Collapsed;
                        this.SelectFolderButton.Visibility = Visibility.Visible;
                    }

                    return;
                default:
                    return;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            WindowManager.bnx();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            this.Save();
        }

        public void Save()
        {
            if (string.IsNullOrWhiteSpace(this.ViewModel.CurrentVideo.Name))
            {
                MessageBox.Show(ResourceStrings.pj(-1785797668), null, MessageBoxButton.OK,
                    MessageBoxImage.None, MessageBoxResult.None);
                return;
            }

            this.ViewModel.CurrentVideo.Path = this.ViewModel.CurrentVideo.Path?.Trim();
            switch (this.ViewModel.CurrentVideo.VideoType)
            {
                case VideoDBType.Movie:
                    if (!File.Exists(this.ViewModel.CurrentVideo.Path))
                    {
                        MessageBox.Error(ResourceStrings.pj(-1785797639), null);
                        return;
                    }

                    break;
                case VideoDBType.TVShow:
                    if (!Directory.Exists(this.ViewModel.CurrentVideo.Path))
                    {
                        MessageBox.Error(ResourceStrings.pj(-1785797722), null);
                        return;
                    }

                    break;
                case VideoDBType.URLMovie:
                    if (StringHelper.nd(this.ViewModel.CurrentVideo.Path))
                    {
                        MessageBox.Error(ResourceStrings.pj(-1785797801), null);
                        return;
                    }

                    break;
                case VideoDBType.URLTVShow:
                    if (!File.Exists(this.ViewModel.CurrentVideo.Path))
                    {
                        MessageBox.Error(ResourceStrings.pj(-1785797784), null);
                        return;
                    }

                    break;
            }

            switch (this.ViewModel.CurrentVideo.VideoType)
            {
                case VideoDBType.Movie:
                case VideoDBType.TVShow:
                case VideoDBType.URLMovie:
                {
                    if (this.EditMode == EditMode.Add)
                    {
                        bool isExists = AppContext.GetDatabase().SugarClient.Queryable<Video>()
                            .Where(v => v.Path == this.ViewModel.CurrentVideo.Path)
                            .Any();
                        if (isExists && MessageBox.Ask(
                                ResourceStrings.pj(-1785797887) +
                                this.ViewModel.CurrentVideo.Path,
                                null) != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }

                    break;
                }
                case VideoDBType.URLTVShow:
                {
                    if (this.EditMode == EditMode.Add)
                    {
                        bool isExists = AppContext.GetDatabase().SugarClient.Queryable<Video>()
                            .Where(v => v.Name == this.ViewModel.CurrentVideo.Name)
                            .Any();
                        if (isExists && MessageBox.Ask(
                                ResourceStrings.pj(-1785797828) +
                                this.ViewModel.CurrentVideo.Name,
                                null) != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }

                    break;
                }
            }

            switch (this.ViewModel.CurrentVideo.VideoType)
            {
                case VideoDBType.Movie:
                case VideoDBType.TVShow:
                    VideoService.rd(
                        this.ViewModel.CurrentVideo);
                    break;
            }

            this.ViewModel.CurrentVideo.Age =
                this.ViewModel.ComboBoxAgeList[this.ViewModel.AgeSelectIndex];
            this.ViewModel.CurrentVideo.ABCDE =
                this.ViewModel.ComboBoxABCDEList[this.ViewModel.ABCDESelectIndex];
            string image = this.ViewModel.CurrentVideo.Image;
            if (this.EditMode == EditMode.Add)
            {
                this.ViewModel.CurrentVideo
                    = AppContext.GetDatabase().SugarClient.Insertable(this.ViewModel.CurrentVideo)
                        .ExecuteReturnEntity();
                if (this.ViewModel.CurrentVideo.VideoType ==
                    VideoDBType.URLTVShow)
                {
                    try
                    {
                        string text = ImagePathResolver.pr((int)this.ViewModel.CurrentVideo.ID);
                        File.Copy(this.ViewModel.CurrentVideo.Path, text, true);
                        this.ViewModel.CurrentVideo.Path = text;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Error(ResourceStrings.pj(-1785797381) + ex.Message,
                            null);
                    }
                }
            }
            else
            {
                AppContext.GetDatabase().SugarClient.Updateable(this.ViewModel.CurrentVideo)
                    .ExecuteCommand();
            }

            if (!string.IsNullOrWhiteSpace(this.ViewModel.CurrentVideo.Image))
            {
                try
                {
                    string text2 = ImagePathResolver.pq((int)this.ViewModel.CurrentVideo.ID);
                    if (text2 != image)
                    {
                        ImageFileManager.agc(image, text2, true);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            if (!StringHelper.nd(this.ViewModel.CurrentVideo.GroupName))
            {
                string groupName = this.ViewModel.CurrentVideo.GroupName.Trim();
                if (!AppContext.GetDatabase().SugarClient.Queryable<Series>()
                        .Where(s => s.Name == groupName).Any())
                {
                    AppContext.GetDatabase().SugarClient.Insertable(new Series
                    {
                        Name = groupName, Include = groupName
                    }).ExecuteCommand();
                }
            }
            else
            {
                this.ViewModel.CurrentVideo.GroupName = null;
            }

            this.EditMode = EditMode.Saved;
            base.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel.CurrentVideo.Delete(this.EditMode != EditMode.Add,
                    this.DeleteFilesCheckBox.IsChecked == true))
            {
                this.EditMode = EditMode.Deleted;
                base.Close();
            }
        }

        private void GroupListButton_Click(object sender, RoutedEventArgs e)
        {
            ((ComboBox)this.GroupComboBox).IsDropDownOpen = false;
            ObservableCollection<string> seriesAll
                = AppContext.GetDatabase().qv(this.ViewModel.CurrentVideo.GroupName, true);
            if (seriesAll != null)
            {
                this.ViewModel.SeriesList = seriesAll;
            }

            if (this.ViewModel.SeriesList.Count > 0)
            {
                ((ComboBox)this.GroupComboBox).IsDropDownOpen = true;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator
                = new Uri(ResourceStrings.pj(-1785797482), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.FileBorder = (Border)target;
                    return;
                case 2:
                    this.PathTextBox = (TextBox)target;
                    return;
                case 3:
                    this.SelectFileButton = (Button)target;
                    return;
                case 4:
                    this.SelectFolderButton = (Button)target;
                    return;
                case 5:
                    this.PathActionButton = (Button)target;
                    return;
                case 6:
                    this.GroupComboBox = (HandyControl.Controls.ComboBox)target;
                    return;
                case 7:
                    ((Button)target).Click += this.GroupListButton_Click;
                    return;
                case 8:
                    this.ImportButton = (Button)target;
                    return;
                case 9:
                    this.DetailsButton = (Button)target;
                    return;
                case 10:
                    this.OptionsPanel = (HandyControl.Controls.SimpleStackPanel)target;
                    return;
                case 11:
                    this.DeleteButton = (Button)target;
                    this.DeleteButton.Click +=
                        this.DeleteButton_Click;
                    return;
                case 12:
                    this.DeleteFilesCheckBox = (CheckBox)target;
                    return;
                case 13:
                    this.StatusTag = (HandyControl.Controls.Tag)target;
                    return;
                case 14:
                    this.SaveButton = (Button)target;
                    this.SaveButton.Click +=
                        this.SaveButton_Click;
                    return;
                case 15:
                    this.CancelButton = (Button)target;
                    this.CancelButton.Click +=
                        this.CancelButton_Click;
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        internal VideoEditViewModel ViewModel;

        internal EditMode EditMode;

        internal Border FileBorder;

        internal TextBox PathTextBox;

        internal Button SelectFileButton;

        internal Button SelectFolderButton;

        internal Button PathActionButton;

        internal HandyControl.Controls.ComboBox GroupComboBox;

        internal Button ImportButton;

        internal Button DetailsButton;

        internal HandyControl.Controls.SimpleStackPanel OptionsPanel;

        internal Button DeleteButton;

        internal CheckBox DeleteFilesCheckBox;

        internal HandyControl.Controls.Tag StatusTag;

        internal Button SaveButton;

        internal Button CancelButton;

        private bool contentLoaded;

        private string dialogToken = string.Empty;
    }
}
