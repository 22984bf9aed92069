/*
 * Defines the book record stored in the Book table and the actions a bound view can run on it:
 * reading it, opening its folder, and pushing saved or deleted copies to the book library page.
 * Read stamps LastReadTime, writes only that column when the book already has a database ID, and
 * then hands the book to BookCenter to open with the configured reader. Image falls back to a
 * cached poster path derived from the ID when no image is set. The commands create a new
 * RelayCommand on every get, and both SqlSugar and JSON serialization ignore them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.MediaCenter;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.IO;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 图书库中的图书（含漫画）
    /// </summary>
    [SugarTable("Book")]
    public class Book : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 唯一标识
        [SugarColumn(ColumnName = "Guid", IsNullable = true)]
        public string Guid { get; set; }
        // 书名
        [SugarColumn(ColumnName = "Title", IsNullable = true)]
        public string Title { get; set => SetProperty(ref field, value); }
        // 副标题/别名
        [SugarColumn(ColumnName = "SubTitle", IsNullable = true)]
        public string SubTitle { get; set => SetProperty(ref field, value); }
        // 文件路径
        [SugarColumn(ColumnName = "Path", ColumnDataType = "Text COLLATE NOCASE", IsNullable = true)]
        public string Path { get; set => SetProperty(ref field, value); }
        // 作者
        [SugarColumn(ColumnName = "Author", IsNullable = true)]
        public string Author { get; set => SetProperty(ref field, value); }
        // 译者
        [SugarColumn(ColumnName = "Translator", IsNullable = true)]
        public string Translator { get; set => SetProperty(ref field, value); }
        // 出版社
        [SugarColumn(ColumnName = "Press", IsNullable = true)]
        public string Press { get; set => SetProperty(ref field, value); }
        // 类型（书架）
        [SugarColumn(ColumnName = "Genre", IsNullable = true)]
        public string Genre { get; set => SetProperty(ref field, value); }
        // 语言
        [SugarColumn(ColumnName = "Language", IsNullable = true)]
        public string Language { get; set => SetProperty(ref field, value); }
        // ISBN
        [SugarColumn(ColumnName = "ISBN", IsNullable = true)]
        public string ISBN { get; set => SetProperty(ref field, value); }
        // 简介
        [SugarColumn(ColumnName = "Intro", IsNullable = true)]
        public string Intro { get; set => SetProperty(ref field, value); }
        // 出版年份
        [SugarColumn(ColumnName = "Year")]
        public int Year { get; set => SetProperty(ref field, value); }
        // 评分
        [SugarColumn(ColumnName = "Rating")]
        public double Rating { get; set => SetProperty(ref field, value); }
        // 扩展名（大写，不带点）
        [SugarColumn(ColumnName = "FileExtension", IsNullable = true)]
        public string FileExtension { get; set; }
        // 文件大小
        [SugarColumn(ColumnName = "FileLength")]
        public long FileLength { get; set; }
        // 最后阅读时间
        [SugarColumn(ColumnName = "LastReadTime")]
        public DateTime LastReadTime { get; set => SetProperty(ref field, value); }
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 隐私
        [SugarColumn(ColumnName = "IsPrivate")]
        public bool IsPrivate { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 封面路径：读取文件或编辑时得到的图片，未设置时为封面缓存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Image
        {
            // A blank value with ID > 0 returns the cache path for that ID, for example
            // GetBookItemPosterPathByID(42) for ID 42. An unsaved book with ID 0 returns whatever
            // was stored, which may be null or blank. The fallback is computed on each read and
            // never written back into the field.
            get => string.IsNullOrWhiteSpace(field) && ID > 0 ? AppPathInfo.GetBookItemPosterPathByID(ID) : field;
            set => SetProperty(ref field, value);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 复制
        /// </summary>
        public Book Clone()
        {
            // Every field copied here is a string or a value type, so the copy shares no mutable
            // collection with the original.
            return (Book)MemberwiseClone();
        }

        /// <summary>
        /// 同步图书库页面
        /// </summary>
        /// <param name="book">已保存或已删除的图书</param>
        /// <param name="isDelete">是否已删除</param>
        public static void UpdateUI(Book book, bool isDelete = false)
        {
            if (book == null)
                return;
            // The page receives a clone, so later edits the caller makes to book do not appear in
            // the list until UpdateUI is called again.
            ModelUIUpdater.Invoke(() => ModelUIUpdater.Refresh(
                ViewModelLocator.Instance?.PageBookMainPanel?.PageJumpHelper?.Collection,
                i => i.ID == book.ID, book.Clone(), isDelete));
        }

        /// <summary>
        /// 阅读（用设置的阅读程序打开），并记录阅读时间
        /// </summary>
        public void Read()
        {
            // Set in memory even for an unsaved book, so the view shows the new time either way.
            LastReadTime = DateTime.Now;
            if (ID > 0)
            {
                // Only LastReadTime is written, so unsaved edits to other properties of this
                // instance stay out of the database.
                Db.BookDb.GetUpdateable(this).UpdateColumns(i => new { i.LastReadTime }).ExecuteCommand();
            }
            // The reader is opened after the database write, so the read time is already stored
            // even if opening the file fails.
            BookCenter.ReaderUseDefaultApp(this);
        }

        /// <summary>
        /// 在资源管理器中打开并选中图书文件
        /// </summary>
        public void OpenFolder()
        {
            // Checks the book file itself, not its folder; a moved or deleted file shows an error
            // box instead of opening anything.
            if (File.Exists(Path))
            {
                OpenFileOrFolderPathHelper.OpenPath(Path);
            }
            else
            {
                MessageBox.Error("图书文件不存在或已删除！", "打开失败");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 阅读
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand PlayCommand => new RelayCommand(Read);

        /// <summary>
        /// 打开所在文件夹
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public ICommand OpenFolderCommand => new RelayCommand(OpenFolder);
        #endregion
    }
}
