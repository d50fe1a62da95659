/*
 * Base content object that ObjectFileLink and ObjectUrl extend and DocumentoObject references. It
 * holds a decimal id, title, abstract, a numeric Type, creation and modification dates, and search
 * keys, all as plain properties.
 */
using System;

namespace Intranet.Model.Domain.Objects
{
    /// <summary>
    /// The name matches System.Object, so code outside this namespace refers to the class by a
    /// qualified name, as the view classes here do.
    /// </summary>
    public class Object
    {
        private decimal _Id;
        private string _Title;
        private string _Abstract;
        private decimal _Type;
        private DateTime _DateCreated;
        private DateTime _DateModified;
        private string _SearchKeys;

        public decimal Id
        {
            get { return _Id; }
            set { _Id = value; }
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

        public decimal Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public DateTime DateCreated
        {
            get { return _DateCreated; }
            set { _DateCreated = value; }
        }

        public DateTime DateModified
        {
            get { return _DateModified; }
            set { _DateModified = value; }
        }

        public string SearchKeys
        {
            get { return _SearchKeys; }
            set { _SearchKeys = value; }
        }
    }
}
