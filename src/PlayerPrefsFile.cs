/*
 * Keeps saved progress as two in-memory maps, one for strings and one for ints, behind a lazily
 * created singleton. On first access Init moves a save file from an older fixed path if needed. It
 * then reads progress.dat under persistentDataPath, passes the text through Hystory.Decrypt and
 * loads the string and int sections under an XML root. Getters store the default for a missing
 * key, setters change only memory, and Save rewrites the whole file, so callers must call Save
 * after any change they want kept.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class PlayerPrefsFile {
	private static PlayerPrefsFile inst;
	private Dictionary<string, string> valuesString;
	private Dictionary<string, int> valuesInt;

	public PlayerPrefsFile() {
		this.valuesString = new Dictionary<string, string>();
		this.valuesInt = new Dictionary<string, int>();
		Debug.Log(SaveProgressPath);
	}

	/// <summary>
	/// The first use of any static member constructs the instance and loads the file.
	/// </summary>
	private static PlayerPrefsFile Instance {
		get {
			if (inst == null) {
				inst = new PlayerPrefsFile();
				inst.Init();
			}
			return inst;
		}
	}

	private static string SaveProgressPath{ 
		get {
			return System.IO.Path.Combine(Application.persistentDataPath, "progress.dat");
		}
	}

	/// <summary>
	/// Every step runs inside one try: a missing file leaves the maps empty, and any failure logs
	/// warnings and keeps whatever was added before it.
	/// </summary>
	void Init() {
		try {
			string tmp_path = "/data/data/net.dalrivex.tapthecookie/files/progress.dat";
			// The old-path file is copied only when no file exists at the new path, and it is
			// deleted in either case.
			if (File.Exists(tmp_path)) {
				if (!File.Exists(SaveProgressPath)) {
					File.Copy(tmp_path, SaveProgressPath, true);
					Debug.Log("old saves loaded");
				}
				File.Delete(tmp_path);
			}

			if (File.Exists(SaveProgressPath) == false) {
				Debug.Log(SaveProgressPath + " not found!!");
			} else {
				string xmlText = Hystory.Decrypt(File.ReadAllText(SaveProgressPath));

				XmlDocument doc = new XmlDocument();
				// With no resolver set, external DTDs and entities are not fetched while parsing.
				doc.XmlResolver = null;
				doc.LoadXml(xmlText);

				// A document without a root element makes doc["root"] null, and the exception that
				// follows is turned into warnings by the catch below.
				foreach (XmlNode node in doc["root"].ChildNodes) {
					if (node.Name == "string")
						LoadStrings(node);
					if (node.Name == "int")
						LoadInts(node);
				}
			}
		} catch (Exception ex) {
			Debug.LogWarning("Wrong xml: " + SaveProgressPath);
			Debug.LogWarning("Error text: " + ex.Message);
		}
	}

	void LoadStrings(XmlNode mapNode) {
		foreach (XmlNode node in mapNode.ChildNodes) {
			// Add throws on a repeated element name, which ends the load through Init's catch.
			this.valuesString.Add(node.Name, node.InnerText);
		}
	}

	void LoadInts(XmlNode mapNode) {
		foreach (XmlNode node in mapNode.ChildNodes) {
			// int.Parse throws on text that is not an integer, and that is also caught in Init.
			this.valuesInt.Add(node.Name, int.Parse(node.InnerText));
		}
	}

	/// <summary>
	/// Produces a root element holding a string element and an int element, with one child per key;
	/// for example, gold 3 becomes a gold element with text 3 inside int. Keys must be valid XML
	/// names, because CreateNode uses them as element names and throws otherwise.
	/// </summary>
	public static void Save() {
		XmlDocument doc = new XmlDocument();

		doc.LoadXml("<root></root>");



		XmlElement mapElementStrings = doc.CreateElement("string");
		foreach(KeyValuePair<string, string> pair in PlayerPrefsFile.Instance.valuesString) {
			XmlNode tmp = doc.CreateNode(XmlNodeType.Element, pair.Key, "");
			tmp.InnerText = pair.Value;
			mapElementStrings.AppendChild(tmp);
		}

		doc.ChildNodes[0].AppendChild(mapElementStrings);



		XmlElement mapElementInt = doc.CreateElement("int");
		foreach(KeyValuePair<string, int> pair in PlayerPrefsFile.Instance.valuesInt) {
			XmlNode tmp = doc.CreateNode(XmlNodeType.Element, pair.Key, "");
			tmp.InnerText = pair.Value.ToString();
			mapElementInt.AppendChild(tmp);
		}

		doc.ChildNodes[0].AppendChild(mapElementInt);


		// The encrypted text replaces the whole file and is written with the platform's default
		// encoding.
		File.WriteAllText(SaveProgressPath, Hystory.Encrypt(doc.InnerXml), Encoding.Default);
	}

	/// <summary>
	/// Clears everything except gold, noad and the three share flags, and raises gold to at least
	/// 1, so 0 becomes 1. It does not save, so callers follow it with Save.
	/// </summary>
	public static void DeleteAll() {
		int gold = PlayerPrefsFile.GetInt("gold", 1);
		int noad = PlayerPrefsFile.GetInt("noad", 0);
		int sharedT = PlayerPrefsFile.GetInt("sharedT", 0);
		int sharedF = PlayerPrefsFile.GetInt("sharedF", 0);
		int sharedV = PlayerPrefsFile.GetInt("sharedV", 0);

		PlayerPrefsFile.Instance.valuesString.Clear();
		PlayerPrefsFile.Instance.valuesInt.Clear();
		if (gold < 1) {
			gold = 1;
		}
		PlayerPrefsFile.SetInt("gold", gold);
		PlayerPrefsFile.SetInt("noad", noad);
		PlayerPrefsFile.SetInt("sharedT", sharedT);
		PlayerPrefsFile.SetInt("sharedF", sharedF);
		PlayerPrefsFile.SetInt("sharedV", sharedV);
	}

	/// <summary>
	/// A missing key gets the default stored, so a later Save writes it even though it was never
	/// set.
	/// </summary>
	public static string GetString(string name, string defValue) {
		if (!PlayerPrefsFile.Instance.valuesString.ContainsKey(name)) {
			PlayerPrefsFile.Instance.valuesString.Add(name, defValue);
		}
		return PlayerPrefsFile.Instance.valuesString[name];
	}

	public static int GetInt(string name, int defValue) {
		if (!PlayerPrefsFile.Instance.valuesInt.ContainsKey(name)) {
			PlayerPrefsFile.Instance.valuesInt.Add(name, defValue);
		}
		return PlayerPrefsFile.Instance.valuesInt[name];
	}

	/// <summary>
	/// Changes memory only; nothing reaches disk until Save.
	/// </summary>
	public static void SetString(string name, string val) {
		if (!PlayerPrefsFile.Instance.valuesString.ContainsKey(name)) {
			PlayerPrefsFile.Instance.valuesString.Add(name, val);
		} else {
			PlayerPrefsFile.Instance.valuesString[name] = val;
		}
	}

	public static void SetInt(string name, int val) {
		if (!PlayerPrefsFile.Instance.valuesInt.ContainsKey(name)) {
			PlayerPrefsFile.Instance.valuesInt.Add(name, val);
		} else {
			PlayerPrefsFile.Instance.valuesInt[name] = val;
		}
	}

	
}
