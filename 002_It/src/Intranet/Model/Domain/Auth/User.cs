/*
 * Holds one login account as a plain serializable object. Each property reads and writes its own
 * backing field with no checks, so the values are whatever the code filling the object puts in.
 * The constructor creates an empty DatiAnagrafici and sets the attempt counters and their window
 * starts to zero and DateTime.MinValue. Permissions and Resource stay null until a caller assigns
 * them. ToString builds a one-line text from the identifying fields.
 */
using System;
using System.Collections.Generic;

namespace Intranet.Model.Domain.Auth {
    /// <summary>
    /// Because of this attribute, the runtime serializers copy every private field below, so any
    /// field added later also travels with each serialized User unless it is marked otherwise.
    /// </summary>
    [Serializable]
    public class User {

        //
        // Dati relativi al login.
        //
        private decimal _Id;
        private string _Username;
        /// <summary>Codice fiscale dell'utente.</summary>
        private string _FiscalCode;
        private string _Email;
        /// <summary>
        /// The setter stores the string exactly as it is given; nothing in this class encodes,
        /// compares or checks it.
        /// </summary>
        private string _Password;
        private string _Question;
        /// <summary>
        /// Stored as given, like the password, and left out of ToString, while Question is
        /// included.
        /// </summary>
        private string _Answer;
        /// <summary>
        /// The constructor sets this to DateTime.MinValue, which equals a DateTime field's default,
        /// so a reader cannot tell an unset creation date from one set to MinValue.
        /// </summary>
        private DateTime _DateCreated;
        private DateTime _LastLogin;
        private DateTime _LastActivity;
        private DateTime _LastPasswordChange;
        private DateTime _LastLockout;
        /// <summary>
        /// This is the only nullable date, so "no change yet" can be null instead of
        /// DateTime.MinValue; the constructor leaves it null.
        /// </summary>
        private DateTime? _LastUsernameChange;
        private bool _Approved;
        private bool _Disabled;
        /// <summary>
        /// The Username setter does not read this flag, so any limit it stands for must be applied
        /// by the code that changes the username.
        /// </summary>
        private bool _DisableUsernameChange;
        private bool _IsGarvanex;
        private string _Comment;
        /// <summary>
        /// Paired with _FailurePasswordAttemptWindowStart as a count and the time its window began.
        /// After construction, nothing in this class increments, compares or resets either one;
        /// callers do that.
        /// </summary>
        private int _FailurePasswordAttempt;
        private DateTime _FailurePasswordAttemptWindowStart;
        /// <summary>
        /// The same count-and-window pairing as the password counter, here for answers to Question.
        /// </summary>
        private int _FailureAnswerAttempt;
        private DateTime _FailureAnswerAttemptWindowStart;
        /// <summary>
        /// The constructor does not create this list, so Permissions is null on a new User and must
        /// be checked before iterating or adding.
        /// </summary>
        private List<Permission> _Permissions;
        /// <summary>
        /// Null on a new User. CategoriesDaoSp reads resource.Id directly, so passing this property
        /// there before it is set throws a NullReferenceException.
        /// </summary>
        private Resource _Resource;
        private Anagrafica _DatiAnagrafici;
        public decimal Id {
            get {
                return this._Id;
            }
            set {
                this._Id = value;
            }
        }

        /// <summary>Username dell'utente.</summary>
        public string Username {
            get {
                return this._Username;
            }
            set {
                this._Username = value;
            }
        }

        /// <summary>Codice fiscale dell'utente.</summary>
        public string FiscalCode {
            get {
                return this._FiscalCode;
            }
            set {
                this._FiscalCode = value;
            }
        }

        public string Email {
            get {
                return this._Email;
            }
            set {
                this._Email = value;
            }
        }

        public string Password {
            get {
                return this._Password;
            }
            set {
                this._Password = value;
            }
        }

        public string Question {
            get {
                return this._Question;
            }
            set {
                this._Question = value;
            }
        }

        public string Answer {
            get {
                return this._Answer;
            }
            set {
                this._Answer = value;
            }
        }

