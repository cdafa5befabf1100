/// <summary>
/// Table indexes of the tables loaded once per row type.
/// </summary>
public static class DataTableType
{
    public const int buff = 0;
}
