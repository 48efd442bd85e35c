/*
 * Returns the Description attribute text of a Versions value through reflection, or an empty
 * string when the value has none.
 */
using System.ComponentModel;

public static class VersionsExtensions
{
	public static string ToDescriptionString(this Versions val)
	{
		DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
		return attributes.Length > 0 ? attributes[0].Description : string.Empty;
	}
}
