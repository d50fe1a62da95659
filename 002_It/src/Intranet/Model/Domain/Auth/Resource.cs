/*
 * Represents a resource with a nullable Id, an optional Id_Parent and display fields, plus its
 * zone and category qualification lists. Equality and hashing use only Id, so lists and hashed
 * collections treat two instances with the same Id as one resource whatever their other fields.
 */
using System;
using System.Xml.Serialization;
using Intranet.Model.Domain.Auth.Authorizations.Qualifications;

namespace Intranet.Model.Domain.Auth
{
    [Serializable]
    public class Resource : IEquatable<Resource>
    {
        private decimal? id;
        private string name;
        private string description;
        /// <summary>
        /// Order is stored as text, so any comparison on it is string-based; under ordinal
        /// comparison "10" sorts before "9".
        /// </summary>
        private string order;
        private string photo;
        private decimal? id_parent;

        /// <summary>
        /// Both qualification lists are null until assigned, so code that iterates them must handle
        /// null.
        /// </summary>
        private ListZoneQualifications zoneQualifications;
        private ListCategoryQualifications categoryQualifications;

        public decimal? Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Order
        {
            get { return order; }
            set { order = value; }
        }

        public string Photo
        {
            get { return photo; }
            set { photo = value; }
        }

        public decimal? Id_Parent
        {
            get { return id_parent; }
            set { id_parent = value; }
        }

        public ListZoneQualifications ZoneQualifications
        {
            get { return zoneQualifications; }
            set { zoneQualifications = value; }
        }

        public ListCategoryQualifications CategoryQualifications
        {
            get { return categoryQualifications; }
            set { categoryQualifications = value; }
        }
        /// <summary>
        /// il controllo di equality viene eseguito solo sull'id
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Resource other)
        {
            // Two resources with null Id compare equal; a null other is not equal.
            return other != null && (this.Id == other.Id);
        }

        /// <summary>
        /// The hash follows Equals by using only Id; a null Id hashes to 0, consistent with null-Id
        /// resources comparing equal.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
