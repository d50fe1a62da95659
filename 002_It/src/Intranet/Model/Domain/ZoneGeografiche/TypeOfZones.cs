/*
 * Numbers the kinds of geographical zone from 1, so no member has the default value 0.
 */
namespace Intranet.Model.Domain.ZoneGeografiche
{
    public enum TypeOfZones
    {
        Comuni = 1,
        Unioni = 2,
        Province = 3,
        Regioni = 4,
        Stati = 5,
        Amministrative = 6,
        Socio_Culturali = 7
    }
}
