/*
 * Temporary username and password for a user, with their creation time.
 */
using System;
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.Auth
{
	[Serializable]
    public class UserTemporary
    {
        public decimal? Id { get; set; }
        public String Username { get; set; }
        public String Password { get; set; }
        public User User { get; set; }
        public DateTime Creation { get; set; }

		/// <summary>
		/// Writes Password as *** in the text. User must be set, since its Id is read.
		/// </summary>
		public override string ToString()
		{
			return String.Format("Id : {0}, Username: {1}, Password: {2}, User: {3}, Creation: {4}", Id, Username, "***", User.Id, Creation);
		}
    }
}
