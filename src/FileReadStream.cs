/*
 * Reads the binary format written by FileWriteStream, one field at a time, from a wrapped
 * BinaryReader. Callers must read values in the same order and with the same types they were
 * written in. Nothing in the data marks field boundaries except the counts that prefix lists,
 * arrays and tables.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class FileReadStream {
	public BinaryReader	br;
	
	public FileReadStream(BinaryReader br)
	{
		this.br = br;
	}
	
	public long getBytesRemaining()
	{
		// Returns the bytes left before the end of the underlying stream. For example, a 16-byte
		// file read to position 4 leaves 12.
		return br.BaseStream.Length - br.BaseStream.Position;
	}
	
	public void close()
	{
		br.Close ();
	}
	
	public byte readByte()
	{
		byte value = br.ReadByte();
		return value; 
	}
	
	public int readInt()
	{
		int value = br.ReadInt32();
		return value; 
	}
	
	public bool readBool()
	{
		// Booleans are stored as 4-byte ints, and any nonzero value reads as true.
		int value = br.ReadInt32();
		if( value != 0 ){
			return true;
		}
		return false; 
	}
	
	public float readFloat()
	{
		float value = br.ReadSingle();
		return value;
	}
	
	public string readString()
	{
		// BinaryReader strings carry their own length prefix.
		string text = br.ReadString();
		return text;
	}
	
	public ArrayList readStringList()
	{
		ArrayList list = new ArrayList();
		// A leading int gives the number of strings that follow, and a count of zero returns an
		// empty list.
		int count = br.ReadInt32();
		for( int ii=0; ii<count; ii++ ){
			string itemText = readString ();
			list.Add (itemText);
		}
		return list;
	}
	
	public List<string> readGenericStringList()
	{
		List<string> list = new List<string>();
		int count = br.ReadInt32();
		for( int ii=0; ii<count; ii++ ){
			string itemText = readString ();
			list.Add (itemText);
		}
		return list;
	}
	
	public Hashtable readStringTable()
	{
		int count = readInt();
		Hashtable ht = new Hashtable();
		for( int ii=0; ii<count; ii++ ) {
			string table = readString();
			string text = readString();
			ht[table] = text;
		}
		return ht;
	}
	
	public Hashtable readPropertyTable()
	{
		int count = readInt();
		
		Hashtable ht = new Hashtable();
		for( int ii=0; ii<count; ii++ ) {
			string key = readString();
			// Each entry holds a key, an int type tag, and then a value whose layout depends on
			// the tag. The tags come from FileWriteStream.
			int type = readInt();
			if( type == FileWriteStream.TYPE_STRING ){
				string value = readString();
				ht[key] = value;
			}
			else if( type == FileWriteStream.TYPE_VECTOR3 ){
				Vector3 value = readVector3();
				ht[key] = value;
			}
			else if( type == FileWriteStream.TYPE_INT ){
				int value = readInt();
				ht[key] = value;
			}
		}
		return ht;
	}

	public void readPositionAndRotation(Transform t)
	{
		t.position = readVector3 ();
		t.rotation = readQuaternion();
	}	
	
	public Vector2 readVector2()
	{
		Vector2 vector;
		vector.x = readFloat();
		vector.y = readFloat();
		return vector;
	}
	
	public Vector3 readVector3()
	{
		Vector3 vector;
		vector.x = readFloat();
		vector.y = readFloat();
		vector.z = readFloat();		
		return vector;
	}
	
	public Quaternion readQuaternion()
	{
		Quaternion quat;
		// Components are read in w, x, y, z order to match writeQuaternion.
		quat.w = readFloat ();
		quat.x = readFloat ();
		quat.y = readFloat ();
		quat.z = readFloat ();
		return quat;
	}
	
	public Vector3[] readVector3Array()
	{
		int count = readInt();
		// A negative count makes this array allocation throw.
		Vector3[] aa = new Vector3[count];
		for( int ii=0; ii<count; ii++ ){
			aa[ii] = readVector3();
		}
		return aa;
	}

	public Vector2[] readVector2Array()
	{
		int count = readInt();
		Vector2[] aa = new Vector2[count];
		for( int ii=0; ii<count; ii++ ){
			aa[ii] = readVector2();
		}
		return aa;
	}

	public float[] readFloatArray()
	{
		int count = readInt();
		float[] aa = new float[count];
		for( int ii=0; ii<count; ii++ ){
			aa[ii] = readFloat();
		}
		return aa;
	}
	
	public int[] readIntArray()
	{
		int count = readInt();
		int[] aa = new int[count];
		for( int ii=0; ii<count; ii++ ){
			aa[ii] = readInt();
		}
		return aa;
	}
	
	public Color readRGB()
	{
		Color color;
		// Each channel is one byte scaled to the range 0 to 1, so 255 becomes 1.0 and 128 becomes
		// about 0.502. Alpha is not stored and is always set to 1.
		color.r = (float)(readByte()) / 255f;
		color.g = (float)(readByte()) / 255f;
		color.b = (float)(readByte()) / 255f;
		color.a = 1f;
		return color;
	}
	
}
