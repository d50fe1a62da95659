/*
 * Content Object extended with a Url link, which is null until assigned.
 */
namespace Intranet.Model.View.Objects
{
    public class ObjectUrl : Domain.Objects.Object
    {
        private Url _Link;

        public Url Link
        {
            get { return _Link; }
            set { _Link = value; }
        }
    }
}
