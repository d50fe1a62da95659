/*
 * Declares source lookups: all sources as id-and-name pairs, those of one type id, or full Fonte
 * items matching a name.
 */
using System;
using System.Collections.Generic;
using Intranet.Model.View.Commons;
using Intranet.Model.Domain.Fonti;
using Intranet.Model.Domain.Auth;

namespace Intranet.Model.Domain.Dao
{
    public interface ISourcesDao
    {
        List<IdDeno> List();
        List<IdDeno> List(decimal idType);
        List<Fonte> List(String Denominazione);
    }
}
