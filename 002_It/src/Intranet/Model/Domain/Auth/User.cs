using System;
using System.Collections.Generic;

namespace Intranet.Model.Domain.Auth {
    /// <summary>
    /// Serializable, so changing or renaming private fields can break previously serialized
    /// instances.
    /// </summary>
    [Serializable]
    public class User {

        //
        // Dati relativi al login.
        //
        private decimal hz;
        private string ia;
        /// <summary>Codice fiscale dell'utente.</summary>
        private string ib;
        private string ic;
        private string ie;
        private string ig;
        private string ih;
        /// <summary>
        /// These DateTime fields default to DateTime.MinValue unless set; only LastUsernameChange
        /// is nullable and can be null.
        /// </summary>
        private DateTime ii;
        private DateTime ij;
        private DateTime ik;
        private DateTime il;
        private DateTime im;
        private DateTime? io;
        private bool ip;
        private bool iq;
        private bool ir;
        private bool it;
        private string iu;
        private int iv;
        private DateTime iw;
        private int ix;
        private DateTime iy;
        /// <summary>
        /// Permissions is not initialised by the constructor, so it stays null until assigned.
        /// </summary>
        private List<Permission> iz;
        private Resource ja;
        private Anagrafica jb;
        public decimal Id {
            get {
                return this.hz;
            }
            set {
                this.hz = value;
            }
        }

        /// <summary>Username dell'utente.</summary>
        public string Username {
            get {
                return this.ia;
            }
            set {
                this.ia = value;
            }
        }

        /// <summary>Codice fiscale dell'utente.</summary>
        public string FiscalCode {
            get {
                return this.ib;
            }
            set {
                this.ib = value;
            }
        }

        public string Email {
            get {
                return this.ic;
            }
            set {
                this.ic = value;
            }
        }

        public string Password {
            get {
                return this.ie;
            }
            set {
                this.ie = value;
            }
        }

        public string Question {
            get {
                return this.ig;
            }
            set {
                this.ig = value;
            }
        }

        public string Answer {
            get {
                return this.ih;
            }
            set {
                this.ih = value;
            }
        }

        public DateTime DateCreated {
            get {
                return this.ii;
            }
            set {
                this.ii = value;
            }
        }

        public DateTime LastLogin {
            get {
                return this.ij;
            }
            set {
                this.ij = value;
            }
        }

        public DateTime LastActivity {
            get {
                return this.ik;
            }
            set {
                this.ik = value;
            }
        }

        public DateTime LastPasswordChange {
            get {
                return this.il;
            }
            set {
                this.il = value;
            }
        }

        public DateTime LastLockout {
            get {
                return this.im;
            }
            set {
                this.im = value;
            }
        }

        public DateTime? LastUsernameChange {
            get {
                return this.io;
            }
            set {
                this.io = value;
            }
        }

        public bool Approved {
            get {
                return this.ip;
            }
            set {
                this.ip = value;
            }
        }

        public bool Disabled {
            get {
                return this.iq;
            }
            set {
                this.iq = value;
            }
        }

        public bool DisableUsernameChange {
            get {
                return this.ir;
            }
            set {
                this.ir = value;
            }
        }

        public bool IsGarvanex {
            get {
                return this.it;
            }
            set {
                this.it = value;
            }
        }

        public string Comment {
            get {
                return this.iu;
            }
            set {
                this.iu = value;
            }
        }

        public int FailurePasswordAttempt {
            get {
                return this.iv;
            }
            set {
                this.iv = value;
            }
        }

        public DateTime FailurePasswordAttemptWindowStart {
            get {
                return this.iw;
            }
            set {
                this.iw = value;
            }
        }

        public int FailureAnswerAttempt {
            get {
                return this.ix;
            }
            set {
                this.ix = value;
            }
        }

        public DateTime FailureAnswerAttemptWindowStart {
            get {
                return this.iy;
            }
            set {
                this.iy = value;
            }
        }

        public List<Permission> Permissions {
            get {
                return this.iz;
            }
            set {
                this.iz = value;
            }
        }

        /// <summary>Risorsa associata all'utente.</summary>
        public Resource Resource {
            get {
                return this.ja;
            }
            set {
                this.ja = value;
            }
        }

        public Anagrafica DatiAnagrafici {
            get {
                return this.jb;
            }
            set {
                this.jb = value;
            }

        }

        /// <summary>
        /// Only DatiAnagrafici gets a fresh object here; Resource and Permissions stay null.
        /// </summary>
        public User() {
            DatiAnagrafici = new Anagrafica();
            this.Username = null;
            this.Password = null;
            // DateTime.MinValue marks "not set" for the creation date and both attempt windows,
            // with both attempt counters starting at zero.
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
            return String.Format("Id : {0}, Username: {1}, Fiscal Code: {2}, Comment: {3}, Question: {4}, Creation: {5}",
                Id, Username, FiscalCode, Comment, Question, DateCreated);
        }
    }
}
