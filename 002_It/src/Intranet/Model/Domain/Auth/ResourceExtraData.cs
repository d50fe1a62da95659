using System;
using Intranet.Model.Domain.Auth;

namespace Intranet.Model.Domain.Auth
{
    [Serializable]
    public class ResourceExtraData : IEquatable<ResourceExtraData>
    {
        public decimal? Id { get; set; }
        public Resource Resource { get; set; }
        public String OfficialName { get; set; }
        public String FiscalCode { get; set; }

        /// <summary>
        /// Only Id is compared, and a null other is not equal. Two unsaved items, both with a null
        /// Id, compare as equal.
        /// </summary>
        public bool Equals(ResourceExtraData other)
        {
            return other != null && this.Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
