/*
 * Holds the values entered in a Video edit dialog and turns them into a SqlSugar update. The
 * dialog fills EditModelVideo and the three flags. SaveCommand then stores this instance in
 * Result, marks it saved and closes Dialog. GetUpdateable builds an update of EditModelVideo that
 * writes only the fields the user actually set, judged by the flags and by sentinel values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using eVideo.Data;
using eVideo.Server;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using SqlSugar;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace eVideo.UserControl;

public class WhereSetVideoViewModel : ObservableObject, IDialogGetResultViewModel<WhereSetVideoViewModel>
{
    private Video _EditModelVideo;

    public WhereSetVideoViewModel()
    {

        // Starting Age at this marker keeps the Age column out of the update unless another age is
        // chosen (see GetUpdateable).
        EditModelVideo = new Video() { Age = "不设置" };
    }

    #region 数据


    public Video EditModelVideo { get => _EditModelVideo; set { _EditModelVideo = value; OnPropertyChanged("EditModelVideo"); } }


    #endregion

    #region 设置标记
    public bool IsLove { get; set; }
    public bool IsPrivate { get; set; }
    public bool IsSeen { get; set; }
    #endregion

    #region 对话框结果


    /// <summary>
    /// Starts unsaved, so a dialog closed through CloseCommand reports IsSave as false.
    /// </summary>
    public DialogResult<WhereSetVideoViewModel> Result { get; set; } = new() { IsSave = false };

    /// <summary>
    /// Must be assigned before either command runs, because both call Close on it.
    /// </summary>
    public EControl.Controls.Dialog Dialog { get; set; }

    public IUpdateable<Video> GetUpdateable()
    {

        var u = MainDb.ORM.Updateable<Video>(EditModelVideo);
        // Columns listed here are never written by this update, whatever EditModelVideo holds.
        u.IgnoreColumns(i => new { i.ID, i.Name, i.SubNames, i.Path, i.Pixel, i.VideoType, i.Url, i.TVDB, i.TMDB, i.IMDB, i.DouBan, i.FileSize, i.LastPlayDate, i.LastPlayEpisode, i.TagLine, i.Timer, i.IsFromNFO });
        // Also drops every column whose value on EditModelVideo is null, so unset reference fields
        // are not overwritten with null.
        u.IgnoreColumns(true);
        // The flag decides only whether the column is written; the value written is
        // EditModelVideo.IsLove. IsPrivate and IsSeen work the same way.
        u.IgnoreColumnsIF(!IsLove, i => new { i.IsLove });
        u.IgnoreColumnsIF(!IsPrivate, i => new { i.IsPrivate });
        u.IgnoreColumnsIF(!IsSeen, i => new { i.IsSeen });
        // These sentinels mean "leave unchanged": ABCDE "N", the constructor's Age default, Rating
        // 0, and blank text. For example, Rating 0 with an untouched Age writes neither column.
        u.IgnoreColumnsIF(EditModelVideo.ABCDE == "N", i => new { i.ABCDE });
        u.IgnoreColumnsIF(EditModelVideo.Age == "不设置", i => new { i.Age });
        u.IgnoreColumnsIF(EditModelVideo.Rating == 0, i => new { i.Rating });
        u.IgnoreColumnsIF(EditModelVideo.Year.IsNothing(), i => new { i.Year });
        u.IgnoreColumnsIF(EditModelVideo.GroupName.IsNothing(), i => new { i.GroupName });
        u.IgnoreColumnsIF(EditModelVideo.Text.IsNothing(), i => new { i.Text });

        // Empty lists are skipped, so a list column is replaced only when at least one entry was
        // chosen.
        u.IgnoreColumnsIF(!EditModelVideo.Actors.Any(), i => new { i.Actors });
        u.IgnoreColumnsIF(!EditModelVideo.Writers.Any(), i => new { i.Writers });
        u.IgnoreColumnsIF(!EditModelVideo.Directors.Any(), i => new { i.Directors });
        u.IgnoreColumnsIF(!EditModelVideo.Languages.Any(), i => new { i.Languages });
        u.IgnoreColumnsIF(!EditModelVideo.Genres.Any(), i => new { i.Genres });
        u.IgnoreColumnsIF(!EditModelVideo.Regions.Any(), i => new { i.Regions });

        return u;
    }

    #region 命令

    /// <summary>
    /// Hands this instance back through Result and marks it saved before closing the dialog.
    /// </summary>
    public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {

        Result.ResultContent = this;
        Result.IsSave = true;
        Dialog.Close();
    })).Value;

    public ICommand CloseCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {


        Dialog.Close();
    })).Value;

    #endregion

    #endregion
}
