/*
 * Role adds nothing to IdNullDenoDesc and carries only a nullable Id, Denominazione and
 * Descrizione.
 */
using System;

namespace It.Garvanex.Db.Documentale.Model.Domain.Auth
{
    [Serializable]
    public class Role : It.Garvanex.Db.Documentale.Model.View.Commons.IdNullDenoDesc
    {
    }

}
