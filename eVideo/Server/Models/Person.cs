/*
 * Defines the person record stored in the Person table and pushes saved, deleted or freshly
 * scraped people to the pages that show them. UpdateUI refreshes the person library page by ID
 * and, on a save, replaces the details page's current person. UpdateUIMovieDetailsPage matches by
 * name instead, treating a director or actor as the same person when their name equals Name or
 * appears in SubNames, and acts only while the movie details page is the current tab. Pages always
 * receive clones, never the caller's own instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data;
using eVideo.ViewModel;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Linq;

namespace eVideo.Server.Models
{
    /// <summary>
    /// 明星库中的人物（演员、导演、编剧…）
    /// </summary>
    [SugarTable("Person")]
    public class Person : ObservableObject
    {
        #region 公开属性
        // 自增主键
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        // 姓名
        [SugarColumn(ColumnName = "Name", IsNullable = true)]
        public string Name { get; set => SetProperty(ref field, value); }
        // 别名
        [SugarColumn(ColumnName = "SubNames", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public ObservableCollection<string> SubNames { get; set => SetProperty(ref field, value); } = new();
        // 旧版的别名文本（数组化之前，只用于数据库升级）
        [SugarColumn(ColumnName = "SubName", IsNullable = true)]
        public string SubName { get; set; }
        // 性别
        [SugarColumn(ColumnName = "Sex", IsNullable = true)]
        public string Sex { get; set => SetProperty(ref field, value); }
        // 生日
        [SugarColumn(ColumnName = "Birthday", IsNullable = true)]
        public string Birthday { get; set => SetProperty(ref field, value); }
        // 星座
        [SugarColumn(ColumnName = "Star", IsNullable = true)]
        public string Star { get; set => SetProperty(ref field, value); }
        // 地区（出生地）
        [SugarColumn(ColumnName = "Region", IsNullable = true)]
        public string Region { get; set => SetProperty(ref field, value); }
        // 职业
        [SugarColumn(ColumnName = "Profession", IsNullable = true)]
        public string Profession { get; set => SetProperty(ref field, value); }
        // 简介
        [SugarColumn(ColumnName = "Text", IsNullable = true)]
        public string Text { get; set => SetProperty(ref field, value); }
        // 详情页网址
        [SugarColumn(ColumnName = "Url", IsNullable = true)]
        public string Url { get; set; }
        // 豆瓣ID
        [SugarColumn(ColumnName = "DouBan", IsNullable = true)]
        public string DouBan { get; set; }
        // IMDB ID
        [SugarColumn(ColumnName = "IMDB", IsNullable = true)]
        public string IMDB { get; set; }
        // TMDB ID
        [SugarColumn(ColumnName = "TMDB", IsNullable = true)]
        public string TMDB { get; set; }
        // 我的最爱
        [SugarColumn(ColumnName = "IsLove")]
        public bool IsLove { get; set => SetProperty(ref field, value); }
        // 隐私
        [SugarColumn(ColumnName = "IsPrivate")]
        public bool IsPrivate { get; set => SetProperty(ref field, value); }

        /// <summary>
        /// 头像路径：设置的图片（下载、头像包、编辑时选择），未设置时为头像缓存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string Image
        {
            // Same fallback as the book cover: a blank value with ID > 0 returns the cached avatar
            // path for that ID. The fallback is never stored, so setting a value later takes
            // precedence.
            get => string.IsNullOrWhiteSpace(field) && ID > 0 ? AppPathInfo.GetPersonItemPosterPathByID(ID) : field;
            set => SetProperty(ref field, value);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 复制（别名另行复制）
        /// </summary>
        public Person Clone()
        {
            // MemberwiseClone would otherwise share the SubNames collection, so the next line
            // gives the copy its own; a null SubNames becomes empty.
            var person = (Person)MemberwiseClone();
            person.SubNames = new(SubNames ?? new());
            return person;
        }

        /// <summary>
        /// 同步明星库页面与明星详情页
        /// </summary>
        /// <param name="person">已保存或已删除的人物</param>
        /// <param name="isDelete">是否已删除</param>
        public static void UpdateUI(Person person, bool isDelete = false)
        {
            if (person == null)
                return;
            ModelUIUpdater.Invoke(() =>
            {
                var locator = ViewModelLocator.Instance;
                // Removed by ID on delete and replaced by a clone otherwise; when the library page
                // is not open the collection is null and nothing happens.
                ModelUIUpdater.Refresh(locator?.PagePersonMainPanel?.PageJumpHelper?.Collection, i => i.ID == person.ID, person.Clone(), isDelete);
                var details = locator?.PagePersonDetailsInfo;
                // On a delete the details page keeps showing the removed person.
                if (!isDelete && details?.CurrentPerson?.ID == person.ID)
                {
                    details.CurrentPerson = person.Clone();
                }
            });
        }

        /// <summary>
        /// 刮削到人物后，同步正在显示的影片详情页上名字相同的导演与演员
        /// </summary>
        public static void UpdateUIMovieDetailsPage(Person person)
        {
            if (person == null)
                return;
            // A blank name never matches, so unnamed entries are left alone. Example: with Name
            // "A" and SubNames ["B"], an actor named "B" matches and is replaced by the whole
            // person, who then shows the name "A".
            bool IsSame(Person p) => p != null && !string.IsNullOrWhiteSpace(p.Name)
                && (p.Name == person.Name || person.SubNames?.Contains(p.Name) == true);
            ModelUIUpdater.Invoke(() =>
            {
                // Returns when another tab is current, even if a movie details page is still open
                // in the background.
                if (!GlobalTabPage.Instance.IsCurrentPage<Pages.PageMovieDetailsInfo>())
                    return;
                var vm = GlobalTabPage.Instance.MovieDetailsInfoPage.ViewModel;
                if (vm == null)
                    return;
                if (IsSame(vm.PrimaryDirector))
                {
                    vm.PrimaryDirector = person.Clone();
                }
                // isDelete is false, so every matching actor is replaced by the same clone
                // instance and none is removed.
                ModelUIUpdater.Refresh(vm.Actors, IsSame, person.Clone(), false);
            });
        }
        #endregion
    }
}
