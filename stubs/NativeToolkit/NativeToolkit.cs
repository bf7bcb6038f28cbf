// Stands in for the Native Toolkit plug-in (NativeToolkit): the device's country comes from the current culture.
using System.Globalization;

public static class NativeToolkit
{
	public static string GetCountryCode()
	{
		string name = CultureInfo.CurrentCulture.Name;
		int dash = name.LastIndexOf('-');
		return dash > 0 && dash < name.Length - 1 ? name.Substring(dash + 1) : "US";
	}
}
