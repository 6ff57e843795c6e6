/*
 * Defines the XML layout of a saved project: a project root element with a name attribute and a
 * controls list of control elements. Each control stores its type, index, position and alignment
 * as attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// XmlInclude lets the serializer read and write these two subtypes inside the controls list.
/// </summary>
[XmlInclude(typeof(MotorData.MotorXml))]
[XmlInclude(typeof(DriveData.DriveXml))]
public class ControlXml
{
	public enum HorizontalAlign
	{
		Left,
		Center,
		Right
	}

	public enum VerticalAlign
	{
		Bottom,
		Center,
		Top
	}

	[XmlAttribute("type")]
	public string type;
	[XmlAttribute("index")]
	public int index;
	[XmlAttribute("x")]
	public int x;
	[XmlAttribute("y")]
	public int y;
	[XmlAttribute("alignx")]
	public HorizontalAlign alignx;
	[XmlAttribute("aligny")]
	public VerticalAlign aligny;
}

[XmlRoot("project")]
public class ProjectXml
{
	[XmlIgnore]
	public string path;
	[XmlIgnore]
	public DateTime date;
	[XmlAttribute("name")]
	public string name;
	[XmlArray("controls")]
	[XmlArrayItem("control")]
	public List<ControlXml> controls = new List<ControlXml>();
}
