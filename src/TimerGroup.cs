/*
 * Plain timer group record with id, name and duration, plus a static shared list.
 */
using System.Collections;

public class TimerGroup {
	public static ArrayList ListAll = new ArrayList();
	
	public string id;
	public string name;
	public int duration;
	
	public TimerGroup(){
		
	}
	
}
