// Stand-in for Microsoft.WindowsAPICodePack's CommonOpenFileDialog, which the registry does not serve.
// It keeps only what the pages call and hands the work on to WPF's Microsoft.Win32.OpenFolderDialog
// (or OpenFileDialog when IsFolderPicker is false).
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        /// <summary>The chosen folder or file.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            Microsoft.Win32.CommonItemDialog dialog = IsFolderPicker
                ? new Microsoft.Win32.OpenFolderDialog()
                : new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = dialog is Microsoft.Win32.OpenFolderDialog folder ? folder.FolderName : ((Microsoft.Win32.OpenFileDialog)dialog).FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
