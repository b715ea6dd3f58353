/// <summary>
/// Carries two unit-system flags, UKUnits and USUnits, both false when new.
/// </summary>
public class UnitsWrapprtDTO
{
    public bool UKUnits;
    public bool USUnits;

    public UnitsWrapprtDTO()
    {

    }

}
