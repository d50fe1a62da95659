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
        /// Only Id is compared, and a null other throws. Two unsaved items, both with a null Id,
        /// compare as equal.
        /// </summary>
        public bool Equals(ResourceExtraData other)
        {
            return this.Id == other.Id;
        }
    }
}
