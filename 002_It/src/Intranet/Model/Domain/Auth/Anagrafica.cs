/*
 * Holds a person's record: CodiceFiscale, Nome, Cognome, Foto and an optional DefaultResourceId.
 * It is a serializable value object with two constructors and a ToString that prints every field.
 */
using System;

namespace Intranet.Model.Domain.Auth
{
    [Serializable]
    public class Anagrafica
    {

        private string cf;
        private string nome;
        private string cognome;
        private string foto;
        private decimal? defaultResourceId;

        public string CodiceFiscale
        {
            get { return cf; }
            set { cf = value; }
        }

        public string Nome
        {
            get { return nome; }
            set { nome = value; }
        }

        public string Cognome
        {
            get { return cognome; }
            set { cognome = value; }
        }

        public string Foto
        {
            get { return foto; }
            set { foto = value; }
        }

        public decimal? DefaultResourceId
        {
            get { return defaultResourceId; }
            set { defaultResourceId = value; }
        }

        /// <summary>
        /// The empty constructor leaves every field null; DefaultResourceId is not assigned here
        /// and stays null as a nullable default.
        /// </summary>
        public Anagrafica ()
	    {
            this.CodiceFiscale = null;
            this.Nome = null;
            this.Cognome = null;
            this.Foto = null;
	    }

        /// <summary>
        /// Mind the parameter order: nome and cognome come first, while the value stored in
        /// CodiceFiscale is the third argument.
        /// </summary>
        public Anagrafica(string nome, string cognome, string codicefiscale, string foto, decimal? defaultresourceid)
        {
            this.CodiceFiscale = codicefiscale;
            this.Nome = nome;
            this.Cognome = cognome;
            this.Foto = foto;
            this.DefaultResourceId = defaultresourceid;
        }

          /// <summary>
          /// String.Format prints null values as empty text, so a default-built instance renders as
          /// "[Anagrafica - CF: ; Nome: ; Cognome: ; Foto: ; Resource: ;]".
          /// </summary>
          public override string ToString()
          {
              return String.Format("[Anagrafica - CF: {0}; Nome: {1}; Cognome: {2}; Foto: {3}; Resource: {4};]", CodiceFiscale, Nome, Cognome, Foto, DefaultResourceId);
          }



    }
}
