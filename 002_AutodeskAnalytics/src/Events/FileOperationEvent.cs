/*
 * A timed event for a file operation: its Action and ToString are the chosen FileAction name, and
 * the file size is kept in the shared Value field.
 */
namespace Autodesk.Analytics.Events
{
    public class FileOperationEvent : TimedEvent
    {
        public enum Actions
        {
            FileOpen,
            FileClose,
            FileRead,
            FileWrite,
            FileSave,
            FileSaveAs,
            FileNew,
            FileDelete,
            Clone,
            Export,
            Import,
            Create,
            Update,
        }

        public FileOperationEvent()
        {
        }

        public int FileSize
        {
            get
            {
                // Value is nullable, so reading FileSize throws InvalidOperationException until a
                // size or value has been set.
                return (int)Value;
            }
            set
            {
                Value = value;
            }
        }

        public string FilePath
        {
            get;
            set;
        }

        public Actions FileAction
        {
            get;
            set;
        }

        public override string Action
        {
            get
            {
                return this.FileAction.ToString();
            }
        }

        public override string ToString()
        {
            return this.FileAction.ToString();
        }
    }
}
