/*
 * A folder entry shown as a checkable channel, made up of a title, a path, a media type and a
 * private flag. IsChecked is the only member that notifies.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data.Enum.Base;
using Newtonsoft.Json;

namespace eVideo.Data.Model;


public class FolderChannel : ObservableObject
{
    private bool _IsChecked;

    public string Title { set; get; }

    public string FolderPath { set; get; }

    public MediaType MediaType { set; get; }

    /// <summary>
    /// Both attributes are needed because they belong to different serializers, System.Text.Json
    /// and Newtonsoft.Json, and this way neither one writes the selection state.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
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

    public bool IsPrivate { set; get; }


}
