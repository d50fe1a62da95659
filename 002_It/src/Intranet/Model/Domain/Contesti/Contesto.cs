namespace Intranet.Model.Domain.Contesti
{
    /// <summary>
    /// Not Serializable; getContextByResource fills only Id, so every other property stays null.
    /// </summary>
    public class Contesto
    {
        #region PROPERTIES
        private decimal jk;
        private string jl;
        private string jm;
        private string jn;
        public decimal Id{
            get{ return jk; }
            set{ jk = value; }
        }
        public string Denominazione
        {
            get { return jl; }
            set { jl = value; }
        }
        public string Website
        {
            get { return jm ; }
            set { jm = value; }
        }
        public string WebsiteAlias
        {
            get { return jn ; }
            set { jn = value; }
        }
        #endregion
    }
}
