/*
 * Bulk-rewrites stored book paths. The button rejects empty inputs, then inside a wait dialog runs
 * one UPDATE on the Book table that swaps the old text for the new text within Path.
 */
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.UserControl;
using HandyControl.Controls;
using SqlSugar;
using System.Windows;

namespace eVideo.Window
{
    /// <summary>
    /// ToolBookPathReplaceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBookPathReplaceWindow : HandyControl.Controls.Window
    {
        public ToolBookPathReplaceWindow()
        {
            InitializeComponent();
        }

        internal void ReplaceVideoPath(string oldstring, string newstring)
        {
            // The table name comes from SqlSugar's entity mapping for Book rather than a
            // hard-coded name.
            var videoTableName = eVideo.Server.Db.BookDb.ORM.EntityMaintenance.GetEntityInfo<Book>().DbTableName;
            // SQL replace changes every occurrence in Path, not just a prefix. For example,
            // "D:\Books\a.epub" with old "D:\Books" and new "E:\Lib" becomes "E:\Lib\a.epub". Both
            // values are bound as parameters.
            var sql = $"update '{videoTableName}' set Path = replace(Path,@oldstring,@newstring)";
            eVideo.Server.Db.BookDb.ORM.Ado.ExecuteCommand(sql, new SugarParameter("@oldstring", oldstring), new SugarParameter("@newstring", newstring));
            HandyControl.Controls.MessageBox.Success("修改完成，请手动刷新视频页面内容以重新加载！", "完成");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must be non-empty according to IsNothing before anything runs.
            if (Txt_Old.Text.IsNothing() || Txt_New.Text.IsNothing())
            {
                HandyControl.Controls.MessageBox.Error("文本内容不能为空，请重新检查输入！", "错误");
                return;
            }
            // The texts are read into locals before the wait-dialog lambda, which then uses only
            // these copies.
            var old = Txt_Old.Text.ToString();
            var @new = Txt_New.Text.ToString();
            UserControl.Dialog.ShowWaitDialog(() =>
            {
                ReplaceVideoPath(old, @new);
            }, this, "");
        }
    }
}
