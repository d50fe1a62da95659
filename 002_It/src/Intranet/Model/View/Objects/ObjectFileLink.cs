/*
 * Pairs a content Object with a FileLink that describes a file by name, byte count, extension and
 * a separate extension label; both classes are plain data holders.
 */
using Intranet.Model.Domain.Objects;

namespace Intranet.Model.View.Objects
{
    public class ObjectFileLink: Domain.Objects.Object
    {
        /// <summary>
        /// File stays null until assigned, and no id here ties it to the inherited Object fields.
        /// </summary>
        private FileLink _File;

        public FileLink File
        {
            get { return _File; }
            set { _File = value; }
        }
    }

    public class FileLink
    {
        private string _Name;
        private decimal _Bytes;
        private string _Extension;
        private string _ExtensionLabel;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public decimal Bytes
        {
            get { return _Bytes; }
            set { _Bytes = value; }
        }

        public string Extension
        {
            get { return _Extension; }
            set { _Extension = value; }
        }

        public string ExtensionLabel
        {
            get { return _ExtensionLabel; }
            set { _ExtensionLabel = value; }
        }
    }
}
