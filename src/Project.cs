/*
 * Saves the controls found in the open scene as XML files under the app's persistent data folder,
 * and lists the saved projects. Save serializes the XML of every ControlData into a new
 * ProjectXml. Rename rewrites an existing file under a new name, and Load reads every readable
 * file back, newest first. current is a static slot that keeps its value across scene loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class Project
{
    public const string Folder = "/Projects/";

    public static ProjectXml current;

    public static void Rename(ProjectXml xml, string name)
    {
		xml.name = name;
		FileStream stream = File.Create(xml.path);
		XmlSerializer serializer = new XmlSerializer(typeof(ProjectXml));
		serializer.Serialize(stream, xml);
		stream.Close();
	}

	static string PathForName(string name)
	{
		string path = Application.persistentDataPath + Folder;
		Directory.CreateDirectory(path);
		// If Robot.xml already exists, this tries Robot0.xml, Robot1.xml and so on, and uses the
		// first free name.
		path += name;
		if (File.Exists(path + ".xml"))
		{
			int i = 0;
			while (File.Exists(path + i + ".xml"))
				i++;
			path += i;
		}
		path += ".xml";
		return path;
	}

	public static ProjectXml Save(string name, string path)
	{
		// A null path gets a fresh unique file; otherwise the file at the given path is
		// overwritten.
		if (path == null) path = PathForName(name);

		ProjectXml xml = new ProjectXml();
		xml.path = path;
		xml.name = name;

		ControlData[] controls = UnityEngine.Object.FindObjectsOfType<ControlData>();
		foreach(ControlData control in controls)
		{
			xml.controls.Add(control.CreateControlXml(null));
		}

		FileStream stream = File.Create(path);
		XmlSerializer serializer = new XmlSerializer(typeof(ProjectXml));
		serializer.Serialize(stream, xml);
		stream.Close();

		return xml;
	}

	public static List<ProjectXml> Load()
	{
        List<ProjectXml> list = new List<ProjectXml>();
        string[] files;
        try
        {
            Debug.Log("path=" + Application.persistentDataPath + Folder);
            // If the folder is missing or cannot be read, the exception is logged and an empty
            // list is returned.
            files = Directory.GetFiles(Application.persistentDataPath + Folder, "*.xml", SearchOption.TopDirectoryOnly);
        }
        catch (Exception e)
        {
            Debug.Log("Load exception: " + e.Message);
            return list;
        }

		foreach (string file in files)
		{
			try
			{
				using FileStream stream = File.Open(file, FileMode.Open);
				XmlSerializer serializer = new XmlSerializer(typeof(ProjectXml));
				ProjectXml project = (ProjectXml)serializer.Deserialize(stream);
				project.path = file;
				// path and date are not stored in the XML; both come from the file itself.
				project.date = File.GetLastWriteTime(file);
				list.Add(project);
				stream.Close();
			}
			catch (Exception)
			{
			}
		}

		// Negating the comparison sorts the list newest first.
		list.Sort((x, y) => -x.date.CompareTo(y.date));

		return list;
	}
}
