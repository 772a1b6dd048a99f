/// <summary>
/// Holds a text string together with its line count.
/// </summary>
public class TextData
{	
	public string txt;
	public int numLines;
}
