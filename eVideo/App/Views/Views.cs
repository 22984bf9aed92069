/*
 * WPF code-behind for a season editor, a poster wall, a list dialog, a person editor and a person
 * search item, plus two binding converters. The season editor loads a seasons file through
 * SeasonEditorViewModel, lets the user add seasons and video file names, then sorts each file list
 * and writes the collection back to the same path as JSON. The person editor validates the name,
 * inserts or updates the record through AppContext's Db, copies the image to an ID-based path, and
 * pushes clones into the pages held by AppHost. Other handlers mostly forward clicks to AppHost
 * commands or adjust scrolling and layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using eVideo.Server.Models;
using HandyControl.Data;
using Newtonsoft.Json;

namespace App.Views
{
	/// <summary>
	/// Lets radio buttons bind to one integer: each button passes its own number as the converter
	/// parameter.
	/// </summary>
	public sealed class IntToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Both sides go through Convert.ToInt32, so value 2 with parameter "2" gives true.
			return System.Convert.ToInt32(value) == System.Convert.ToInt32(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding.DoNothing leaves the source untouched when a button is unchecked, so only
			// the checked button writes its parameter back.
			if (value == null || !(bool)value)
			{
				return Binding.DoNothing;
			}
			return parameter;
		}
	}

	public sealed partial class SeasonManagerWindow : HandyControl.Controls.GlowWindow
	{
		public SeasonManagerWindow(string videoWebSeasonInfePath)
		{
			this.InitializeComponent();
			this.seasonFilePath = videoWebSeasonInfePath;
			// The view model is built from the same path that SaveButton_Click later overwrites.
			base.DataContext = (this.viewModel = new SeasonEditorViewModel(videoWebSeasonInfePath));
		}

		private void AddSeasonButton_Click(object sender, RoutedEventArgs e)
		{
			string seasonName = this.SeasonNameBox.Text.Trim();
			if (StringHelper.IsEmpty(seasonName))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.Get(-1785797370), null);
			}
			else
			{
				// The duplicate check is an exact, case-sensitive name match against the existing
				// seasons.
				bool success = this.viewModel.VideoWebSeasonInfoCollection.Any((VideoWebSeasonInfo m) => m.SeasonName == seasonName);
				if (success)
				{
					HandyControl.Controls.MessageBox.Error(seasonName + ResourceStrings.Get(-1785797181), null);
				}
				else
				{
					this.viewModel.VideoWebSeasonInfoCollection.Add(new VideoWebSeasonInfo(true)
					{
						SeasonName = seasonName
					});
					// The new season was appended, so LastOrDefault selects it.
					this.viewModel.CurrentSeason = this.viewModel.VideoWebSeasonInfoCollection.LastOrDefault<VideoWebSeasonInfo>();
				}
			}
		}

		private void RemoveSeasonButton_Click(object sender, RoutedEventArgs e)
		{
			// The season to remove is found by its IsCurrent flag, not by viewModel.CurrentSeason.
			VideoWebSeasonInfo currentSeason = this.viewModel.VideoWebSeasonInfoCollection.Where((VideoWebSeasonInfo o) => o.IsCurrent).FirstOrDefault<VideoWebSeasonInfo>();
			if (currentSeason != null)
			{
				this.viewModel.VideoWebSeasonInfoCollection.Remove(currentSeason);
				// Falls back to the first remaining season, or null when the list is now empty.
				this.viewModel.CurrentSeason = this.viewModel.VideoWebSeasonInfoCollection.FirstOrDefault<VideoWebSeasonInfo>();
			}
		}

		private void BatchAddButton_Click(object sender, RoutedEventArgs e)
		{
			// The popup closes even when the input is empty.
			this.BatchPopup.IsOpen = false;
			string input = this.BatchInputBox.Text;
			if (!StringHelper.IsEmpty(input))
			{
				// Empty pieces are dropped by the split, and each piece has the separator stripped
				// again and is trimmed before use.
				string[] array = input.Split(new string[]
				{
					ResourceStrings.Get(-1785812084)
				}, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < array.Length; i++)
				{
					string line = array[i];
					if (!StringHelper.IsEmpty(line))
					{
						string videoFilePath = line.Replace(ResourceStrings.Get(-1785812084), string.Empty).Trim();
						// Nothing is added without a current season, and a name already in its
						// list is skipped.
						if (this.viewModel.CurrentSeason != null && !this.viewModel.CurrentSeason.VideoFileCollection.Any((string m) => m == videoFilePath))
						{
							this.viewModel.CurrentSeason.VideoFileCollection.Add(videoFilePath);
						}
					}
				}
				this.BatchInputBox.Text = string.Empty;
			}
		}

		private void DeleteSelectedButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.FileListBox.SelectedItems.Count > 0)
			{
				// Selected items are copied first so the removal loop does not walk SelectedItems
				// while removals change it.
				List<string> list = new List<string>();
				foreach (object obj in this.FileListBox.SelectedItems)
				{
					list.Add(obj.ToString());
				}
				// The confirmation text is formatted with the number of selected items.
				if (HandyControl.Controls.MessageBox.Ask(string.Format(ResourceStrings.Get(-1785797351), list.Count), null) == MessageBoxResult.OK)
				{
					foreach (string item in list)
					{
						this.viewModel?.CurrentSeason?.VideoFileCollection?.Remove(item);
					}
				}
			}
		}

		private void ClearFilesButton_Click(object sender, RoutedEventArgs e)
		{
			// The season name is concatenated into the prompt and is blank when there is no
			// current season.
			if (HandyControl.Controls.MessageBox.Ask(ResourceStrings.Get(-1785796926) + this.viewModel?.CurrentSeason?.SeasonName + ResourceStrings.Get(-1785796909), null) == MessageBoxResult.OK)
			{
				this.viewModel?.CurrentSeason?.VideoFileCollection?.Clear();
			}
		}

		private void SeasonRadioButton_Click(object sender, RoutedEventArgs e)
		{
			// Keeps CurrentSeason in step with the season whose radio button set IsCurrent.
			this.viewModel.CurrentSeason = this.viewModel.VideoWebSeasonInfoCollection.Where((VideoWebSeasonInfo o) => o.IsCurrent).FirstOrDefault<VideoWebSeasonInfo>();
		}

		private void ShowBatchPopupButton_Click(object sender, RoutedEventArgs e)
		{
			this.BatchPopup.IsOpen = true;
		}

		private void GenerateButton_Click(object sender, RoutedEventArgs e)
		{
			if (StringHelper.IsEmpty(this.PrefixBox.Text) || StringHelper.IsEmpty(this.SuffixBox.Text))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.Get(-1785796894), null);
			}
			else
			{
				// Names run from 1 up to RangeEndBox.Value inclusive, so a value below 1 adds
				// nothing; unlike the batch add there is no duplicate check.
				for (int i = 1; i <= this.RangeEndBox.Value; i++)
				{
					// The number format is built from a resource string followed by
					// DigitsBox.Value, and the ?. skips the whole add when no season is current.
					this.viewModel.CurrentSeason?.VideoFileCollection.Add(this.PrefixBox.Text + i.ToString(ResourceStrings.Get(-1785812254) + this.DigitsBox.Value.ToString()) + this.SuffixBox.Text);
				}
			}
		}

		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			// Saving needs at least one season; otherwise an error is shown and the window stays
			// open.
			if (this.viewModel.VideoWebSeasonInfoCollection.Count < 1)
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.Get(-1785796871), null);
			}
			else
			{
				try
				{
					this.IsSaving = true;
					if (this.viewModel.VideoWebSeasonInfoCollection.Count > 0)
					{
						// Every season's file list is sorted with NaturalStringComparer and
						// replaced by a new ObservableCollection before serializing.
						IComparer<string> sorter = new NaturalStringComparer();
						foreach (VideoWebSeasonInfo m in this.viewModel.VideoWebSeasonInfoCollection)
						{
							List<string> list = m.VideoFileCollection.ToList<string>();
							list.Sort(sorter);
							m.VideoFileCollection = new ObservableCollection<string>(list);
						}
					}
					// The JSON is also kept in the public SerializedJson field.
					this.SerializedJson = JsonConvert.SerializeObject(this.viewModel.VideoWebSeasonInfoCollection);
					File.WriteAllText(this.seasonFilePath, this.SerializedJson);
				}
				catch (Exception ex)
				{
					// The exception text is formatted into the error message.
					HandyControl.Controls.MessageBox.Error(string.Format(ResourceStrings.Get(-1785796974), ex), null);
				}
				// The window closes whether the write succeeded or not.
				base.Close();
			}
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		private readonly SeasonEditorViewModel viewModel;

		private readonly string seasonFilePath;

		/// <summary>
		/// Set to true when a save starts; nothing in this class resets it.
		/// </summary>
		public bool IsSaving;

		public string SerializedJson;
	}

	public sealed partial class PosterWallPanel : HandyControl.Controls.SimplePanel
	{
		public PosterWallPanel()
		{
			this.InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}

		private void PosterGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			(sender as UniformGrid).Columns = (int)Math.Floor(e.NewSize.Width / 185.0);
		}

		private void PaginationControl_PageUpdated(object sender, FunctionEventArgs<int> e)
		{
			((System.Windows.Controls.ScrollViewer)this.ScrollContainer).ScrollToVerticalOffset(0.0);
		}

		private void ScrollContainer_Initialized(object sender, EventArgs e)
		{
			// Exposes the template-created scroll viewer to outside code once it is initialized.
			this.PageScrollViewer = (sender as HandyControl.Controls.ScrollViewer);
		}

		private void PosterGrid_Initialized(object sender, EventArgs e)
		{
			this.PosterGrid = (sender as UniformGrid);
		}

		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			// Runs the series refresh command with argument 1 and then resets the pager to page 1.
			AppHost.Instance.PageSeriesMainPnael.RefreshCommand.Execute(1);
			this.PaginationControl.PageIndex = 1;
		}

		public HandyControl.Controls.ScrollViewer PageScrollViewer;

		public UniformGrid PosterGrid;
	}

	public sealed partial class ItemPanel : HandyControl.Controls.SimplePanel
	{
		public ItemPanel()
		{
			this.InitializeComponent();
		}
	}

	public sealed partial class ListDialogWindow : HandyControl.Controls.GlowWindow
	{
		public ListDialogWindow(DialogMode opType)
		{
			this.InitializeComponent();
			// The title is picked by mode: one resource string for Manage, another otherwise.
			base.Title = ((opType == DialogMode.Manage) ? ResourceStrings.Get(-1785798623) : ResourceStrings.Get(-1785798638));
			string token = TokenFactory.NewToken();
			// A fresh token ties dialogs opened by the view model to this window instance.
			HandyControl.Controls.Dialog.SetToken(this, token);
			this.viewModel = new ListDialogViewModel(opType, token);
			base.DataContext = this.viewModel;
			// The empty hint label is shown only in Select mode.
			this.EmptyHintLabel.Visibility = ((opType == DialogMode.Select) ? Visibility.Visible : Visibility.Collapsed);
		}

		private ListDialogViewModel viewModel;
	}

	public sealed partial class PersonEditWindow : HandyControl.Controls.Window
	{
		public PersonEditWindow(EditMode dataOperationType, Person person)
		{
			this.InitializeComponent();
			this.dialogToken = TokenFactory.NewToken();
			// The token is registered before the view model is created, since the view model
			// receives it.
			HandyControl.Controls.Dialog.SetToken(this, this.dialogToken);
			// The mode is set before UpdateTitle, which reads it.
			this.SetEditMode(dataOperationType);
			this.viewModel = new PersonEditViewModel(person, this.dialogToken);
			base.DataContext = this.viewModel;
			this.UpdateTitle();
		}

		public EditMode GetEditMode()
		{
			return this.editMode;
		}

		public void SetEditMode(EditMode value)
		{
			this.editMode = value;
		}

		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
		}

		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			this.SavePerson();
		}

		public void SavePerson()
		{
			// A blank or whitespace-only name stops the save with a message and leaves the window
			// open.
			if (string.IsNullOrWhiteSpace(this.viewModel.CurrentPerson.Name))
			{
				HandyControl.Controls.MessageBox.Show(ResourceStrings.Get(-1785815606), null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
			}
			else
			{
				this.viewModel.CurrentPerson.Name = this.viewModel.CurrentPerson.Name.Trim();
				if (this.GetEditMode() == EditMode.Add)
				{
					// In Add mode the user is asked whenever any stored name contains the new
					// name, not only on an exact match; any answer other than OK cancels the save.
					bool success = AppContext.GetInstance().Db.Queryable<Person>().Any((Person o) => o.Name.Contains(this.viewModel.CurrentPerson.Name));
					if (success)
					{
						if (HandyControl.Controls.MessageBox.Ask(ResourceStrings.Get(-1785815585) + this.viewModel.CurrentPerson.Name + ResourceStrings.Get(-1785815566), null) != MessageBoxResult.OK)
						{
							return;
						}
					}
				}
				// The image path is captured before the insert, because ExecuteReturnEntity
				// replaces CurrentPerson with the returned entity.
				string sourcePath = this.viewModel.CurrentPerson.Image;
				if (this.GetEditMode() == EditMode.Add)
				{
					this.viewModel.CurrentPerson = AppContext.GetInstance().Db.Insertable<Person>(this.viewModel.CurrentPerson).ExecuteReturnEntity();
				}
				else
				{
					AppContext.GetInstance().Db.Updateable<Person>(this.viewModel.CurrentPerson).ExecuteCommand();
				}
				if (!string.IsNullOrWhiteSpace(this.viewModel.CurrentPerson.Image))
				{
					try
					{
						// The destination depends on the person's ID, which is known only after
						// the insert.
						string destPath = ImagePathResolver.GetPersonImagePath((int)this.viewModel.CurrentPerson.ID);
						// The copy is skipped when the image is already at its destination, and a
						// failed copy is ignored so the saved record stands.
						if (destPath != sourcePath)
						{
							ImageFileManager.CopyFile(sourcePath, destPath, true);
						}
					}
					catch (Exception)
					{
					}
				}
				if (AppHost.Instance.PagePersonMainPanel.PersonCollection != null)
				{
					for (int i = 0; i < AppHost.Instance.PagePersonMainPanel.PersonCollection.Count; i++)
					{
						if (AppHost.Instance.PagePersonMainPanel.PersonCollection[i].ID == this.viewModel.CurrentPerson.ID)
						{
							// The main panel gets a clone with the same ID, so later edits in this
							// window do not change the shown item.
							AppHost.Instance.PagePersonMainPanel.PersonCollection[i] = (this.viewModel.CurrentPerson.Clone() as Person);
							break;
						}
					}
				}
				long? num = AppHost.Instance.PagePersonDetailsInfo.CurrentPerson?.ID;
				long id = this.viewModel.CurrentPerson.ID;
				// Compares the detail page's person ID with the saved ID only when the detail page
				// has a person.
				if (num.GetValueOrDefault() == id && num != null)
				{
					AppHost.Instance.PagePersonDetailsInfo.CurrentPerson = (this.viewModel.CurrentPerson.Clone() as Person);
				}
				// Saved mode lets a caller tell, after the window closes, that the person was
				// stored.
				this.SetEditMode(EditMode.Saved);
				base.Close();
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			if (HandyControl.Controls.MessageBox.Ask(ResourceStrings.Get(-1785815675) + this.viewModel.CurrentPerson.Name + ResourceStrings.Get(-1785815660), ResourceStrings.Get(-1785811286)) == MessageBoxResult.OK)
			{
				AppContext.GetInstance().DeletePerson(this.viewModel.CurrentPerson);
				// The list entry is found by name, not ID, and only the first match is removed.
				AppHost.Instance.PagePersonMainPanel.PersonCollection.Remove(AppHost.Instance.PagePersonMainPanel.PersonCollection.Where((Person o) => o.Name == this.viewModel.CurrentPerson.Name).FirstOrDefault<Person>());
				((MainWindow2)System.Windows.Application.Current.MainWindow).NavigateTo(PageNavigator.PageKind.Person);
				((System.Windows.Controls.ScrollViewer)((MainWindow2)System.Windows.Application.Current.MainWindow).GetVideoListPage().ScrollContainer).ScrollToVerticalOffset(0.0);
				// After deleting, the main window shows the person page and scrolls the video list
				// page to the top before this window closes.
				base.Close();
			}
		}

		private void UpdateTitle()
		{
			if (this.editMode == EditMode.Add)
			{
				base.Title = ResourceStrings.Get(-1785816022);
			}
			if (this.editMode == EditMode.Edit)
			{
				// Edit mode puts the person's name in the title between two resource strings and
				// flags the view model as editing; Add mode only sets a fixed title.
				base.Title = ResourceStrings.Get(-1785820245) + this.viewModel.CurrentPerson.Name + ResourceStrings.Get(-1785816007);
				this.viewModel.IsEditModel = true;
			}
		}

		private PersonEditViewModel viewModel;

		private EditMode editMode;

		private string dialogToken;
	}

	public sealed partial class PersonSearchPanel : HandyControl.Controls.SimplePanel
	{
		public PersonSearchPanel()
		{
			this.InitializeComponent();
		}

		private void PersonItem_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Clicking an item searches by the name of the Person that is this panel's
			// DataContext.
			AppHost.Instance.PageVideoDetailsInfo.SearchPersonCommand.Execute((base.DataContext as Person).Name);
		}
	}

	internal sealed class StatusTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string item = value as string;
			if (item != null)
			{
				// Five known status strings each map to their own display string.
				if (item == ResourceStrings.Get(-1785812278))
				{
					return ResourceStrings.Get(-1785812238);
				}
				if (item == ResourceStrings.Get(-1785812270))
				{
					return ResourceStrings.Get(-1785812228);
				}
				if (item == ResourceStrings.Get(-1785812262))
				{
					return ResourceStrings.Get(-1785812338);
				}
				if (item == ResourceStrings.Get(-1785812254))
				{
					return ResourceStrings.Get(-1785812328);
				}
				if (item == ResourceStrings.Get(-1785812246))
				{
					return ResourceStrings.Get(-1785812310);
				}
			}
			// Null, non-string and unknown values all fall through to a default string.
			return ResourceStrings.Get(-1785812300);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: nothing is converted back.
			return null;
		}
	}
}