        public DateTime DateCreated {
            get {
                return this._DateCreated;
            }
            set {
                this._DateCreated = value;
            }
        }

        public DateTime LastLogin {
            get {
                return this._LastLogin;
            }
            set {
                this._LastLogin = value;
            }
        }

        public DateTime LastActivity {
            get {
                return this._LastActivity;
            }
            set {
                this._LastActivity = value;
            }
        }

        public DateTime LastPasswordChange {
            get {
                return this._LastPasswordChange;
            }
            set {
                this._LastPasswordChange = value;
            }
        }

        public DateTime LastLockout {
            get {
                return this._LastLockout;
            }
            set {
                this._LastLockout = value;
            }
        }

        public DateTime? LastUsernameChange {
            get {
                return this._LastUsernameChange;
            }
            set {
                this._LastUsernameChange = value;
            }
        }

        public bool Approved {
            get {
                return this._Approved;
            }
            set {
                this._Approved = value;
            }
        }

        public bool Disabled {
            get {
                return this._Disabled;
            }
            set {
                this._Disabled = value;
            }
        }

        public bool DisableUsernameChange {
            get {
                return this._DisableUsernameChange;
            }
            set {
                this._DisableUsernameChange = value;
            }
        }

        public bool IsGarvanex {
            get {
                return this._IsGarvanex;
            }
            set {
                this._IsGarvanex = value;
            }
        }

        public string Comment {
            get {
                return this._Comment;
            }
            set {
                this._Comment = value;
            }
        }

        public int FailurePasswordAttempt {
            get {
                return this._FailurePasswordAttempt;
            }
            set {
                this._FailurePasswordAttempt = value;
            }
        }

        public DateTime FailurePasswordAttemptWindowStart {
            get {
                return this._FailurePasswordAttemptWindowStart;
            }
            set {
                this._FailurePasswordAttemptWindowStart = value;
            }
        }

        public int FailureAnswerAttempt {
            get {
                return this._FailureAnswerAttempt;
            }
            set {
                this._FailureAnswerAttempt = value;
            }
        }

        public DateTime FailureAnswerAttemptWindowStart {
            get {
                return this._FailureAnswerAttemptWindowStart;
            }
            set {
                this._FailureAnswerAttemptWindowStart = value;
            }
        }

        public List<Permission> Permissions {
            get {
                return this._Permissions;
            }
            set {
                this._Permissions = value;
            }
        }

        /// <summary>Risorsa associata all'utente.</summary>
        public Resource Resource {
            get {
                return this._Resource;
            }
            set {
                this._Resource = value;
            }
        }

        public Anagrafica DatiAnagrafici {
            get {
                return this._DatiAnagrafici;
            }
            set {
                this._DatiAnagrafici = value;
            }

        }

        /// <summary>
        /// DatiAnagrafici is the only field set to a non-default value. The null, 0 and
        /// DateTime.MinValue assignments repeat what the fields already hold, and the other dates,
        /// the flags, Permissions and Resource keep their defaults.
        /// </summary>
        public User() {
            DatiAnagrafici = new Anagrafica();
            this.Username = null;
            this.Password = null;
            this.DateCreated = DateTime.MinValue;
            this.FiscalCode = null;
            this.FailureAnswerAttempt = 0;
            this.FailureAnswerAttemptWindowStart = DateTime.MinValue;
            this.FailurePasswordAttempt = 0;
            this.FailurePasswordAttemptWindowStart = DateTime.MinValue;
        }

        /// <summary>
        /// The string leaves the Password out, so no log or output this text reaches shows it.
        /// </summary>
        public override string ToString() {
            // String.Format renders a null Username, FiscalCode, Comment or Question as an empty
            // string. For example, a new User gives "Id : 0, Username: , Fiscal Code: , Comment: ,
            // Question: , Creation: " followed by DateTime.MinValue in the current culture's
            // format. Email and Answer are also left out.
            return String.Format("Id : {0}, Username: {1}, Fiscal Code: {2}, Comment: {3}, Question: {4}, Creation: {5}",
                Id, Username, FiscalCode, Comment, Question, DateCreated);
        }
    }
}
