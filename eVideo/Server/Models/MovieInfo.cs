/*
 * Maps one row of the MovieInfo table through SqlSugar attributes, holding a file's path, name,
 * length text, extension, poster and JSON-serialized media metadata, and notifies bindings when
 * the metadata changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using eVideo.Server.Models.Json;

using SqlSugar;

namespace eVideo.Server.Models {

    [SugarTable("MovieInfo")]
    public class MovieInfo : ObservableObject {

        /// <summary>
        /// Identity key, so the database assigns it on insert.
        /// </summary>
        [SugarColumn(ColumnName = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }

        [SugarColumn(ColumnName = "MainId")]
        public int MainId { get; set; }

        private MediaMeta? _MetaData;

        [SugarColumn(ColumnName = "MetaData", IsJson = true, ColumnDataType = "Text", IsNullable = true)]
        public MediaMeta? MetaData {
            get => _MetaData;
            // Only MetaData raises PropertyChanged; assigning the other properties notifies no
            // listeners.
            set { _MetaData = value; OnPropertyChanged(nameof(MetaData)); }
        }

        /// <summary>
        /// NOCASE collation makes comparisons and lookups on this column ignore ASCII letter case.
        /// </summary>
        [SugarColumn(ColumnName = "FilePath", IsNullable = true, ColumnDataType = "Text COLLATE NOCASE")]
        public string? FilePath { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "FileName", IsNullable = true, ColumnDataType = "Text COLLATE NOCASE")]
        public string? FileName { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "FileLength", IsNullable = true)]
        public string? FileLength { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "FileExtension", IsNullable = true)]
        public string? FileExtension { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "Poster", IsNullable = true)]
        public string? Poster { get; set; } = string.Empty;

    }
}
