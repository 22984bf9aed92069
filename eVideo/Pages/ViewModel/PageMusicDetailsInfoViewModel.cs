/*
 * Backs a music details page. Assigning CurrentMusic clears and then finds the album cover and
 * lyric lines for the new track. Sources are tried in turn: the cache files, the track's own tags
 * read through ATL, an .lrc file beside the song or in the configured lyric folders, and finally
 * an online search run under a wait dialog. The track that was shown before is kept as
 * BeforeMusic, so EmbedLrcAndPic can write the cached cover and lyrics into that file's tags and
 * record it in the database. Lyrics are held as LyricItem collections. A single NOFINDLYRIC item
 * marks a failed lookup, which still counts as missing and triggers another download.
 */
using ATL.AudioData;
using ATL;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Data;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.Tools;
using eVideo.UserControl;
using eVideo.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel
{
    public class PageMusicDetailsInfoViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        /// <summary>
        /// Clone of the track that was current before the last assignment. EmbedLrcAndPic works on
        /// this one, so tags are written to the track just left rather than the one now shown.
        /// </summary>
        Music BeforeMusic { get; set; }

        private Music _CurrentMusic;
        public Music CurrentMusic
        {
            get => _CurrentMusic;
            set
            {
                // The clone is taken before overwriting. On the first assignment _CurrentMusic is
                // null, so BeforeMusic becomes null and EmbedLrcAndPic returns early.
                BeforeMusic = _CurrentMusic?.Clone();
                _CurrentMusic = value;
                OnPropertyChanged();

                // The lookup runs synchronously on every assignment, including null, which only
                // clears the cover and lyrics.
                InitMusicInfo();
            }
        }

        private const string NOFINDLYRIC = "未找到相关歌词";
        /// <summary>
        /// Each later source is tried only while its target is still null, so the first source that
        /// yields something wins for that piece.
        /// </summary>
        public void InitMusicInfo()
        {
            // Clearing first keeps the new song from showing the previous song's cover or lyrics,
            // and lets the null checks below mean "not found yet".
            MusicLrcItems = null;
            AlbumConver = null;
            if (CurrentMusic == null)
            {
                return;
            }

            if (AlbumConver == null)
            {
                // Cache entries are keyed by file name without extension, e.g. "D:\Music\Song.mp3"
                // gives the key "Song".
                string filePath = AppPathInfo.GetMusicConverCacheFile(Path.GetFileNameWithoutExtension(CurrentMusic.Path));
                if (File.Exists(filePath))
                {
                    LoadPic(filePath);
                }
            }

            //查找歌词

            string lrcfile = AppPathInfo.GetMusicLrcCacheFile(Path.GetFileNameWithoutExtension(CurrentMusic.Path));

            if (MusicLrcItems == null)
            {
                string lrcStr = MusicCenter.ReadLrcFileToString(lrcfile);
                // isAddNoting is false, so a missing or empty cache file yields null rather than
                // the placeholder, and the later sources still get a try.
                MusicLrcItems = GetLrcToItems(lrcStr, false);
            }

            if (AlbumConver == null || MusicLrcItems == null)
            {
                try
                {
                    // Opening the tags reads the file. Any exception in this block is swallowed by
                    // the empty catch, so the download check below still runs.
                    var track = new ATL.Track(CurrentMusic.Path);
                    if (AlbumConver == null)
                    {
                        AlbumConver = MusicCenter.GetMusicFileAlbumPoster(track);
                    }
                    if (MusicLrcItems == null)
                    {
                        if (!string.IsNullOrWhiteSpace(track.Lyrics.UnsynchronizedLyrics))
                        {
                            MusicLrcItems = GetLrcToItems(track.Lyrics.UnsynchronizedLyrics, false);
                            // When the embedded text converts to no items, it is shown unchanged
                            // as one LyricItem.
                            MusicLrcItems ??= new ObservableCollection<LyricItem>()
                                            {
                                                new ()
                                                {
                                                    LrcString = track.Lyrics.UnsynchronizedLyrics
                                                }
                                            };
                        }
                        else
                        {
                            string musicName = Path.GetFileNameWithoutExtension(CurrentMusic.Path); //歌词与歌曲名一样
                            // E.g. Folder "D:\Music" and file "Song.mp3" give "D:\Music\Song.lrc".
                            string names = CurrentMusic.Folder + @"\" + musicName + ".lrc";

                            if (File.Exists(names))
                            {
                                // Copied into the cache so the next selection of this song finds
                                // it at the cache step.
                                File.Copy(names, lrcfile);
                                string lrc2String = MusicCenter.ReadLrcFileToString(names);
                                MusicLrcItems = GetLrcToItems(lrc2String, false);
                            }
                            else
                            {
                                // Configured lyric folders are searched in list order and the
                                // first match is used. Passing true here turns a file that
                                // converts to nothing into the placeholder.
                                foreach (var item in ViewModelLocator.Instance.PageMusicMainPanel.MusicLrcFolderList)
                                {
                                    names = item.FolderPath + @"\" + musicName + ".lrc";
                                    if (File.Exists(names))
                                    {
                                        File.Copy(names, lrcfile);

                                        string lrc2String = MusicCenter.ReadLrcFileToString(names);
                                        MusicLrcItems = GetLrcToItems(lrc2String, true);
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // The placeholder counts as missing, so a download is attempted for it too.
            if (AlbumConver == null || MusicLrcItems == null || MusicLrcItems?.FirstOrDefault()?.LrcString == NOFINDLYRIC)
            {
                AutoDownLoad();
            }
        }




        private BitmapImage? _AlbumConver;

        public BitmapImage? AlbumConver
        {
            get => _AlbumConver;
            set
            {
                _AlbumConver = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null means no lyrics were found yet. A single NOFINDLYRIC item means a lookup was done
        /// and failed.
        /// </summary>
        private ObservableCollection<LyricItem> _MusicLrcItems;

        public ObservableCollection<LyricItem> MusicLrcItems
        {
            get => _MusicLrcItems;
            set
            {
                _MusicLrcItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while GetLrcToItems runs; each of its return paths sets it back to false.
        /// </summary>
        public bool MusicLrcItemsChangeing { get; set; }

        public PageMusicPlayerViewModel MediaPlayer => ViewModelLocator.Instance.PageMusicPlayer;

        /// <summary>
        /// When true, these force embedding even if the track is already flagged as embedded. The
        /// finally block in EmbedLrcAndPic clears them after each call.
        /// </summary>
        bool ReEmBedPic;
        bool ReEmBedLrc;

        /// <summary>
        /// 嵌入歌词和图片
        /// </summary>
        public void EmbedLrcAndPic()
        {
            // Nothing to do when neither embedding option is enabled.
            if (!GlobalData.Config.IsAutoEmbedMusicPic && !GlobalData.Config.IsAutoEmbedMusicLrc)
            {
                return;
            }
            if (BeforeMusic == null || !File.Exists(BeforeMusic.Path))
            {
                return;
            }

            // Skipped only when both pieces are already flagged as embedded and no re-embed is
            // forced.
            if (!ReEmBedPic && BeforeMusic.IsEmBedPic == true && !ReEmBedLrc && BeforeMusic.IsEmBedLrc == true)
            {
                return;
            }

            try
            {
                var track = new ATL.Track(BeforeMusic.Path);
                if (GlobalData.Config.IsAutoEmbedMusicPic)
                {
                    // The cover is embedded when forced, when the track is flagged as not
                    // embedded, or when the file currently has no pictures.
                    if (ReEmBedPic || BeforeMusic.IsEmBedPic == false || !track.EmbeddedPictures.Any())
                    {
                        try
                        {
                            string picpath = AppPathInfo.GetMusicConverCacheFile(
                                            Path.GetFileNameWithoutExtension(BeforeMusic.Path));
                            if (File.Exists(picpath))
                            {
                                PictureInfo pic = PictureInfo.fromBinaryData(
                                        File.ReadAllBytes(picpath), PictureInfo.PIC_TYPE.Generic);
                                // Clearing first leaves the file with exactly the cached cover as
                                // its only picture.
                                track.EmbeddedPictures.Clear();
                                track.EmbeddedPictures.Add(pic);
                                BeforeMusic.IsEmBedPic = true;
                            }

                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }


                if (GlobalData.Config.IsAutoEmbedMusicLrc)
                {
                    try
                    {
                        // Same rule as the cover: forced, flagged false, or no unsynchronized
                        // lyrics in the tags.
                        if (ReEmBedLrc || BeforeMusic.IsEmBedLrc == false || string.IsNullOrWhiteSpace(track.Lyrics.UnsynchronizedLyrics))
                        {
                            string lrcFile = AppPathInfo.GetMusicLrcCacheFile(
                            Path.GetFileNameWithoutExtension(BeforeMusic.Path));
                            string lrcStr = MusicCenter.ReadLrcFileToString(lrcFile);
                            // An empty cache leaves the tag and the IsEmBedLrc flag unchanged.
                            if (!string.IsNullOrWhiteSpace(lrcStr))
                            {
                                track.Lyrics.UnsynchronizedLyrics = lrcStr;
                                BeforeMusic.IsEmBedLrc = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // The tags are saved after both steps. The database is then updated from
                // BeforeMusic, which includes any IsEmBed flags set above.
                track.Save();
                MusicDb.UpdateMusicWithLastWriteTime(BeforeMusic);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                // Running in finally makes a forced re-embed apply to one call only, even when the
                // save throws.
                ReEmBedPic = false;
                ReEmBedLrc = false;
            }
        }


        /// <summary>
        /// Runs only when a download option is on and the cover or lyrics are missing. The search
        /// runs inside the wait-dialog callback, and results reach the UI thread through the
        /// Dispatcher.
        /// </summary>
        public void AutoDownLoad()
        {
            if (GlobalData.Config.IsAutoDownLoadMusicLrc || GlobalData.Config.IsAutoDownLoadMusicPic)
            {
                if (AlbumConver == null || MusicLrcItems == null || MusicLrcItems?.FirstOrDefault()?.LrcString == NOFINDLYRIC)
                {
                    // Works on a clone, so assigning a new CurrentMusic during the search does not
                    // change which track is searched.
                    var music = CurrentMusic?.Clone();
                    Dialog.ShowWaitDialog(() =>
                   {
                       try
                       {

                           //搜索信息
                           if (ScraperMusicHelper.Instance.SearchFirstMusic(music, AlbumConver == null, MusicLrcItems == null || MusicLrcItems?.FirstOrDefault()?.LrcString == NOFINDLYRIC, out string pic, out string lrc))
                           {
                               string musicName = Path.GetFileNameWithoutExtension(music.Path);
                               //下载成功后复制到文件 
                               if (AlbumConver == null && File.Exists(pic))
                               {
                                   try
                                   {
                                       // A failed cache copy is ignored; the cover still loads
                                       // from the downloaded path.
                                       File.Copy(pic, AppPathInfo.GetMusicConverCacheFile(musicName));
                                   }
                                   catch { }
                                   // Loading is sent to the UI thread so the image and the change
                                   // notification are created there.
                                   Application.Current.Dispatcher.Invoke(() =>
                                   {
                                       LoadPic(pic);
                                   });
                               }

                               if (MusicLrcItems == null || MusicLrcItems?.FirstOrDefault()?.LrcString == NOFINDLYRIC)
                               {
                                   if (File.Exists(lrc))
                                   {
                                       try
                                       {
                                           File.Copy(lrc, AppPathInfo.GetMusicLrcCacheFile(musicName));
                                       }
                                       catch { }
                                       Application.Current.Dispatcher.Invoke(() =>
                                   {
                                       LoadLrc(lrc);
                                   });
                                   }
                               }
                           }
                           else
                           {
                               //设置一个打不开歌词的标签
                               if (MusicLrcItems == null)
                               {
                                   // LoadLrc converts with isAddNoting true, so an input that
                                   // yields no lines becomes the single NOFINDLYRIC item.
                                   LoadLrc("");
                               }

                               GlobalData.ShowMainWindowGrowlMessage(
                                   "未找" + music?.Title + "到相关信息", MessageboxImageType.Info);
                           }
                       }
                       catch
                       {

                       }
                   }, Application.Current.MainWindow);
                }
            }
        }

        public void LoadPic(string filePath)
        {

            AlbumConver = ImageHelper.GetBitmapImageByFile(filePath);
        }
        /// <summary>
        /// Uses isAddNoting true, so a file that yields no lines shows the placeholder instead of
        /// null.
        /// </summary>
        public void LoadLrc(string filePath)
        {
            string lrcStr = MusicCenter.ReadLrcFileToString(filePath);
            MusicLrcItems = GetLrcToItems(lrcStr, true);
        }

        /// <summary>
        /// 把字符串数组转换为ICollection，并添加15个条目
        /// </summary>
        public ObservableCollection<LyricItem> GetLrcToItems(string lrcStr, bool isAddNoting)
        {
            MusicLrcItemsChangeing = true;
            var list = MusicCenter.ConvertLyricToItems(lrcStr);

            if (list != null && list.Count > 0)
            {
                var items = list;
                for (int i = 0; i < 15; i++)
                {
                    // The blank items are appended to the very list returned by
                    // ConvertLyricToItems.
                    items.Add(new LyricItem() { });
                }
                MusicLrcItemsChangeing = false;
                return items;
            }

            if (isAddNoting)
            {
                MusicLrcItemsChangeing = false;
                return new ObservableCollection<LyricItem>()
                                {
                                    new ()
                                    {
                                        LrcString = NOFINDLYRIC
                                    }
                                };
            }
            MusicLrcItemsChangeing = false;
            return null;
        }


        /// <summary>
        /// Each read builds a new command. It finds the item in PageJumpHelper.Collection whose
        /// Path matches the current music and runs that item's SetIsLoveCommand. Only when no item
        /// matches does it run the command on CurrentMusic itself.
        /// </summary>
        public ICommand PlayerSetIsLoveCommand
        {
            get
            {
                static CommunityToolkit.Mvvm.Input.RelayCommand<bool?> Create() => new(param =>
                {
                    foreach (var item in ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.Collection)
                    {
                        // The lookup goes through the locator's PageMusicDetailsInfo instance
                        // rather than this, because Create is static.
                        if (item.Path == ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic.Path)
                        {
                            item.SetIsLoveCommand.Execute(param);
                            return;
                        }
                    }

                    ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic.SetIsLoveCommand.Execute(param);
                });

                return new Lazy<CommunityToolkit.Mvvm.Input.RelayCommand<bool?>>(Create).Value;
            }
        }
    }
}
