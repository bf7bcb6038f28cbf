/// <summary>
/// Formats an integer with thousands grouping and no decimals, for example 1234567 as 1,234,567.
/// </summary>
public class ApplicationHelper
{
    public static string FormatCurrency(int value)
    {
        return string.Format("{0:#,##0}", value);
    }
}
