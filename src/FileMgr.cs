/*
 * Works out where save files and resources live on the current platform, builds save-slot
 * filenames, and creates, opens and writes those files. The constructor sets the paths in static
 * fields, so an instance must be built before any path-based method works. Saving goes through
 * getSaveGameStream, which buffers in memory, and then saveMemoryStream, which writes that buffer
 * to disk. Loading goes through getLoadGameStream.
 */
using UnityEngine;
using System.IO;

public class FileMgr {
	/// <summary>
	/// Slot 0 is the autosave, and the slots above it are named by number.
	/// </summary>
	public static int AUTOSAVE_INDEX=0;
    public static int MAX_SAVES=6;

	static public string docPath;
	static string resourcesPath;
	
	static string appName="Fate.app";
	static string fileGameData="gameData.bin";
	
	public FileMgr()
	{
		// In the editor and in Windows builds, documents and resources sit in folders beside the
		// data path. Android keeps documents in persistent data instead.
		docPath = Application.dataPath;
		resourcesPath = Application.dataPath;
		if( !Application.isEditor ){
			if( Application.platform == RuntimePlatform.WindowsPlayer ){
				docPath += "/Documents";
				resourcesPath += "/Resources";
			}
			else if(Application.platform == RuntimePlatform.Android ){
				docPath = Application.persistentDataPath;
				resourcesPath += "/Resources";
			}
			else {
				string oldPath;
				oldPath =  docPath.Substring(0, docPath.Length-13)+"Documents";
				MonoBehaviour.print ("Working: " + oldPath);
				docPath = PathFinder.dataPath;
				MonoBehaviour.print ("new path: " + docPath);
				resourcesPath = resourcesPath.Substring(0, resourcesPath.Length-4);
			}
		}
		else {
			docPath += "/Documents";
			resourcesPath += "/Resources";
		}
	}

	/// <summary>
	/// Accepts 0 through MAX_SAVES inclusive and returns null outside that range. For example,
	/// index 0 gives "autosave" and index 3 gives "save3".
	/// </summary>
	string getSaveGameBaseFilename(int index)
	{
		if( index < 0 )
			return null;
		if( index > MAX_SAVES )
			return null;
		if( index == AUTOSAVE_INDEX ) 
			return "autosave";
		return "save" + index;
	}

	public string getSaveGameWorldFilename(int index)
	{
		string filename = getSaveGameBaseFilename(index);
		// For index 3 this yields "save3_world.bin".
		return filename + "_world.bin";
	}
	
	public string getSaveGamePlayerFilename(int index)
	{
		string filename = getSaveGameBaseFilename(index);
		return filename + "_player.bin";
	}

	public string getDocFullPath(string filename)
	{
		return docPath + "/" + filename;
	}
	
	public string getFileGameData()
	{
		return fileGameData;
	}
	
	public string getDocPath()
	{
		return docPath;
	}
	
		
	public string getResourcesPath()
	{
		return resourcesPath;
	}
	
	public bool isEditor()
	{
		return Application.isEditor;
	}
	
	public void createNewGame()
	{
		string playerFilename = getSaveGamePlayerFilename(AUTOSAVE_INDEX);
		
		string filename = docPath + "/" + playerFilename;
		
		Debug.Log ("Create New Game: " + filename);
		
		FileStream fs;
		BinaryWriter br;	
	
		// FileMode.Create truncates any existing autosave player file.
		fs = new FileStream(filename, FileMode.Create );                    
		br = new BinaryWriter(fs);
		// Writes four 32-bit ints, so the new file is 16 bytes long.
		for( int ii=0; ii<4; ii++ ){
			int value = 10;
			br.Write(value);
		}                    
       	br.Close();
	}
				
	/// <summary>
	/// Compares the last-write times of slots 0 to MAX_SAVES-1 and returns the index of the newest
	/// file, or -1 when none exist. The strict greater-than means a tie keeps the lower index.
	/// </summary>
	public int getMostRecentGameIndex(){
		long maxTicks=0;
		int mostRecentIndex = -1;
		for( int ii=0; ii<MAX_SAVES; ii++ ){
			string playerGame = getSaveGamePlayerFilename(ii);
			string fileName = docPath + "/" + playerGame;
			
			if( File.Exists(fileName) == true ) { 
				FileInfo info = new FileInfo(fileName);
				long ticks = info.LastWriteTimeUtc.Ticks;
				MonoBehaviour.print ("file: " + fileName + ", ticks: " + ticks);
				if( ticks > maxTicks ){
					maxTicks = ticks;
					mostRecentIndex = ii;
				}
			}	
			else {
				MonoBehaviour.print ("file: " + fileName + " does not exist");
			}
		}
		return mostRecentIndex;
	}
	
	public FileReadStream getLoadGameStream(string filename)
	{
		string fullpath = docPath + "/" + filename;
		if( File.Exists( fullpath ) == false ){
			Debug.Log ("File does not exist: " + fullpath);
			return null;
		}
		
		Debug.Log ("Loading " + fullpath);
		FileStream fs = new FileStream( fullpath , FileMode.Open, FileAccess.Read );                    
		BinaryReader br = new BinaryReader(fs);
		
		// The caller owns the open file and must close it through the returned stream. A missing
		// file returns null instead.
		FileReadStream frs = new FileReadStream(br);
		return frs;
	}
	
	public FileWriteStream getSaveGameStream()
	{
		MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);
		
		FileWriteStream fws = new FileWriteStream(bw, ms);
		return fws;
	}
	
	public void saveMemoryStream(MemoryStream ms, string filename)
	{
		string fullPath = docPath + "/" + filename;
		FileStream fs = new FileStream(fullPath, FileMode.Create );                    
		BinaryWriter bw = new BinaryWriter(fs);
		// Writing a byte array copies the raw bytes with no length prefix, so the file holds
		// exactly the buffered data.
		bw.Write (ms.ToArray());
		bw.Close ();
	}

	public GameDataLoader loadGameData()
	{
		MonoBehaviour.print("*****LOADING GAME DATA*****");
		GameDataLoader loader = new GameDataLoader();
		loader.readGameData("gameData");
		return loader;
	}
}
