/*
 * Document views that carry text: DocumentoText adds a Text object to Documento, and
 * DocumentoTextDateTo adds the dates DataEmissioneTo and DataTermineTo to that.
 */
using System;
using Intranet.Model.Domain.Objects;

namespace Intranet.Model.View.PressAndCo
{
    public class DocumentoText: Intranet.Model.Domain.Documenti.Documento
    {
        private Text _Text;

        public Text Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
    }

    public class DocumentoTextDateTo : DocumentoText
    {
        /// <summary>
        /// Both dates are non-nullable, so unset values read as DateTime.MinValue.
        /// </summary>
        private DateTime _DataEmissioneTo;
        private DateTime _DataTermineTo;

        public DateTime DataEmissioneTo
        {
            get { return _DataEmissioneTo; }
            set { _DataEmissioneTo = value; }
        }

        public DateTime DataTermineTo
        {
            get { return _DataTermineTo; }
            set { _DataTermineTo = value; }
        }
    }
}
