/*
 * Presentation data holder with Url, Title and Abstract strings; unlike ObjectUrl, it keeps the
 * address as one unparsed string.
 */
namespace Intranet.Model.View.Presentation
{
    public class Link
    {
        private string _Url;
        private string _Title;
        private string _Abstract;
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string Abstract
        {
            get { return _Abstract; }
            set { _Abstract = value; }
        }
    }
}
