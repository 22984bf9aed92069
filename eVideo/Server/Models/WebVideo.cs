/*
 * Maps one row of the WebVideo table through SqlSugar, where each episode is a web address and the
 * episode list is stored as JSON text. Image is not stored and falls back to the cached poster
 * path for the row's ID. Clone copies the episode list container. UpdateUI pushes a copy of a
 * saved or deleted entry into the web video page's collection. Play opens an episode's address in
 * a browser, and PlayCommand passes its parameter through when it is a WebEpisode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Server.Models.Json;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using Newtonsoft.Json;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 网络视频（各集为网址）
    /// </summary>
    [SugarTable("WebVideo")]
    public class WebVideo : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 标题
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set => SetProperty(ref field, value); }
        // 类型
        [SugarColumn(ColumnName = "Genre", IsNullable = true)]
        public string Genre { get; set => SetProperty(ref field, value); }
        // 简介
        [SugarColumn(ColumnName = "Intro", IsNullable = true)]
        public string Intro { get; set => SetProperty(ref field, value); }
        // 各集
        [SugarColumn(ColumnName = "Episodes", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<WebEpisode> Episodes { get; set => SetProperty(ref field, value); } = new();
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 隐私
        [SugarColumn(ColumnName = "IsPrivate")]
        public bool IsPrivate { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 海报路径：编辑时选择的图片，未选择时为海报缓存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Image
        {
            // Uses the same fallback as Series: a blank value with ID above 0 returns the cached
            // poster path for that ID, while an unsaved entry returns its stored value.
            get => string.IsNullOrWhiteSpace(field) && ID > 0 ? AppPathInfo.GetWebVideoItemPosterPathByID(ID) : field;
            set => SetProperty(ref field, value);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 复制（各集另行复制）
        /// </summary>
        public WebVideo Clone()
        {
            var webVideo = (WebVideo)MemberwiseClone();
            // A new collection is built, so adding or removing episodes on the copy does not
            // change this object's list. A null list becomes empty.
            webVideo.Episodes = new(Episodes ?? new());
            return webVideo;
        }

        /// <summary>
        /// 同步网络视频库页面
        /// </summary>
        /// <param name="webVideo">已保存或已删除的网络视频</param>
        /// <param name="isDelete">是否已删除</param>
        public static void UpdateUI(WebVideo webVideo, bool isDelete = false)
        {
            if (webVideo == null)
                return;
            // The page entry is matched by ID and receives a fresh Clone, not the instance the
            // caller keeps editing.
            ModelUIUpdater.Invoke(() => ModelUIUpdater.Refresh(
                ViewModelLocator.Instance?.PageWebVideoMainPanelViewModel?.PageJumpHelper?.Collection,
                i => i.ID == webVideo.ID, webVideo.Clone(), isDelete));
        }

        /// <summary>
        /// 用浏览器打开一集
        /// </summary>
        /// <param name="episode">要播放的一集，为空时播放第一集</param>
        public void Play(WebEpisode episode)
        {
            // A given episode is used even if its Url is blank, which then leads to the message
            // below. With no episode, the first one with a non-blank Url is taken, so episodes
            // with Url "" and "b" play "b".
            var url = (episode ?? Episodes?.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.Url)))?.Url;
            if (string.IsNullOrWhiteSpace(url))
            {
                MessageBox.Info("没有可以播放的网址！");
                return;
            }
            try
            {
                // Surrounding whitespace is trimmed from the address before it is opened.
                ProcessStartHelper.OpenUrl(url.Trim(), true);
            }
            catch (System.Exception ex)
            {
                // Failures while opening are shown to the user rather than passed to the caller.
                MessageBox.Error(ex.Message, "播放失败");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 播放（参数为选中的一集，可为空）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand PlayCommand => new RelayCommand<object>(p => Play(p as WebEpisode));
        #endregion
    }
}
