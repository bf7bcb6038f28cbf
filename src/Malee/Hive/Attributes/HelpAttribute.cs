using UnityEngine;

namespace Malee.Hive.Attributes
{
	/// <summary>
	/// Shows a help text above a field in the inspector.
	/// </summary>
	public class HelpAttribute : PropertyAttribute
	{
		public readonly string text;

		public HelpAttribute(string text)
		{
			this.text = text;
		}
	}
}
