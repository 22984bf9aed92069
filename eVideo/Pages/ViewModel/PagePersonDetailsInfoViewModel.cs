/*
 * Shows one person's details and the videos and albums linked to them. Setting CurrentPerson
 * resolves the person's image and refreshes the love flag; toggling that flag writes only the
 * IsLove column to the database. The edit command opens a modal window on a clone of the person.
 * The constructor builds two paged query helpers that look up videos and albums by the person's
 * name and sub names, and each item is given its poster as it is added. GetAboutContent loads page
 * 1 of each list behind one wait dialog, or hides a section when its config switch is off.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.UserControl;
using eVideo.Window;
using HandyControl.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel;

public class PagePersonDetailsInfoViewModel : ObservableRecipient
{
    public PagePersonDetailsInfoViewModel()
    {
        InitializePageJumpHelper();
    }
    private Person _CurrentPerson;
    public Person CurrentPerson
    {
        get => _CurrentPerson;
        set
        {
            // The image is resolved before the value is stored and announced, and SetLove is
            // announced too because it is read from the new person.
            PersonCenter.SetPersonImageByHeadPack(value);
            _CurrentPerson = value;
            OnPropertyChanged(nameof(CurrentPerson));
            OnPropertyChanged(nameof(SetLove));
        }
    }
    public bool? SetLove
    {
        get => CurrentPerson?.IsLove;
        set
        {
            // Null counts as false; the setter needs a CurrentPerson and updates only the IsLove
            // column.
            CurrentPerson.IsLove = value.GetValueOrDefault();
            //更新对应的数据库字段
            PersonDb.GetUpdateable(CurrentPerson).UpdateColumns(i => new { i.IsLove }).ExecuteCommand();
            OnPropertyChanged(nameof(SetLove));
        }
    }
    public ICommand EditPersonCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            // Editing is refused while the global lock check reports true.
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }
            // The record is looked up again by ID in case it was deleted while this page was
            // showing.
            if (!PersonDb.GetQueryable().Any(item => item.ID == CurrentPerson.ID))
            {
                HandyControl.Controls.MessageBox.Error("信息不存在或已删除！", "错误");
            }
            else
            {
                // The dialog gets a clone, so changes made in it do not touch CurrentPerson
                // directly; it is modal and owned by the main window.
                System.Windows.Window add = new PersonAddOrEditWindow(EditMode.Edit, CurrentPerson.Clone() as Server.Models.Person);
                add.Owner = Application.Current.MainWindow;
                add.ShowDialog();
            }
        });
    }).Value;
    private Visibility _AboutVideoVisibility;
    public Visibility AboutVideoVisibility
    {
        get => _AboutVideoVisibility;
        set { _AboutVideoVisibility = value; OnPropertyChanged(nameof(AboutVideoVisibility)); }
    }
    private Visibility _AboutAlbumVisibility;
    public Visibility AboutAlbumVisibility
    {
        get => _AboutAlbumVisibility;
        set { _AboutAlbumVisibility = value; OnPropertyChanged(nameof(AboutAlbumVisibility)); }
    }
    internal void GetAboutContent()
    {
        eVideo.UserControl.Dialog.ShowWaitDialog(async () =>
        {
            //加载人员相关电影
            if (GlobalData.Config.IsShowPersonAboutVideo)
            {
                if (AboutVideoVisibility != Visibility.Visible)
                {
                    AboutVideoVisibility = Visibility.Visible;
                }
                // The video page is awaited before the album section starts, so the two loads run
                // one after the other inside the same wait dialog.
                await PageJumpHelper.JumpAsync(1);
            }
            else
            {
                AboutVideoVisibility = Visibility.Collapsed;
            }

            //加载人员相关专辑
            if (GlobalData.Config.IsShowPersonAboutAlbum)
            {
                if (AboutAlbumVisibility != Visibility.Visible)
                {
                    AboutAlbumVisibility = Visibility.Visible;
                }
                await PageJumpHelperAlbum.JumpAsync(1);

            }
            else
            {
                AboutAlbumVisibility = Visibility.Collapsed;
            }
        }, Application.Current.MainWindow);
    }
    /// <summary>
    /// These commands reload page 1 through Jump and JumpAlbum, which do nothing while
    /// CurrentPerson is null.
    /// </summary>
    public ICommand GetAboutVideoCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            Jump(1);
        });
    }).Value;
    public ICommand GetAboutAlbumCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            JumpAlbum(1);
        });
    }).Value;
    public SqlSugarJumpHelper<Server.Models.Video> PageJumpHelper { get; set; }
    public SqlSugarJumpHelper<Album> PageJumpHelperAlbum { get; set; }
    public void Jump(int index)
    {
        if (CurrentPerson == null)
        {
            return;
        }
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }
    public void JumpAlbum(int index)
    {
        if (CurrentPerson == null)
        {
            return;
        }
        PageJumpHelperAlbum.JumpShowWaitDialogAsync(index);
    }
    private void InitializePageJumpHelper()
    {
        PageJumpHelper = new SqlSugarJumpHelper<Server.Models.Video>(
              () =>
              {
                  // The query is built at jump time from CurrentPerson's Name and SubNames, and
                  // the page size is read from config through the lambda on each call.
                  return MainDb.GetVideosQueryableByPersonName(CurrentPerson.Name, CurrentPerson.SubNames.ToArray());
              }, () => GlobalData.Config.PersonAboutVideoLoadNumber, Application.Current.MainWindow);
        PageJumpHelper.ContinueWithByJumpingAddItem = new Action<Server.Models.Video>((Server.Models.Video item) =>
        {
            // Each video gets its poster image and view info as it is added to the page.
            item.FetchVideoImage(VideoGetImagePathMode.Poster);
            item.FetchVideoViewItemInfo();
        });

        PageJumpHelperAlbum = new SqlSugarJumpHelper<Album>(
            () =>
            {
                return MusicDb.GetAlbumsQueryableByPersonName(CurrentPerson.Name, CurrentPerson.SubNames.ToArray());
            }, () => GlobalData.Config.PersonAboutAlbumLoadNumber, Application.Current.MainWindow);
        PageJumpHelperAlbum.ContinueWithByJumpingAddItem = new Action<Album>((Album item) =>
        {
            // Each album gets its poster fetched as it is added.
            MusicCenter.FetchAlbumPoster(item);
        });
    }
}
