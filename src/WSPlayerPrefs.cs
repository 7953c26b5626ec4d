using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// This is an alternative implementation of the Unity PlayerPrefs class.
/// This allow have a save per game (through new WSPlayerPrefs(GameID))
/// 
/// If a file is corrompt (non auhorized character?, a line without = ?)
/// </summary>
/// 
public class WSPlayerPrefs {
	// Some attribut for having an id per game :
	string fileName;
	IDictionary<string, string> dico = new Dictionary<string, string>();
	
	/// <summary>
	/// Create or retrieve the file <paramref name="name"/> and load its content.
	/// This constructor is the only way to access (allow saves and loads) these save files
	/// </summary>
	/// <param name="name">
	/// File name to check in game save folder
	/// </param>
	public WSPlayerPrefs(string name) {
		IsCorrupted = false;
		fileName = PlatformConfig.GameSavePath + "/" + name + ".txt";
		Load();
	}

	/// <summary>
	/// Sum of the character codes of the file text, line breaks included. It stays 0 when no file
	/// exists. Example: "a = 1" plus '\n' gives 97+32+61+32+49+10 = 281.
	/// </summary>
	public long Checksum { get; private set; }
	public string FileName {
		get { return fileName; }
	}
	/// <summary>
	/// Set by a line without '=' or by an unparsable number. Only the constructor clears it, so
	/// once set it stays true for this object.
	/// </summary>
	public bool IsCorrupted { get; private set; }
	
	private void Load() {
		dico.Clear();
		// A missing file loads as empty and is not marked corrupted.
		if (!File.Exists(fileName)) {
			return;
		}

		string fileContent = File.ReadAllText(fileName);

		// Computed on the raw text, so a hand-edited file with other spacing sums differently from
		// what Save would write for the same entries.
		Checksum = 0;
		foreach (char c in fileContent.ToCharArray()) {
			Checksum += (int)c;
		}
				
		// A trailing '\r' is removed by the Trim below, so files with CRLF line ends load too.
		string[] keys = fileContent.Split('\n');
		char[] separator = { '=' };
		foreach (string keyvalue in keys) {
			// At most two parts, so a value may contain '=' but a key cannot. Neither may contain
			// a line break.
			string[] content = keyvalue.Split(separator, 2);
			for (int i = 0; i < content.Length; ++i) {
				content[i] = content[i].Trim();
			}
            
			// Empty line, ignore it in save (and transform it in blank line when saving) 
			if (string.IsNullOrEmpty(content[0])) {
				continue;
			}
			
			// If a line does not have the "=" sign then the file cannot be read programmaticaly (error in save?)
			if (content.Length != 2) {
				IsCorrupted = true;
				continue;
			}
			
			// With duplicate keys the last line wins.
			dico[content[0]] = content[1];
		}
	}

	/// <summary>
	/// Save the file.
	/// </summary>
	public void Save() {
		StringBuilder content = new StringBuilder();
		foreach (KeyValuePair<string, string> item in dico) {
			// Values must not be null, since Trim is called on each. Surrounding whitespace is
			// lost on save.
			content.AppendLine(item.Key.Trim() + " = " + item.Value.Trim());
		}
		// Create Directory
		Directory.CreateDirectory(Path.GetDirectoryName(fileName));
		File.WriteAllText(fileName, content.ToString());

		// Recomputed from the written text, so it matches what a later Load of this file computes.
		Checksum = 0;
		foreach (char c in content.ToString().ToCharArray()) {
			Checksum += (int)c;
		}
	}

	/// <summary>
	/// fileName switches before the move, so later saves go to the new path even when no old file
	/// exists or the move throws.
	/// </summary>
	public void Move(string newFileName) {
		newFileName = PlatformConfig.GameSavePath + "/" + newFileName + ".txt";
		string oldFileName = fileName;
		fileName = newFileName;
		if (!File.Exists(oldFileName)) {
			return;
		}

		// Create directory and move file
		Directory.CreateDirectory(Path.GetDirectoryName(newFileName));
		File.Move(oldFileName, newFileName);
		// Removes folders the move left empty.
		CleanDirectory(oldFileName);
	}

