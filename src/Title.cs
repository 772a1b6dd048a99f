/*
 * Plain title record tied to a faction id and value, with a static shared list.
 */
using System.Collections;
using System.Xml.Serialization;

public class Title {
	public static ArrayList ListAll = new ArrayList();
	
	public string id;
	public string name;
	public string factionId;
	public int value;
	
	public Title(){
		
	}
	
}
