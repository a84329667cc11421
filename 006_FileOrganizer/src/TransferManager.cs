/*
 * Declares an empty TransferManager type with no members or behavior.
 */
namespace FileOrganizer
{
    public class TransferManager
    {
    }
}
