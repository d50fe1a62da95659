/*
 * Extends IdDenoDesc with one boolean Check, which is false until a caller sets it.
 */
namespace Intranet.Model.View.Commons
{
    public class IdDnmDscChk: IdDenoDesc
    {
        private bool _Check;

        public bool Check
        {
            get { return _Check; }
            set { _Check = value; }
        }
    }
}
