/*
 * Keeps the folder settings for each media type in its own JSON file and builds the list of folder
 * channels from them. Each MediaType maps to a file named after the enum value, read and written
 * with System.Text.Json. GetFolderChannel reads the Movie and TvShow files and turns the entries
 * flagged for channel display into unchecked FolderChannel items, with movie entries placed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Data.Enum;
using eVideo.Data;
using eVideo.Server;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.Tools;
using eVideo.Tools.Extension;
using System.Collections.ObjectModel;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using CommunityToolkit.Mvvm.ComponentModel;
using static eVideo.Server.Db;
using eVideo.UserControl;
using System.Collections;
namespace eVideo.MediaCenter;

/// <summary>
/// 文件夹管理器
/// </summary>
internal class FolderManager
{
    internal static string GetFolderManagerJsonPath(MediaType mediaType)
    {
        // The enum name becomes the file name, e.g. MediaType.Movie gives FolderManagerFolder
        // followed by "Movie.json"; plain concatenation means FolderManagerFolder must already end
        // with a separator.
        return $"{AppPathInfo.FolderManagerFolder}{mediaType}.json";
    }
   
    internal static ObservableCollection<FolderManagerItem> GetFolderManagerItems(MediaType mediaType)
    {
        var v = GetFolderManagerJsonPath(mediaType);
        // Returns null both when the file is missing and when it cannot be read or parsed, so
        // callers must check for null rather than expect an empty list.
        try
        {
            if (File.Exists(v))
                return JsonSerializer.Deserialize<ObservableCollection<FolderManagerItem>>(File.ReadAllText(v));
        }
        catch (Exception)
        { }
        return null;
    }

    internal static void SaveFolderManagerItems(MediaType mediaType, IEnumerable<FolderManagerItem> enumerable)
    {
        var v = GetFolderManagerJsonPath(mediaType);
        // The encoder allows all Unicode ranges, so non-ASCII folder names are written as plain
        // characters instead of escape sequences; write errors are not caught here and reach the
        // caller.
        File.WriteAllText(v, JsonSerializer.Serialize(enumerable, new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
        }));
     
    }
   internal static ObservableCollection<FolderChannel> GetFolderChannel()
    {
        var v=new ObservableCollection<FolderChannel>();
        var movieItems = GetFolderManagerItems(MediaType.Movie);
        if (movieItems != null&&movieItems.Count>0)
        {
            foreach (var item in movieItems)
            {
                // Only entries with IsShowChannel become channels; MediaType is copied from the
                // entry itself, not taken from the file the entry was read from.
                if(item.IsShowChannel)
                    v.Add(new FolderChannel()
                    {
                        FolderPath=item.FolderPath,
                        IsChecked=false,
                        MediaType=item.MediaType,
                        Title=item.FolderName,
                        IsPrivate=item.IsPrivate
                    });
            }
        }
        var tvItems = GetFolderManagerItems(MediaType.TvShow);
        if (tvItems != null && tvItems.Count > 0)
        {
            foreach (var item in tvItems)
            {
                if (item.IsShowChannel)
                    v.Add(new FolderChannel()
                    {
                        FolderPath = item.FolderPath,
                        IsChecked = false,
                        MediaType = item.MediaType,
                        Title = item.FolderName,
                        IsPrivate=item.IsPrivate
                    });
            }
        }
        return v;
    }
}
