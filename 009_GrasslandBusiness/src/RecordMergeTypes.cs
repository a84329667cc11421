/*
 * Merge outcome of each imported row, and the status a row carries through processing.
 */
namespace Grassland.Business
{
    public enum RecordMergeResult
    {
        New = 0, Unchanged, Modified, Delete
    }

    public enum RecordMergeRowStatus
    {
        Imported = 0,
        Exported,
        Saved,
        Deleted,
        Error,
        Warning
    }
}