	/// <summary>
	/// Delete all empty directory into the file name directory.
	/// </summary>
	static private void CleanDirectory(string fileName) {
		// Walks up from the file's folder deleting each empty one, and stops at the first folder
		// that still holds a file or subfolder.
		for (string directory = Path.GetDirectoryName(fileName); Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0; directory = Path.GetDirectoryName(directory)) {
			Directory.Delete(directory);
		}
	}

	/// <summary>
	/// Save the specific key to a int value.
	/// </summary>
	/// <param name="key">
	/// Key.
	/// </param>
	/// <param name="value">
	/// Value.
	/// </param>
	public void SetInt(string key, int value) {
		// The invariant culture keeps the number readable on devices with other number formats.
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Return an int value associated to the key. Return zero value if not available
	/// </summary>
	/// <returns>
	/// The int value.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public int GetInt(string key) {
		return GetInt(key, 0);
	}

	/// <summary>
	/// Return an int value associated to the key. Return defaultValue if not available
	/// </summary>
	/// <returns>
	/// The int value.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='defaultValue'>
	/// Default value.
	/// </param>
	/// <remarks>
	/// If the value is not an int value (not numeric string), the corrputed property is set to true and defaultValue is returned
	/// </remarks>
	public int GetInt(string key, int defaultValue) {
		string retour = GetString(key);
		// A key stored with an empty value returns the default without marking corruption.
		if (string.IsNullOrEmpty(retour)) {
			return defaultValue;
		}
		int value;
		if (!int.TryParse(retour, out value)) {
			value = defaultValue;
			IsCorrupted = true;
		}
		return value;
	}

	/// <summary>
	/// Save the specific key to a float value.
	/// </summary>
	/// <param name="key">
	/// Key.
	/// </param>
	/// <param name="value">
	/// Value.
	/// </param>
	public void SetFloat(string key, float value) {
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Return an float value associated to the key. Return zero value if not available
	/// </summary>
	/// <returns>
	/// The float value.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public float GetFloat(string key) {
		return GetFloat(key, 0.0f);
	}

	/// <summary>
	/// Return an float value associated to the key. Return defaultValue if not available
	/// </summary>
	/// <returns>
	/// The float value.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='defaultValue'>
	/// Default value.
	/// </param>
	/// <remarks>
	/// If the value is not an float value (not numeric string), the corrputed property is set to true and defaultValue is returned
	/// </remarks>
	public float GetFloat(string key, float defaultValue) {
		string retour = GetString(key);
		if (string.IsNullOrEmpty(retour)) {
			return defaultValue;
		}
		float value;
		// Parsed with the invariant culture to match SetFloat, so "1.5" reads back under any
		// locale.
		if (!float.TryParse(retour, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
			value = defaultValue;
			IsCorrupted = true;
		}
		return value;
	}

	/// <summary>
	/// Save the specific key to a string value.
	/// </summary>
	/// <param name="key">
	/// Key.
	/// </param>
	/// <param name="value">
	/// Value.
	/// </param>
	public void SetString(string key, string value) {
		// Every setter rewrites the whole file at once.
		dico[key] = value;
		Save();
	}

	/// <summary>
	/// Return an string value associated to the key. Return string.Empty if not available
	/// </summary>
	/// <returns>
	/// The string value.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public string GetString(string key) {
		return GetString(key, string.Empty);
	}

	/// <summary>
	/// Return an string value associated to the key. Return defaultValue if not available
	/// </summary>
	/// <returns>
	/// The string value.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='defaultValue'>
	/// Default value.
	/// </param>
	public string GetString(string key, string defaultValue) {
		if (!dico.ContainsKey(key)) {
			return defaultValue;
		}
		return dico[key];
	}

	/// <summary>
	/// Determines if the key is present.
	/// </summary>
	/// <returns>
	/// true, if key exists, false otherwise.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public bool HasKey(string key) {
		return dico.ContainsKey(key);
	}

	/// <summary>
	/// Delete the key from this save file
	/// </summary>
	/// <remarks>
	/// This will save the file
	/// </remarks>
	public void DeleteKey(string key) {
		// Saves even when the key was absent.
		dico.Remove(key);
		Save();
	}

	/// <summary>
	/// Delete all key from this save file.
	/// </summary>
	public void DeleteAll() {
		// Deletes the file rather than writing an empty one. Checksum keeps its last value.
		dico.Clear();
		if (File.Exists(fileName)) {
			File.Delete(fileName);
		}
	}
}
