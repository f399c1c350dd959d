using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A date and time that both the data assets and the JSON configuration can hold: it is kept as
/// text ("yyyy-MM-dd HH:mm:ss", or any form DateTime parses invariantly) and read back as a date.
/// The text carries no time zone; each caller decides whether it means local time or UTC.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class SerializableDateTime
{
	[SerializeField]
	[JsonProperty]
	private string m_dateTime;

	/// <summary>
	/// Null when no date is set or the text is not a date.
	/// </summary>
	public DateTime? Date
	{
		get
		{
			DateTime parsed;
			if (!string.IsNullOrEmpty(m_dateTime) &&
				DateTime.TryParse(m_dateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
			{
				return parsed;
			}
			return null;
		}
	}
}
