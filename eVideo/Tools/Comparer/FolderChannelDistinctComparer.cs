/*
 * Treats two folder channels as duplicates when their titles match, for use with Distinct or
 * hash-based sets.
 */
using eVideo.Data.Model;

namespace eVideo.Tools.Comparer;
public class FolderChannelDistinctComparer : IEqualityComparer<FolderChannel>
{
    public bool Equals(FolderChannel? x, FolderChannel? y)
    {
        if (x is null)
            return y is null;

        // When only y is null, x matches it only if x has a null title.
        return x?.Title == y?.Title;
    }

    public int GetHashCode(FolderChannel obj)
    {
        if (obj is null) return 0;
        return obj.Title.GetHashCode();
    }
}
