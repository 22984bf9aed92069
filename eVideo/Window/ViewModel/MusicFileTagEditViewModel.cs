/*
 * Backs the music tag editor in two modes chosen by CurrentEditModel: single mode edits one file's
 * ATL Track directly, and batch mode collects values in a TagFile to write to every path in
 * CurrentBatchFiles. LoadFile or BatchEditTag has to run first, since they create the Track or
 * batch model that the commands dereference. Commands change the Track or TagFile and the preview
 * properties (picture, poster bitmap, lyric) but write nothing to disk; only Save writes.
 * Multi-value tags are stored as strings joined with '&'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ATL;
using ATL.AudioData;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.ViewModel;
using HandyControl.Controls;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Window.ViewModel;

public class MusicFileTagEditViewModel : ObservableRecipient
{
    /// <summary>
    /// Single selects the Track path in Save and in the picture commands; any other value takes the
    /// batch path.
    /// </summary>
    public SingleOrMulti CurrentEditModel { get; set; }

    public MusicFileTagEditWindow View { get; set; }

    private Track _CurrentTagFile;
    private TagFile _CurrentBatchTagFileModel;

    private PictureInfo _CurrentTagFilePicture;

    private string _CurrentLyric;

    private BitmapImage _AlbumPoster;

    private FileInfo _CurrentFileInfo;

    public Track CurrentTagFile
    {
        get => _CurrentTagFile;
        set
        {
            _CurrentTagFile = value;
            OnPropertyChanged(nameof(CurrentTagFile));
        }
    }

    public TagFile CurrentBatchTagFileModel
    {
        get => _CurrentBatchTagFileModel;
        set
        {
            _CurrentBatchTagFileModel = value;
            OnPropertyChanged(nameof(CurrentBatchTagFileModel));
        }
    }

    public PictureInfo CurrentTagFilePicture
    {
        get => _CurrentTagFilePicture;
        set
        {
            _CurrentTagFilePicture = value;
            OnPropertyChanged(nameof(CurrentTagFilePicture));
        }
    }

    public string CurrentLyric
    {
        get => _CurrentLyric;
        set
        {
            _CurrentLyric = value;
            OnPropertyChanged(nameof(CurrentLyric));
        }
    }

    public BitmapImage AlbumPoster
    {
        get => _AlbumPoster;
        set
        {
            _AlbumPoster = value;
            OnPropertyChanged(nameof(AlbumPoster));
        }
    }

    public FileInfo CurrentFileInfo
    {
        get => _CurrentFileInfo;
        set
        {
            _CurrentFileInfo = value;
            OnPropertyChanged(nameof(CurrentFileInfo));
        }
    }

    /// <summary>
    /// The paths written by a batch Save, set by BatchEditTag.
    /// </summary>
    public string[] CurrentBatchFiles { get; set; }

    /// <summary>
    /// Reads the file's tags into a new Track. The first embedded picture becomes
    /// CurrentTagFilePicture only when one exists, so a file with none keeps whatever picture was
    /// set before. The lyric text is copied out, and edits stay in CurrentLyric until Save writes
    /// them back.
    /// </summary>
    public void LoadFile(string path)
    {
        CurrentTagFile = new Track(path);
        CurrentFileInfo = new FileInfo(path);
        if (CurrentTagFile.EmbeddedPictures.Any())
            CurrentTagFilePicture = CurrentTagFile.EmbeddedPictures.FirstOrDefault();
        CurrentLyric = CurrentTagFile.Lyrics.UnsynchronizedLyrics;
        AlbumPoster = MediaCenter.MusicCenter.GetMusicFileAlbumPoster(CurrentTagFile);
    }


    /// <summary>
    /// Stores the paths and starts an empty TagFile whose null, empty or zero fields mean leave
    /// that tag unchanged in Save. It does not set CurrentEditModel.
    /// </summary>
    public void BatchEditTag(params string[] filepaths)
    {
        CurrentBatchFiles = filepaths;
        CurrentBatchTagFileModel = new TagFile()
        {
            
        };
    }
    
    public void Save()
    {
        Exception exception = null;
        // Before any file is opened for writing, the player's media is closed and awaited
        // synchronously, and then the thread blocks for 500 ms.
        ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Close().GetAwaiter().GetResult();
        Task.Delay(500).Wait();
        if (CurrentEditModel == SingleOrMulti.Single)
        {
            // Single mode copies the edited lyric back into the Track and saves it; an exception
            // from this save is not caught by this method.
            CurrentTagFile.Lyrics.UnsynchronizedLyrics = CurrentLyric;

            CurrentTagFile.Save();
        }
        else
        {
            // Each path gets its own try, so one failing file does not stop the rest; paths whose
            // file is missing are skipped silently.
            foreach (var path in CurrentBatchFiles)
            {
                try
                {
                    if (!File.Exists(path)) continue;
                    Track tag = new(path);

                    // Only set values overwrite: blank strings, null or empty arrays and Year 0
                    // leave the file's tag as it was. Arrays are joined with '&', so Performers
                    // {"A","B"} becomes Artist "A&B".
                    if (!string.IsNullOrWhiteSpace(CurrentBatchTagFileModel.Album))
                        tag.Album = CurrentBatchTagFileModel.Album;
                    if (CurrentBatchTagFileModel.Performers?.Length > 0)
                        tag.Artist = string.Join('&', CurrentBatchTagFileModel.Performers);
                    if (CurrentBatchTagFileModel.AlbumArtists?.Length > 0)
                        tag.AlbumArtist = string.Join('&', CurrentBatchTagFileModel.AlbumArtists);
                    if (CurrentBatchTagFileModel.Composers?.Length > 0)
                        tag.Composer = string.Join('&', CurrentBatchTagFileModel.Composers);

                    // Year is a uint on the model and is cast to int for the Track.
                    if (CurrentBatchTagFileModel.Year > 0)
                        tag.Year = (int) CurrentBatchTagFileModel.Year;
                    if (CurrentBatchTagFileModel.Genres?.Length > 0)
                        tag.Genre = string.Join('&', CurrentBatchTagFileModel.Genres);

                    if (!string.IsNullOrWhiteSpace(CurrentBatchTagFileModel.Description))
                        tag.Description = CurrentBatchTagFileModel.Description;
                    // The batch picture replaces all of the file's embedded pictures, but only
                    // when its data is longer than three bytes.
                    if (CurrentBatchTagFileModel.Picture?.PictureData is { Length: > 3 })
                    {
                        tag.EmbeddedPictures.Clear();
                        tag.EmbeddedPictures.Add(CurrentBatchTagFileModel.Picture);
                    }

                    tag.Save();
                }
                catch (Exception e)
                {
                    // Only the last failure is kept, and it is reported once after the loop.
                    exception = e;
                }
            }
        }

        if (exception != null)
            MessageBox.Error("保存文件时发现异常，部分文件未保存成功！：\n" + exception.Message);
    }

    /// <summary>
    /// Splits the chosen tag on '&amp;', lets the user edit the parts in a dialog, and joins the
    /// result back; "Rock&amp;Pop" opens as {"Rock","Pop"}. Raising CurrentTagFile afterwards
    /// refreshes bindings that read the Track's properties.
    /// </summary>
    public ICommand EditTypeCommand => new Lazy<RelayCommand<EditTagType>>(() => new RelayCommand<EditTagType>(
        async param =>
        {
            switch (param)
            {
                case EditTagType.MuiscGenres:
                    CurrentTagFile.Genre = string.Join('&',
                        await Dialog.ShowTagEditStringArrDialogAsync(CurrentTagFile.Genre.Split('&'), View, param));
                    break;
                case EditTagType.MusicAlbumArtists:
                    CurrentTagFile.AlbumArtist = string.Join('&',
                        await Dialog.ShowTagEditStringArrDialogAsync(CurrentTagFile.AlbumArtist.Split('&'), View,
                            param));
                    break;
                case EditTagType.MusicArtists:
                    CurrentTagFile.Artist = string.Join('&',
                        await Dialog.ShowTagEditStringArrDialogAsync(CurrentTagFile.Artist.Split('&'), View, param));
                    break;
                case EditTagType.MusicComposers:
                    CurrentTagFile.Composer = string.Join('&',
                        await Dialog.ShowTagEditStringArrDialogAsync(CurrentTagFile.Composer.Split('&'), View, param));
                    break;
            }

            OnPropertyChanged(nameof(CurrentTagFile));
        })).Value;

    /// <summary>
    /// Same dialog flow as EditTypeCommand, but the edited arrays are stored on the batch model as
    /// they are; joining with '&amp;' happens per file in Save.
    /// </summary>
    public ICommand BatchEditTypeCommand => new Lazy<RelayCommand<EditTagType>>(() => new RelayCommand<EditTagType>(
        async param =>
        {
            switch (param)
            {
                case EditTagType.MuiscGenres:
                    CurrentBatchTagFileModel.Genres = await Dialog.ShowTagEditStringArrDialogAsync(
                        CurrentBatchTagFileModel.Genres, View, param);
                    break;
                case EditTagType.MusicAlbumArtists:
                    CurrentBatchTagFileModel.AlbumArtists = await Dialog.ShowTagEditStringArrDialogAsync(
                        CurrentBatchTagFileModel.AlbumArtists, View,
                        param);
                    break;
                case EditTagType.MusicArtists:
                    CurrentBatchTagFileModel.Performers = await Dialog.ShowTagEditStringArrDialogAsync(
                        CurrentBatchTagFileModel.Performers, View, param);
                    break;
                case EditTagType.MusicComposers:
                    CurrentBatchTagFileModel.Composers = await Dialog.ShowTagEditStringArrDialogAsync(
                        CurrentBatchTagFileModel.Composers, View, param);
                    break;
            }

            OnPropertyChanged(nameof(CurrentTagFile));
        })).Value;

    /// <summary>
    /// Reads the chosen image into a generic PictureInfo. Single mode replaces the Track's embedded
    /// pictures at once, while batch mode keeps the picture on the model for Save to apply. Both
    /// update the preview picture and bitmap. Any failure while reading or converting shows one
    /// generic error; if only the bitmap conversion fails, the picture is already attached.
    /// </summary>
    public ICommand SelectPosterByLocalImageCommand => new Lazy<RelayCommand>(() =>
        new RelayCommand(() =>
        {
            if (ImageHelper.SelectLocalImageFile(out var path))
            {
                byte[] bytes;
                try
                {
                    bytes = File.ReadAllBytes(path);
                    var picture = PictureInfo.fromBinaryData(bytes, PictureInfo.PIC_TYPE.Generic, MetaDataIOFactory.TagType.ANY);
                    if (CurrentEditModel == SingleOrMulti.Single)
                    {
                        CurrentTagFile.EmbeddedPictures.Clear();
                        CurrentTagFile.EmbeddedPictures.Add(picture);
                    }
                    else
                    {
                        CurrentBatchTagFileModel.Picture = picture;
                    }

                    CurrentTagFilePicture = picture;
                    AlbumPoster = ImageHelper.ConvertByteToBitmapImage(bytes);
                }
                catch
                {
                    MessageBox.Error("加载图片时发生错误!");
                }
            }
        })
    ).Value;

    public ICommand ClearAlbumPosterCommand => new Lazy<RelayCommand>(() =>
        new RelayCommand(() =>
        {
            // In batch mode clearing only drops the pending picture, so Save leaves the files'
            // existing pictures in place rather than removing them.
            if (CurrentEditModel == SingleOrMulti.Single)
            {
                CurrentTagFile.EmbeddedPictures.Clear();
            }
            else
            {
                CurrentBatchTagFileModel.Picture = default;
            }

            CurrentTagFilePicture = default;
            AlbumPoster = default;
        })
    ).Value;

    public ICommand ClearLrcCommand => new Lazy<RelayCommand>(() =>
        new RelayCommand(() =>
            {
                // Removes the LYRICS additional field and blanks CurrentLyric; in single mode Save
                // then writes the empty string as the unsynchronized lyric.
                CurrentTagFile.AdditionalFields.Remove("LYRICS");
                CurrentLyric = string.Empty;
                OnPropertyChanged(nameof(CurrentTagFile));
            }
        )
    ).Value;

    public ICommand SelectLrcCommand => new Lazy<RelayCommand>(() =>
        new RelayCommand(() =>
            {
                if (DialogHelper.ShowOpenFileDialog(out string path, new []{"lrc"}))
                {
                    try
                    {
                        // The file's text lands only in CurrentLyric and reaches the Track when
                        // Save runs in single mode. Read errors are shown with their message.
                        CurrentLyric = MediaCenter.MusicCenter.ReadLrcFileToString(path);
                        OnPropertyChanged(nameof(CurrentTagFile));
                    }
                    catch (Exception e)
                    {
                        MessageBox.Error(e.Message);
                    }
                }
            }
        )
    ).Value;
}

/// <summary>
/// Holds the batch edit values; every property except Picture raises change notification.
/// </summary>
public class TagFile:ObservableObject
{
    private string _Title;
    private string[] _Performers;
    private string _Album;
    private string[] _AlbumArtists;
    private uint _Year;
    private string[] _Composers;
    private string[] _Genres;
    private string _Description;

    public string Title
    {
        get => _Title;
        set
        {
            _Title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string[] Performers
    {
        get => _Performers;
        set
        {
            _Performers = value;
            OnPropertyChanged(nameof(Performers));
        }
    }

    public PictureInfo Picture { get; set; }

    public string Album
    {
        get => _Album;
        set
        {
            _Album = value;
            OnPropertyChanged(nameof(Album));
        }
    }

    public string[] AlbumArtists
    {
        get => _AlbumArtists;
        set
        {
            _AlbumArtists = value;
            OnPropertyChanged(nameof(AlbumArtists));
        }
    }

    /// <summary>
    /// Zero means no year; Save applies only values above zero.
    /// </summary>
    public uint Year
    {
        get => _Year;
        set
        {
            _Year = value;
            OnPropertyChanged(nameof(Year));
        }
    }

    public string[] Composers
    {
        get => _Composers;
        set
        {
            _Composers = value;
            OnPropertyChanged(nameof(Composers));
        }
    }

    public string[] Genres
    {
        get => _Genres;
        set
        {
            _Genres = value;
            OnPropertyChanged(nameof(Genres));
        }
    }

    public string Description
    {
        get => _Description;
        set
        {
            _Description = value;
            OnPropertyChanged(nameof(Description));
        }
    }
    
}
