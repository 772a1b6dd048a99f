/*
 * Uploads local files as a multipart form together with a game id and device fields. The three
 * UploadFiles overloads lead into one another: directory searches become file lists, file lists
 * become full paths, and the bytes of each existing path are added as a binary field named by that
 * path. The upload runs as a coroutine on a singleton GameObject created on first use, and its
 * result is only logged.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class WebFile : MonoBehaviour {
	public struct DirectorySearch {
		public string path;
		public string searchPattern;
		public SearchOption searchOption;
		public DirectorySearch(string path, string searchPattern, SearchOption searchOption) {
			this.path = path;
			this.searchPattern = searchPattern;
			this.searchOption = searchOption;
		}
	}
	
	static FileStream stream;
	static BinaryReader reader;
	static readonly string gameUUID = "YOUR_GAME_UUID";
	static readonly string url = "http://upload.example/WebFileUpload.aspx";
	static WebFile _singleton;
	static WebFile singleton {
		get {
			// Unity's bool conversion is also false after the object is destroyed, so a new one is
			// created in that case too.
			if (!_singleton) {
				var go = new GameObject("_WebFile");
				_singleton = go.AddComponent<WebFile>();
			}
			return _singleton;
		}
	}
	
	public static void UploadFiles(params DirectorySearch[] directorySearches) {
		var fileInfos = new FileInfo[directorySearches.Length][];
		for (int i = 0; i < directorySearches.Length; i++) {
			var ds = directorySearches[i];
			var d = new DirectoryInfo(ds.path);
			fileInfos[i] = d.GetFiles(ds.searchPattern, ds.searchOption);
		}
		UploadFiles(fileInfos);
	}
	
	public static void UploadFiles(params FileInfo[][] fileInfos) {
		int length = 0;
		for (int i = 0; i < fileInfos.Length; i++)
			length += fileInfos[i].Length;
		var filePaths = new string[length];
		int j = 0;
		// Flattens in order, e.g. arrays of 2 and 3 files give 5 paths, with the first array
		// first.
		for (int i = 0; i < fileInfos.Length; i++)
			for (int k = 0; k < fileInfos[i].Length; k++)
				filePaths[j++] = fileInfos[i][k].FullName;
		UploadFiles(filePaths);
	}
	
	public static void UploadFiles(params string[] filePaths) {
		WWWForm form = new WWWForm();
		form.AddField("gameUUID", gameUUID);
		form.AddField("deviceTypePK", (int)iPhoneSettings.generation);
		form.AddField("deviceUUID", iPhoneSettings.uniqueIdentifier);
		var debugLabel = "Uploading files:\n";
		for (int i = 0; i < filePaths.Length; i++) {
			// Missing files are logged and skipped; the rest still upload.
			if (File.Exists(filePaths[i])) {
				form.AddBinaryData(filePaths[i], ReadAllBytes(filePaths[i]));
				debugLabel += filePaths[i] + "\n";
			} else {
				Debug.LogError("ReadFile: " + filePaths[i] + " does not exist");
			}
		}
		Debug.Log(debugLabel);
		// Returns before the upload finishes; callers get no result.
		singleton.StartCoroutine(singleton.CoUpload(form));
	}
	
	IEnumerator CoUpload(WWWForm form) {
		var w = new WWW(url, form);
		yield return w;
		if (w.error != null)
			Debug.LogError("Webfile.Upload failed: " + w.error);
		else
			Debug.Log("Webfile.Upload server response: " + w.text);
	}
	
	static byte[] ReadAllBytes(string fileName) {
		stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		reader = new BinaryReader(stream);
		int fileLength = (int)reader.BaseStream.Length;
		byte[] r = new byte[fileLength];
		reader.Read(r, 0, fileLength);
		reader.Close();
		stream.Close();
		return r;
	}
}
