using UnityEngine;

/// <summary>
/// Marks a string field whose value is a key of the app configuration (read through
/// AppConfiguration), not text to show. This is a marker with no data; only its presence matters.
/// </summary>
public class ConfigurationKeyAttribute : PropertyAttribute
{
	public ConfigurationKeyAttribute()
	{
	}
}
