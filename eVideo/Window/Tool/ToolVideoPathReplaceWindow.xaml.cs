using eVideo.Data;
using eVideo.Tools.Extension;
using eVideo.Tools.Language;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace eVideo.Window
{
    /// <summary>
    /// ToolVideoPathReplaceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToolVideoPathReplaceWindow : HandyControl.Controls.Window
    {
        public ToolVideoPathReplaceWindow()
        {
            InitializeComponent();
        }

        internal void ReplaceVideoPath(string oldstring, string newstring)
        {
            var table = global::eVideo.Server.Db.MainDb.ORM.EntityMaintenance.GetEntityInfo<global::eVideo.Server.Models.Video>().DbTableName;
            // replace() changes every occurrence of the old text, not only a prefix; e.g. "Movies"
            // → "Films" turns "D:\Movies\Movies2\a.mkv" into "D:\Films\Films2\a.mkv". The values
            // go in as parameters.
            var sql = $"update '{table}' set FilePath = replace(FilePath,@oldstring,@newstring)";
            global::eVideo.Server.Db.MainDb.ORM.Ado.ExecuteCommand(sql,
                new global::SqlSugar.SugarParameter("@oldstring", oldstring),
                new global::SqlSugar.SugarParameter("@newstring", newstring));
            // Loaded pages are not updated; the user has to reload them.
            global::HandyControl.Controls.MessageBox.Success("修改完成，请手动刷新视频页面内容以重新加载！", "完成");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Txt_Old.Text.IsNothing() || Txt_New.Text.IsNothing())
            {
                global::HandyControl.Controls.MessageBox.Error("文本内容不能为空，请重新检查输入！", "错误");
                return;
            }

            var old = Txt_Old.Text.ToString();
            var @new = Txt_New.Text.ToString();

            // Runs inside a wait dialog.
            eVideo.UserControl.Dialog.ShowWaitDialog(() =>
            {
                ReplaceVideoPath(old, @new);
            }, this);
        }
    }
}
