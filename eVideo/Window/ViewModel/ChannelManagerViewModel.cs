/*
 * Backs a window for managing video channels by loading the default and custom channel lists from
 * VideoChannelCenter into observable collections for binding. The selected channel is held in
 * CurrentChannel, and both commands read and write that one instance, so a channel must be
 * selected before either command runs. The edit command opens a string tag editor for one field
 * and writes the result back. The icon command opens an icon font picker and keeps its choice only
 * when the dialog reports a save.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.UserControl;
using EControl.Infos;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Window.ViewModel {
    public class ChannelManagerViewModel : ObservableRecipient {
        private VideoChannel _CurrentChannel;
        private ObservableCollection<VideoChannel> _ChannelDefaultColleciton;
        private ObservableCollection<VideoChannel> _ChannelCostomColleciton;

        /// <summary>
        /// The view is kept so that it can be passed to each dialog the commands open. The default
        /// list is requested with the argument true, while the custom list takes no argument.
        /// </summary>
        public ChannelManagerViewModel(FrameworkElement view) {
            ChannelDefaultColleciton = new ObservableCollection<VideoChannel>(VideoChannelCenter.GetChanenlDefaultList(true));
            ChannelCostomColleciton = new ObservableCollection<VideoChannel>(VideoChannelCenter.GetChanenlCostomList());
            this.View = view;
        }

        public FrameworkElement View { get; set; }

        public VideoChannel CurrentChannel {
            get => _CurrentChannel;
            // ChannelHistoryName is updated with each assignment, and assigning null stores an
            // empty string rather than null.
            set {
                _CurrentChannel = value;
                ChannelHistoryName = value?.Name ?? "";
                OnPropertyChanged(nameof(CurrentChannel));
            }
        }

        /// <summary>
        /// As an auto-property it raises no change notification of its own, so a bound view sees it
        /// only when something rereads it.
        /// </summary>
        public string ChannelHistoryName { get; set; }

        public ObservableCollection<VideoChannel> ChannelDefaultColleciton {
            get => _ChannelDefaultColleciton;
            set {
                _ChannelDefaultColleciton = value;
                OnPropertyChanged(nameof(ChannelDefaultColleciton));
            }
        }
        public ObservableCollection<VideoChannel> ChannelCostomColleciton {
            get => _ChannelCostomColleciton;
            set {
                _ChannelCostomColleciton = value;
                OnPropertyChanged(nameof(ChannelCostomColleciton));
            }
        }

        public ICommand EditTypeCommand {
            // Because the getter builds a new Lazy and takes its Value at once, each read of this
            // property creates a new command instance.
            get => new Lazy<RelayCommand<EditTagType>>(() => {
                return new RelayCommand<EditTagType>(async (type) => {
                    // The parameter chooses which string field of CurrentChannel is edited. An
                    // EditTagType value with no case here does nothing.
                    switch (type) {
                        case EditTagType.Type: {
                                // The editor receives the field's current value, the view, the tag
                                // type and true, and whatever it returns replaces the field. The
                                // explicit SetPropertyChanged call then lets bindings on the
                                // channel show the new value.
                                CurrentChannel.Type = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.Type, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.Type));
                                break;
                            };
                        case EditTagType.Region: {
                                CurrentChannel.Region = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.Region, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.Region));
                                break;
                            };
                        case EditTagType.Writer: {
                                CurrentChannel.Writer = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.Writer, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.Writer));
                                break;
                            };
                        case EditTagType.Language: {
                                CurrentChannel.Language = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.Language, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.Language));
                                break;
                            };
                        case EditTagType.Year: {
                                CurrentChannel.Year = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.Year, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.Year));
                                break;
                            };
                        // The two keyword tag types map to differently named properties,
                        // ChannelMainKeyt and ChannelIgnoreKeyt.
                        case EditTagType.ChannelCostomType: {
                                CurrentChannel.ChannelMainKeyt = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.ChannelMainKeyt, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.ChannelMainKeyt));
                                break;
                            };
                        case EditTagType.ChannelIgnoreType: {
                                CurrentChannel.ChannelIgnoreKeyt = await Dialog.ShowTagEditStringDialogAsync(CurrentChannel.ChannelIgnoreKeyt, View, type, true);
                                CurrentChannel.SetPropertyChanged(nameof(CurrentChannel.ChannelIgnoreKeyt));
                                break;
                            };
                    };
                });
            }).Value;
        }

        public ICommand SelectIconFontCommand {
            get => new Lazy<RelayCommand>(() => {
                return new RelayCommand(async () => {
                    // The dialog result is generic over string, so ResultContent carries the
                    // chosen icon font value.
                    var result = await EControl.Controls.Dialog.ShowGetResult<string>(View, new UserControl.Dialogs.Controls.IconFontSelectDialog());
                    // A null result or one without IsSave leaves IconFont as it was. Unlike the
                    // tag edits, this assignment is followed by no SetPropertyChanged call here.
                    if (result?.IsSave == true) {
                        CurrentChannel.IconFont = result.ResultContent;
                    };
                });
            }).Value;
        }
    }
}
