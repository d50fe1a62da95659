using System.Collections.Generic;

namespace It.Garvanex.Db.Model.View.Elements
{
    /// <summary>
    /// Group of elements defined by its hierarchy owner
    /// the elements that belong to this group are contained in Elements
    /// </summary>
    public interface IElementGroup : IElement
    {
        /// <summary>
        /// An IElementGroup is itself an IElement, so groups can be nested inside other groups.
        /// </summary>
        List<IElement> Elements { get; set; }
    }
}
