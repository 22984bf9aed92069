using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace eVideo.Server.Models.Json
{
    /// <summary>
    /// 剧集的一季（TvShowInfo.Seasons 的 JSON 元素）
    /// </summary>
    public class Season : ObservableObject
    {
        // 季名（目录名）
        public string SeasonName { get; set; }
        // 季目录
        public string FolderPath { get; set; }
        // 季目录最后修改时间
        public string FolderLastWriteTime { get; set; }

        /// <summary>
        /// 季海报路径
        /// </summary>
        public string Poster { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 各集
        /// </summary>
        public ObservableCollection<Episode> Episodes { get; set; } = new();

        /// <summary>
        /// 是否为当前选中的季（只用于界面）
        /// </summary>
        [JsonIgnore]
        public bool IsChecked { get; set => SetProperty(ref field, value); }
    }
}
