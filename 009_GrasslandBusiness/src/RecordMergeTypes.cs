namespace Grassland.Business
{
    /// <summary>
    /// Outcome of comparing an imported row with its stored record.
    /// </summary>
    public enum RecordMergeResult
    {
        New = 0, Unchanged, Modified, Delete,
        // Names callers of other releases use for the same results.
        Identical = Unchanged, ToDelete = Delete, DeleteSuccess = Delete
    }

    /// <summary>
    /// Processing state of a row; Error rows carry an ErrorMessage.
    /// </summary>
    public enum RecordMergeRowStatus
    {
        Imported = 0,
        Exported,
        Saved,
        Deleted,
        Error,
        Warning,
        // Names callers of other releases use for the same states.
        SaveSubmitted = Saved, Succeeded = Saved, Completed = Saved, Done = Saved, Inserted = Saved,
        DeleteSubmitted = Deleted
    }
}
