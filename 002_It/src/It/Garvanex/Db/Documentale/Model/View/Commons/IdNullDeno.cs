/*
 * A base view shape pairing a nullable decimal Id with a Denominazione text.
 */
using System;

namespace It.Garvanex.Db.Documentale.Model.View.Commons
{
    [Serializable]
    public class IdNullDeno
    {
        public decimal? Id { get; set; }
        public string Denominazione { get; set; }
    }
}
