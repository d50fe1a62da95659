/*
 * A per-user server account with a username and password, and a collection at a URL owned by such
 * an account, with a read-only flag, a refresh interval and an integer type.
 */
using System;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Agenda
{
    public class CalAndCard
    {
        public decimal? Id { get; set; }
        public User User { get; set; }
        public decimal? ServerId { get; set; }
        public String Username { get; set; }
        public String Password { get; set; }
    }
    
    public class Collection
    {
        public decimal? Id { get; set; }
        public String Url { get; set; }
        public String Name { get; set; }
        public bool ReadOnly { get; set; }
        public TimeSpan RefreshTime { get; set; }
        public int Type { get; set; }
        public CalAndCard Owner { get; set; }
    }
}
