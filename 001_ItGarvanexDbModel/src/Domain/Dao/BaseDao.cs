/*
 * Generic DAO base whose constructors take a connection manager directly, or a connection reaper
 * that must also implement IConnectionManager<X,Y>. Neither constructor stores its argument, and
 * the parameterless constructor is private.
 */
using System;
using It.Garvanex.Db.Model.Domain.Dao;
using It.Garvanex.Db.Model.Domain.Dao.StoredProcedure;

namespace It.Garvanex.Db.Model.Domain.Dao
{
        public class BaseDao<X,Y>
        {
            public BaseDao(IConnectionManager<X, Y> reaper)
            {
            }

            public BaseDao(IConnectionReaper reaper)
            {
                if (!(reaper is IConnectionManager<X, Y>))
                {
                    throw new ArgumentException("The argument that implement IConnectionReaper must implement IConnectionManager<X,Y>");
                }
            }

            private BaseDao()
            { 
            }
        }
}
