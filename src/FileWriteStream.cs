/*
 * Serializes primitives, vectors, colors, strings and collections into a BinaryWriter, in the
 * layout FileReadStream expects. When the writer is built over a MemoryStream, the buffered bytes
 * stay reachable through ms. FileMgr.saveMemoryStream can then write them to a file once the
 * caller has finished writing.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class FileWriteStream {
	private BinaryWriter bw;
	public MemoryStream ms;
	
	public FileWriteStream(BinaryWriter bw, MemoryStream ms)
	{
		this.bw = bw;
		this.ms = ms;
	}
	
	public FileWriteStream(BinaryWriter bw){
		this.bw = bw;
		// Without a memory stream, ms stays null and there is no buffer to hand to
		// saveMemoryStream.
		this.ms = null;
	}
	
	/// <summary>
	/// These type tags prefix each value in a property table. TYPE_STRING has no initializer, so
	/// its value is 0.
	/// </summary>
	public static int TYPE_INT=1;
	public static int TYPE_STRING;
	public static int TYPE_VECTOR3=3;
	
	public void close()
	{
		bw.Close ();
	}
	
	public void writeByte(byte b)
	{
		bw.Write (b);
	}
	/// <summary>
	/// Stored as a 4-byte int, 1 or 0, so each bool takes four bytes.
	/// </summary>
	public void writeBool(bool b)
	{
		if(b)
			writeInt (1);
		else 
			writeInt (0);
	}
	public void writeInt(int i)
	{
		bw.Write (i);
	}
	
	public void writeFloat(float f)
	{
		bw.Write (f);
	}
	
	public void writePositionAndRotation(Transform t)
	{
		writeVector3(t.position);
		writeQuaternion(t.rotation);
	}
	
	/// <summary>
	/// Unlike writePositionAndRotation, this also writes localScale, giving ten floats in all
	/// instead of seven.
	/// </summary>
	public void writeTransform(Transform t)
	{
		writeVector3(t.position);
		writeQuaternion(t.rotation);
		writeVector3(t.localScale);
	}
	
	public void writeVector2(Vector2 v)
	{
		writeFloat(v.x);
		writeFloat(v.y);
	}
	
	public void writeVector3(Vector3 v)
	{
		writeFloat (v.x);
		writeFloat (v.y);
		writeFloat (v.z);
	}
	
	public void writeQuaternion(Quaternion q)
	{
		writeFloat(q.w);
		writeFloat(q.x);
		writeFloat(q.y);
		writeFloat(q.z);
	}
	
		
	public void writeVector3Array(Vector3[] v)
	{
		// Each array is prefixed by its length so the reader knows how many elements follow.
		writeInt(v.Length);
		for( int ii=0; ii<v.Length; ii++ )
			writeVector3(v[ii]);
	}
	
	public void writeVector2Array(Vector2[] v)
	{
		writeInt(v.Length);
		for( int ii=0; ii<v.Length; ii++ )
			writeVector2(v[ii]);
	}
	
	public void writeFloatArray(float[] f)
	{
		writeInt(f.Length);
		for( int ii=0; ii<f.Length; ii++ )
			writeFloat(f[ii]);
	}
	
	public void writeIntArray(int[] n)
	{
		writeInt(n.Length);
		for( int ii=0; ii<n.Length; ii++ )
			writeInt(n[ii]);
	}
	
	public void writeRGB(Color c)
	{
		// Each channel is scaled by 255 and truncated, so 0.5 becomes 127. Alpha is dropped.
		writeByte ((byte)(c.r * 255f));
		writeByte ((byte)(c.g * 255f));
		writeByte ((byte)(c.b * 255f));
	}
	
	public void writeString(string s)
	{
		// A null string is written as empty, so it reads back as "" and not as null.
		if( s != null )
			bw.Write (s);
		else
			bw.Write (string.Empty);
	}
	
	public void writeStringList(ArrayList list){
		int count = list.Count;
		writeInt(count);
		foreach( string item in list ){
			writeString(item);
		}
	}
	
	public void writeStringList(List<string> list){
		int count = list.Count;
		writeInt(count);
		foreach( string item in list ){
			writeString(item);
		}
	}
	
	public void writeStringTable(Hashtable ht){
		int count = ht.Count;
		writeInt(count);
		IDictionaryEnumerator enumer = ht.GetEnumerator();
		while( enumer.MoveNext() ){
			string table = (string)enumer.Key;
			string text = (string)enumer.Value;
			writeString(table);
			writeString(text);
		}
	}
	
	public void writePropertyTable(Hashtable ht){
		int count = ht.Count;
		writeInt(count);
		IDictionaryEnumerator enumer = ht.GetEnumerator();
		while( enumer.MoveNext() ){
			string key = (string)enumer.Key;
			bw.Write (key);
			// Each value is written as its type tag followed by its data. For example, the int 7
			// becomes tag 1 and then 7.
			if( enumer.Value is System.String ){
				string value = (string)enumer.Value;
				writeInt(TYPE_STRING);
				writeString(value);
			}
			else if( enumer.Value is Vector3 ){
				Vector3 value = (Vector3)enumer.Value;
				writeInt(TYPE_VECTOR3);
				writeVector3(value);
			}
			else if( enumer.Value is System.Int32 ){
				int value = (int)enumer.Value;
				writeInt (TYPE_INT);
				writeInt (value);
			}
		}
	}
}
