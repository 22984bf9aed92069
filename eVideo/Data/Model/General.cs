/*
 * A general-purpose checkable item made of a name, a tag and enabled and visible flags, used for
 * binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace eVideo.Data.Model;


public class General : ObservableObject
{
    private bool _IsChecked;

    private bool _IsEnabled;

    private bool _IsVisible;

    private string _Tag;

    public string Name { set; get; }

    /// <summary>
    /// This setter and the other three below assign and notify on every write without comparing
    /// values, so assigning the same value still refreshes bindings. Name is the only member that
    /// never notifies.
    /// </summary>
    public bool IsChecked
    {
        set
        {
            _IsChecked = value;
            base.OnPropertyChanged(nameof(IsChecked));
        }
        get => _IsChecked;
    }

    public bool IsEnabled
    {
        set
        {
            _IsEnabled = value;
            base.OnPropertyChanged(nameof(IsEnabled));
        }
        get => _IsEnabled;
    }

    public bool IsVisible
    {
        set
        {
            _IsVisible = value;
            base.OnPropertyChanged(nameof(IsVisible));
        }
        get => _IsVisible;
    }

    public string Tag
    {
        set
        {
            _Tag = value;
            base.OnPropertyChanged(nameof(Tag));
        }
        get => _Tag;
    }
}
