/*
 * Unity property attribute that stores the name of another property.
 */
using UnityEngine;

namespace Common
{
	public class ShowWhenAttribute : PropertyAttribute
	{
		public readonly string PropertyName;

		public ShowWhenAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}
	}
}
