/*
 * Pairs a folder path with its last write time, which is kept as a string, under an integer Id.
 */
namespace eVideo.Data.Model;


public class FolderScanIndex
{
    public int Id { get; set; }

    public string FolderPath { get; set; }

    public string LastWriteTime { get; set; }
}
