/*
 * Settings for one managed media folder: its display name, path, media type and scan, album and
 * privacy flags. IsEnable and IsChecked raise change notification; FolderName fills itself from
 * the path when it is given a blank name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data.Enum.Base;
using Newtonsoft.Json;

namespace eVideo.Data.Model;


public class FolderManagerItem : ObservableObject
{
    private string _FolderName;

    private bool _IsEnable;

    private bool _IsChecked;

    public string DirName { set; get; }

    public string FolderName
    {
        set
        {
            // The fallback reads FolderPath at the moment FolderName is set, so the path has to be
            // assigned first. For example, "D:\Movies\Action" gives "Action", a path that ends in
            // a separator gives an empty name, and a null path gives null.
            if (string.IsNullOrWhiteSpace(value))
            {
                _FolderName = System.IO.Path.GetFileName(FolderPath);
            }
            else
            {
                _FolderName = value;
            }
        }
        get => _FolderName;
    }

    public string FolderPath { set; get; }

    public bool IsShowChannel { set; get; } = true;

    public bool IsAutoScan { set; get; }

    public bool IsPrivate { set; get; }

    public bool IsCreateAlbum { set; get; }

    public bool IsEnable
    {
        set
        {
            _IsEnable = value;
            OnPropertyChanged(nameof(IsEnable));
        }
        get => _IsEnable;
    }

    /// <summary>
    /// Only the Newtonsoft.Json attribute is applied here, so System.Text.Json would still write
    /// this value.
    /// </summary>
    [JsonIgnore]
    public bool IsChecked
    {
        set
        {
            _IsChecked = value;
            base.OnPropertyChanged(nameof(IsChecked));
        }
        get => _IsChecked;
    }

    public MediaType MediaType { set; get; }


}
