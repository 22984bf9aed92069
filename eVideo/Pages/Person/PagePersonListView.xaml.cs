/*
 * Lists a video's directors, writers and actors inside a dialog. After the view loads, it collects
 * the names in that order and looks each one up in the person database on a worker thread. A name
 * that isn't found gets a placeholder Person carrying only the name. Clicking an entry closes the
 * hosting dialog and opens the person details page. It passes the Person when it has a database
 * ID, and the name otherwise.
 */
using eVideo.Server.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static eVideo.Server.Db;

namespace eVideo.Pages
{
    /// <summary>
    /// 影视的演职人员列表（导演、编剧、演员），在对话框中显示，点击人物打开明星详情
    /// </summary>
    public partial class PagePersonListView : Border
    {
        /// <summary>
        /// 列表中的一项：人物与其在影视中的职务
        /// </summary>
        public class PersonListItem
        {
            public Person Person { get; set; }

            public string Role { get; set; }
        }

        public PagePersonListView(Video video)
        {
            InitializeComponent();
            UITitle.Text = $"{video?.Name} 的演职人员";
            // Loading waits for the Loaded event. If the view is loaded again after being removed
            // from the tree, the lookup runs again.
            Loaded += async (s, e) => await LoadPersonsAsync(video);
        }

        /// <summary>
        /// 从明星库中查找各演职人员（库中没有的只显示名字）
        /// </summary>
        private async Task LoadPersonsAsync(Video video)
        {
            if (video == null)
            {
                UIEmptyTips.Visibility = Visibility.Visible;
                return;
            }

            var roles = new List<(string Name, string Role)>();
            // Skips a null list and blank names, and trims the rest. A name in two roles appears
            // twice: Directors ["A"] and Actors [" A ", ""] give (A, 导演) and (A, 演员).
            void AddRange(IEnumerable<string> names, string role)
            {
                foreach (var name in names ?? Enumerable.Empty<string>())
                {
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        roles.Add((name.Trim(), role));
                    }
                }
            }
            AddRange(video.Directors, "导演");
            AddRange(video.Writers, "编剧");
            AddRange(video.Actors, "演员");

            // Runs one database query per name off the UI thread; the await resumes on the UI
            // thread, where ItemsSource is set.
            var items = await Task.Run(() => roles.Select(i => new PersonListItem
            {
                Person = PersonDb.GetPersonByName(i.Name, false) ?? new Person { Name = i.Name },
                Role = i.Role,
            }).ToList());

            UIPersonItemsControl.ItemsSource = items;
            UIEmptyTips.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UIPersonItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not FrameworkElement { DataContext: PersonListItem item })
            {
                return;
            }
            CloseDialog();
            //库中已有的按人物打开，没有的按名字打开（由明星详情页查找或新建）
            Commands.NavigateToPersonDetailsPageCommand.Execute(item.Person.ID > 0 ? item.Person : item.Person.Name);
        }

        private void UICloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
        }

        /// <summary>
        /// 关闭承载本视图的对话框
        /// </summary>
        private void CloseDialog()
        {
            // Walks up from this view, taking the logical parent or, when there is none, the
            // visual parent. It closes the first Dialog found; with no Dialog above, nothing
            // happens.
            DependencyObject current = this;
            while (current != null)
            {
                if (current is EControl.Controls.Dialog dialog)
                {
                    dialog.Close();
                    return;
                }
                current = LogicalTreeHelper.GetParent(current) ?? VisualTreeHelper.GetParent(current);
            }
        }
    }
}
