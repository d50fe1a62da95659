/// <summary>
/// Web address tied to an object by a decimal IdObject and stored as three separate strings,
/// Scheme, SchemePart and Address; nothing here parses them or joins them.
/// </summary>
public class Url
{
    private decimal _IdObject;
    private string _Scheme;
    private string _SchemePart;
    private string _Address;

    public decimal IdObject
    {
        get { return _IdObject; }
        set { _IdObject = value; }
    }

    public string Scheme
    {
        get { return _Scheme; }
        set { _Scheme = value; }
    }

    public string SchemePart
    {
        get { return _SchemePart; }
        set { _SchemePart = value; }
    }

    public string Address
    {
        get { return _Address; }
        set { _Address = value; }
    }
}
