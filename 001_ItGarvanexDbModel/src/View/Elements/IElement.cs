/*
 * Element identified by a nullable Id and IdOwner, carrying a status.
 */
using System;

namespace It.Garvanex.Db.Model.View.Elements
{
    public interface IElement
    {
        Decimal? Id { get; set; }
        Decimal? IdOwner { get; set; }
        ElementStatus Status { get; set; }
    }
}
