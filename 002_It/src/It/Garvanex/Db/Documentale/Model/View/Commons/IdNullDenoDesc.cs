/*
 * Extends IdNullDeno with a Descrizione text; Module and Role derive from it.
 */
using System;

namespace It.Garvanex.Db.Documentale.Model.View.Commons
{
    [Serializable]
    public class IdNullDenoDesc : IdNullDeno
    {
        public string Descrizione { get; set; }
    }
}
