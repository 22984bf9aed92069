/*
 * Backs a window for creating or editing a person record. Commands fill the bound Person's image,
 * tags and scraped fields. SaveCommand then trims and validates the name, settles name clashes
 * with existing records, inserts or updates through PersonDb, copies the chosen image to the
 * ID-based poster path and closes the window. EditMode starts as the mode the caller passes, can
 * switch from Create to Edit during a save, and ends as Save on success. All dialogs are owned by,
 * and all closes go through, the window passed to the constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.UserControl.ImageClipControl;
using eVideo.ViewModel;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window.ViewModel;

public class PersonAddOrEditViewModel : ObservableRecipient
{
    private Person _CurrentPerson;

    public Person CurrentPerson
    {
        get => _CurrentPerson;
        set
        {
            _CurrentPerson = value;
            OnPropertyChanged(nameof(CurrentPerson));
        }
    }

    /// <summary>
    /// Trimmed name taken at construction, or null when no person was given; SaveCommand compares
    /// it case-insensitively to decide whether a duplicate check is needed.
    /// </summary>
    public string OriginalName { get; }

    public EditMode EditMode { get; set; }

    private PersonAddOrEditWindow View;
    private bool                  _IsEditModel;

    /// <summary>
    /// Derived once in the constructor from EditMode; it does not follow later changes to EditMode,
    /// such as the Create-to-Edit switch inside SaveCommand.
    /// </summary>
    public bool IsEditModel
    {
        get => _IsEditModel;
        set
        {
            _IsEditModel = value;
            OnPropertyChanged(nameof(IsEditModel));
        }
    }

    public PersonAddOrEditViewModel(Person person, EditMode mode, PersonAddOrEditWindow personAddOrEditWindow)
    {
        OriginalName  = person?.Name?.Trim();
        // A null person yields a fresh Person, so CurrentPerson is never null after construction.
        CurrentPerson = person ?? new Person();
        View          = personAddOrEditWindow;
        EditMode      = mode;
        IsEditModel   = EditMode == EditMode.Edit;
    }

    public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (string.IsNullOrWhiteSpace(CurrentPerson.Name)) { MessageBox.Show("姓名不能为空！"); return; }

        CurrentPerson.Name = CurrentPerson.Name.Trim();

        // Captured before the insert or update so the image picked in this window can be copied to
        // the ID-based poster path afterwards.
        var oldImagePath = CurrentPerson.Image;

        // The duplicate lookup runs on every create, but on an edit only when the name changed
        // other than in letter case; renaming "Ann" to "ann" skips it.
        if (OriginalName?.ToLower() != CurrentPerson?.Name?.ToLower() || EditMode == EditMode.Create)
        {
            var existsName = CurrentPerson?.Name?.ToLower();

            var person = PersonDb.GetQueryable().First(i => i.Name.ToLower().Equals(existsName));

            if (person is not null)
            {
                if (MessageBox.Ask($"明星库已存在 {CurrentPerson.Name} 这个名字，是否将当前内容覆盖？") == MessageBoxResult.OK)
                {
                    // Overwriting while editing removes the other record with that name and
                    // refreshes views as deleted, so the edited record keeps its own ID under the
                    // new name.
                    if (EditMode == EditMode.Edit)
                    {
                        PersonDb.DeletePersonAndData(person);
                        Person.UpdateUI(person, true);
                    }
                    else
                    {
                        // Overwriting while creating reuses the existing record's ID, so the save
                        // below becomes an update of that record.
                        CurrentPerson.ID = person.ID;
                        EditMode         = EditMode.Edit;
                    }
                }
                else return;
            }
        }

        if (EditMode == EditMode.Create)
        {
            // The insert returns the stored entity, which carries the ID the poster path is built
            // from.
            CurrentPerson = PersonDb.GetInsertable(CurrentPerson).ExecuteReturnEntity();
        }
        else
        {
            PersonDb.Update(CurrentPerson);
            Person.UpdateUI(CurrentPerson);
        }

        if (!string.IsNullOrWhiteSpace(CurrentPerson.Image))
        {
            try
            {

                // The poster location depends only on the ID; copying happens only when the source
                // path differs, so a poster already at that path is not copied onto itself.
                var newImagePath = AppPathInfo.GetPersonItemPosterPathByID(CurrentPerson.ID);

                if (newImagePath != oldImagePath)
                    ImageHelper.SaveToSkia(oldImagePath,
                                           newImagePath,
                                           GlobalData.Config.IsZipCover,
                                           false);
            }
            catch (Exception)
            {
            }
        }

        // Only a real create adds a clone to the top of the main panel list, and only when that
        // list already holds items; a create turned into an overwrite is Edit by now and adds
        // nothing.
        if (EditMode == EditMode.Create && ViewModelLocator.Instance.PagePersonMainPanel.PageJumpHelper.Collection?.Count > 0) ViewModelLocator.Instance.PagePersonMainPanel.PageJumpHelper.Collection.Insert(0, (Person)CurrentPerson.Clone());

        EditMode = EditMode.Save;

        View.Close();
    })).Value;

    public ICommand GetPersonHeadImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        // Fills the image from an imported head-image pack; when nothing matches, the user is told
        // where to import one.
        if (PersonCenter.SetPersonImageByHeadPack(CurrentPerson)) { }
        else
        {
            MessageBox.Info($"未找到相关图像\n图像包请在设置-明星库中导入", "未找到");
        }

    })).Value;

    public ICommand DeleteCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        // Declining leaves the record untouched; confirming deletes it with its data, refreshes
        // views as deleted and closes the window.
        if (MessageBox.Ask($"是否删除{CurrentPerson.Name}？", "删除").Equals(MessageBoxResult.OK))
        {
            PersonDb.DeletePersonAndData(CurrentPerson);
            Person.UpdateUI(CurrentPerson, true);
            View.Close();
        }
    })).Value;

    public ICommand ClipPosterCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        var view = new ImageClipWindow();

        // Clipping starts from the image currently shown; only a saved clip is written to a temp
        // file and becomes the person's image.
        view.SetImage(View.UIImagePoster.Source);

        view.ShowDialog();

        if (view.IsSave)
        {
            var file = AppPathInfo.GetTempEMPFilePath();

            ImageHelper.SaveImage(view.Result, file);

            CurrentPerson.Image = file;
        }
    })).Value;

    public ICommand ScraperCommand => new Lazy<RelayCommand>(() => new RelayCommand(async () =>
    {
        // The search uses the current name; on a positive result the scraped fields are copied
        // onto CurrentPerson before the poster download starts.
        var view = new ScraperWindow(CurrentPerson.Name, ScraperLib.Model.Enums.ScraperMediaType.Person) { Owner = View };
        view.ShowDialog();
        if (view.DialogResult == true)
        {
            if (view.Result is ScraperLib.Model.General.Object.Person person)
            {
                ScraperWindow.ConvertPerson(CurrentPerson, person);
                await Dialog.ShowWaitDialogAsync(new Action(() =>
                {
                    // The image changes only when a poster URL exists and the download succeeds;
                    // otherwise the previous image stays.
                    if (person.PosterUrl.IsNothing() == false &&
                        ImageHelper.TryDownLoadImage(person.PosterUrl, out var path))
                        CurrentPerson.Image = path;
                }), View, "正在下载海报，请稍后！");
            }
        }
    })).Value;

    public ICommand CloseCommand => new Lazy<RelayCommand>(() => new RelayCommand(() => View.Close())).Value;

    public ICommand SelectImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (ImageHelper.SelectLocalImageFile(out var file))
        {
            CurrentPerson.Image = file;
        }
    })).Value;

    public ICommand GetImageByInputBoxUrlCommand => new Lazy<RelayCommand>(() => new RelayCommand(GetImageByInputBoxUrl)).Value;

    public async void GetImageByInputBoxUrl()
    {
        var file = await VideoCenter.ShowGetImageByInputBoxUrlDialog(View);
        // The image is replaced only when the dialog returns a path.
        if (file.IsNothing() == false) CurrentPerson.Image = file;
    }

    public ICommand GetClipBoardImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(GetClipBoardImage)).Value;

    void GetClipBoardImage()
    {
        var path = ImageHelper.GetImagePathByClipBorad();

        // The clipboard image is accepted only when the returned path names an existing file.
        if (File.Exists(path)) CurrentPerson.Image = path;
        else MessageBox.Info("未能加载剪贴板图片！");
    }

    public ICommand EditTypeCommand => new Lazy<RelayCommand<EditTagType>>(() => new RelayCommand<EditTagType>(async type =>
    {
        switch (type)
        {
            case EditTagType.Region:
                CurrentPerson.Region = await Dialog.ShowTagEditStringDialogAsync(CurrentPerson.Region, View, type);
                break;
            case EditTagType.Name:
                // Sub-names are edited as an array and rebuilt into a new collection that replaces
                // the previous one.
                CurrentPerson.SubNames = new(
                                                   await
                                                       Dialog.ShowTagEditStringArrDialogAsync(CurrentPerson.SubNames.ToArray(), View, type, false)
                                                  );
                break;
            case EditTagType.Profession:
                CurrentPerson.Profession = await Dialog.ShowTagEditStringDialogAsync(CurrentPerson.Profession, View, type);
                break;
        }
    })).Value;
}
