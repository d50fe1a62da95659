/*
 * Mailbox settings tied to a User and a Resource: an email address, a password, an Imap string, an
 * optional port and an SSL flag, with a nullable id.
 */
using Intranet.Model.Domain.Auth;

namespace It.Garvanex.Db.Documentale.Model.Domain.WebMails
{
    public class WebMail
    {
        /// <summary>
        /// The id is nullable, so a new instance starts with null rather than 0.
        /// </summary>
        private decimal? _Id;
        private User _User;
        private Resource _Resource;
        private string _Email;
        private string _Password;
        private string _Imap;
        /// <summary>
        /// The port is nullable, so null means no port was given; nothing checks its range or
        /// matches it to the SSL setting.
        /// </summary>
        private int? _Port;
        /// <summary>
        /// A plain bool, so SSL is false unless set.
        /// </summary>
        private bool _SSL;
        public decimal? Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public User User
        {
            get { return _User; }
            set { _User = value; }
        }

        public Resource Resource
        {
            get { return _Resource; }
            set { _Resource = value; }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public string Imap
        {
            get { return _Imap; }
            set { _Imap = value; }
        }

        public int? Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        public bool SSL
        {
            get { return _SSL; }
            set { _SSL = value; }
        }
    }
}
