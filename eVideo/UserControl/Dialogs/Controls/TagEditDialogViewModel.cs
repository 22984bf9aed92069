/*
 * Edits a list of tags for a dialog and keeps past tags in a JSON history file for each tag type.
 * Starting tags and typed input both go through AddTag, which trims, skips blanks and, unless
 * merging is disabled, skips duplicates. Save first takes any text still in the input box, then
 * puts the tags into Result, adds new ones to the history file and closes. Cancel only marks
 * Result as not saved. Dialog must be set before Save or Cancel runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Tools.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace eVideo.UserControl.Dialogs.Controls
{
    /// <summary>
    /// 标签编辑对话框模型：编辑标签，可从该类型的历史标签中选取，保存时把新标签记入历史
    /// </summary>
    public class TagEditDialogViewModel : ObservableRecipient, IDialogGetResultViewModel<string[]>
    {
        public TagEditDialogViewModel(string[] tags, EditTagType editTagType, bool isDisabledMergeRepeat)
        {
            this.EditTagType = editTagType;
            this.IsDisabledMergeRepeat = isDisabledMergeRepeat;
            this.Result = new DialogResult<string[]>();
            this.Tags = new ObservableCollection<string>();
            // Starting tags pass through AddTag, so blanks are dropped; e.g. {" a ", "a"} becomes
            // {"a"} unless repeats are allowed.
            foreach (var tag in tags ?? Array.Empty<string>())
            {
                AddTag(tag);
            }
            // If ReadFile returns null, the history starts empty.
            this.HistoryTags = new ObservableCollection<string>(Json.ReadFile<List<string>>(AppPathInfo.GetEditTagHistroyJson(editTagType)) ?? new List<string>());
        }

        public EControl.Controls.Dialog Dialog { get; set; }
        public DialogResult<string[]> Result { get; set; }

        /// <summary>
        /// 标签类型
        /// </summary>
        public EditTagType EditTagType { get; }

        /// <summary>
        /// 是否禁用合并重复的标签（为 true 时允许重复）
        /// </summary>
        public bool IsDisabledMergeRepeat { get; }

        /// <summary>
        /// 当前标签
        /// </summary>
        public ObservableCollection<string> Tags { get; }

        /// <summary>
        /// 该类型的历史标签
        /// </summary>
        public ObservableCollection<string> HistoryTags { get; }

        /// <summary>
        /// 输入的标签，多个以“/”分隔
        /// </summary>
        public string InputText
        {
            get { return _InputText; }
            set { _InputText = value; OnPropertyChanged("InputText"); }
        }

        public ICommand AddCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(AddInputText);
        }).Value;

        public ICommand AddHistoryTagCommand => new Lazy<RelayCommand<string>>(() =>
        {
            return new RelayCommand<string>(AddTag);
        }).Value;

        public ICommand RemoveCommand => new Lazy<RelayCommand<string>>(() =>
        {
            // When repeats are allowed, Remove drops only the first matching entry.
            return new RelayCommand<string>(tag => Tags.Remove(tag));
        }).Value;

        public ICommand SaveCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                // Text still in the input box counts as entered, so Save keeps a tag the user
                // typed but did not add.
                AddInputText();
                this.Result.IsSave = true;
                this.Result.ResultContent = Tags.ToArray();

                //记入历史标签
                var history = HistoryTags.Concat(Tags).Distinct().ToList();
                // The file is rewritten only when the merged, de-duplicated list differs in length
                // from the loaded history; e.g. history {a,b} with tags {b,c} gives {a,b,c}, so 3
                // differs from 2 and the file is written.
                if (history.Count != HistoryTags.Count)
                {
                    Json.WriteFile(history, AppPathInfo.GetEditTagHistroyJson(EditTagType));
                }
                Dialog.Close();
            });
        }).Value;

        public ICommand CancelCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                this.Result.IsSave = false;
                Dialog.Close();
            });
        }).Value;

        private void AddInputText()
        {
            // Blank input does nothing and leaves the box as it is.
            if (string.IsNullOrWhiteSpace(InputText)) return;
            // Each piece split on "/" goes through AddTag, so blank pieces are skipped and the
            // others are trimmed.
            foreach (var tag in ConvertHelper.StringSplitMultiArray(InputText, "/"))
            {
                AddTag(tag);
            }
            // Clearing the box keeps a later Add or Save from adding the same text again.
            InputText = "";
        }

        private void AddTag(string tag)
        {
            if (string.IsNullOrWhiteSpace(tag)) return;
            tag = tag.Trim();
            // The check is exact and case-sensitive after trimming, so "Tag" and "tag" are both
            // kept. With IsDisabledMergeRepeat true, the same tag can appear several times.
            if (!IsDisabledMergeRepeat && Tags.Contains(tag)) return;
            Tags.Add(tag);
        }

        private string _InputText;
    }
}
