/*
 * Text attached to an object by its decimal IdObject, held as two strings, TextPlain and
 * TextCodified, plus a Code string; these are plain properties, and nothing keeps the two text
 * forms in step.
 */
namespace Intranet.Model.Domain.Objects
{
    public class Text
    {
        private decimal _IdObject;
        private string _TextPlain;
        private string _TextCodified;
        private string _Code;

        public decimal IdObject
        {
            get { return _IdObject; }
            set { _IdObject = value; }
        }

        public string TextPlain
        {
            get { return _TextPlain; }
            set { _TextPlain = value; }
        }

        public string TextCodified
        {
            get { return _TextCodified; }
            set { _TextCodified = value; }
        }

        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
    }
}
