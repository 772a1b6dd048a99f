/*
 * Three cyclers keep an index into arrays and step it forward or back with wraparound, returning
 * the entry at the new position. ArrayCycler walks a string array. IntValueCycler and
 * FloatValueCycler pair display labels with numeric values: they step over the length of the value
 * array and read the label at the same index.
 */
using UnityEngine;

public class ArrayCycler {

	public string[] myData;
		
	int currentIndex;

	int size;
		
	public ArrayCycler(string[] data) {
		myData = data;

		size = myData.Length;
		currentIndex = 0;
	}

	/// <summary>
	/// Indices at or beyond size are ignored and the current position is kept.
	/// </summary>
	public void setIndex(int i) {
		if(i < size) {
			currentIndex = i;
		}
	}

	public string reset() {
		setIndex(0);
		return getValue();
	}
	

	public string getValue() {
		return myData[currentIndex];
	}

	/// <summary>
	/// Wraps to 0 after the last entry, so with three entries index 2 steps to 0.
	/// </summary>
	public string next() {
		currentIndex++;
		
		if(currentIndex >= size) {
			currentIndex = 0;
		}
		
		return getValue();
	}
	
	/// <summary>
	/// Wraps to the last entry when stepping back from 0, so with three entries 0 steps to 2.
	/// </summary>
	public string previous() {
		currentIndex--;
		
		if(currentIndex < 0) {
			currentIndex = size - 1;
		}
		
		return getValue();
	}

}

public class IntValueCycler {

	public string[] myDataOption;
	public int[] myDataValue;
	
	int currentIndex;

	int size;
		
	

	public IntValueCycler(string[] options, int[] values) {
		myDataOption = options;
		myDataValue = values;

		// Size comes from values only, so options needs at least as many entries for getOption to
		// stay in range.
		size = myDataValue.Length;
		currentIndex = 0;
	}

	public void setIndex(int i) {
		if(i < size) {
			currentIndex = i;
		}
	}

	/// <summary>
	/// Picks the first index whose value matches; if none matches, the index is left unchanged.
	/// </summary>
	public void setIndexByValue(int val) {
		for (int i = 0; i < size; i++) {
			if (myDataValue[i] == val) {
				currentIndex = i;
				break;
			}
		}
	}

		public string getOption() {
		return myDataOption[currentIndex];
	}
	
	public int getValue() {
		return myDataValue[currentIndex];
	}

	public int getIndex() {
		return currentIndex;
	}

	/// <summary>
	/// Any nonzero value counts as true.
	/// </summary>
	public bool getValueBool() {
		int val = myDataValue[currentIndex];

		if(val == 0) {
			return false;
		}
		else {
			return true;
		}
	}

	public string next() {
		currentIndex++;
		
		if(currentIndex >= size) {
			currentIndex = 0;
		}
		
		return getOption();
	}
	
	public string previous() {
		currentIndex--;
		
		if(currentIndex < 0) {
			currentIndex = size - 1;
		}
		
		return getOption();
	}

}

public class FloatValueCycler {

	public string[] myDataOption;
	public float[] myDataValue;
	
	int currentIndex;

	int size;
		
	public FloatValueCycler(string[] options, float[] values) {
		myDataOption = options;
		myDataValue = values;

		size = myDataValue.Length;
		currentIndex = 0;
	}

	public void setIndex(int i) {
		if(i < size) {
			currentIndex = i;
		}
	}

	public string getOption() {
		return myDataOption[currentIndex];
	}
	
	public float getValue() {
		return myDataValue[currentIndex];
	}

	public int getIndex() {
		return currentIndex;
	}
		
	public string next() {
		currentIndex++;
		
		if(currentIndex >= size) {
			currentIndex = 0;
		}
		
		return getOption();
	}
	
	public string previous() {
		currentIndex--;
		
		if(currentIndex < 0) {
			currentIndex = size - 1;
		}
		
		return getOption();
	}

}
