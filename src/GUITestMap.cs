/*
 * Draws a three-button menu that leads to scene 1, and Start must run first so that docPath holds
 * the base folder for the Resources files. New Game loads only if newgame.txt exists, Continue
 * loads directly, and Download saves two files first.
 */
using UnityEngine;
using System.IO;

public class GUITestMap : MonoBehaviour 
{
	private string docPath;

	// Use this for initialization
	void Start () 
	{
		docPath = Application.dataPath;
		if (!Application.isEditor)
		{
			// remove Data
			docPath = docPath.Substring (0, docPath.Length - 4) + "Documents";
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnGUI () 
	{
		if(GUI.Button( new Rect( 170f, 40f, 180f, 60f ), "New Game" ))
		{
			string filename = docPath + @"/Resources/newgame.txt";
			
			// The stream is opened only to confirm that the file exists, and its contents are
			// never read.
			FileStream fileStr = File.Exists ( filename ) ? new FileStream ( filename, FileMode.Open ) : null;
					
			if ( fileStr != null )
			{
				print("found it");
				fileStr.Close();
				Application.LoadLevel(1);
			}
		}
		else if(GUI.Button( new Rect( 170f, 120f, 180f, 60f ), "Continue" ))
		{
			Application.LoadLevel(1);
		}
		else if(GUI.Button( new Rect( 170f, 200f, 180f, 60f ), "Download" ))
		{
			WWW www = new WWW ( "http://www.test-maps.example/testmap.fbx" );
			
			// Polls until the request finishes, so OnGUI returns only after the download
			// completes.
			while (!www.isDone)
			{} // do nothing
			
			if (!string.IsNullOrEmpty(www.error))
			{
				// On an error, nothing is written and no scene loads.
				print(www.error);
				return;
			}
			//load to local filecache
			string filename = docPath + @"/Resources/testmap.fbx";
			// FileMode.Create overwrites any cached copy.
			FileStream fileStr = new FileStream ( filename, FileMode.Create );
			int len = www.bytes.Length;
			for(int i=0; i<len; i++)
			{
				fileStr.WriteByte(www.bytes[i]);
			}
			fileStr.Close();
			
			print("downloaded fbx");
			www = new WWW ( "http://www.test-maps.example/testmap_all.png" );
			
			while (!www.isDone)
			{} // do nothing
			
			// If this second request fails, the fbx written above stays on disk.
			if (!string.IsNullOrEmpty(www.error))
			{
				print(www.error);
				return;
			}
			//load to local filecache
			filename = docPath + @"/Resources/testmap_all.png";
			fileStr = new FileStream ( filename, FileMode.Create );
			len = www.bytes.Length;
			for(int i=0; i<len; i++)
			{
				fileStr.WriteByte(www.bytes[i]);
			}
			fileStr.Close();
			
			print("downloaded png");
			Application.LoadLevel(1);
		}
	}
	
	public void downloadOBJ () {}
}
