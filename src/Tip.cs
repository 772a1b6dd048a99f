/*
 * Plain tip record with text and a tutorial flag; static lists hold all tips and quick tips.
 */
using System.Collections;
using System.Xml.Serialization;

public class Tip {
	public static ArrayList ListAll = new ArrayList();
	public static ArrayList ListQuickTips = new ArrayList();
	
	public string id;
	public string name;
	public TextData tipText;
	public bool tutorialOnly;//only appears when tutorial is enabled
	
	public Tip(){
		
	}
}
