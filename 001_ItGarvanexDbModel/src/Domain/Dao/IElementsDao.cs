/*
 * Persistence contract for elements and element groups: loading, listing a group's subgroups or
 * elements, saving, and deleting either kind with an int result.
 */
using System.Collections.Generic;
using It.Garvanex.Db.Model.View.Elements;

namespace It.Garvanex.Db.Model.Domain.Dao
{
    public interface IElementsDao
    {
        IElementGroup LoadAll(IElementGroup group);
        IElement LoadAll(IElement element);

        List<IElementGroup> ElementGroups(IElementGroup group);
        List<IElement> Elements(IElementGroup grp);

        IElementGroup Save(IElementGroup group);
        IElement Save(IElement element);

        int DeleteElement(IElement element);
        int DeleteGroup(IElementGroup group);
     }
}
