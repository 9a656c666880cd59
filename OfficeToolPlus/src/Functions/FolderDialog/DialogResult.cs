/*
 * Result values for a folder dialog, with None as the default.
 */
namespace OfficeToolPlus.Functions.FolderDialog
{
    public class DialogResultEnum
    {
        public enum DialogResult
        {
            None,

            OK,

            Cancel
        }
    }
}
