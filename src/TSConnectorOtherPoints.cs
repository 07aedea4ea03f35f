using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Refers to a point on a connector by lane, connector index and point index. A value of -1 means
/// unset.
/// </summary>
[System.Serializable]
public class TSConnectorOtherPoints  {

	/// <summary>
	/// id of the lane of the connector
	/// </summary>
	[XmlElement("a1")]
	public int lane = -1;
	/// <summary>
	/// index of the connector 
	/// </summary>
	[XmlElement("a2")]
	public int connector = -1;
	/// <summary>
	/// index point on connector
	/// </summary>
	[XmlElement("a3")]
	public int pointIndex = -1;
}
