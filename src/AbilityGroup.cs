/*
 * Models an ability tree as a grid of NUM_ROWS by NUM_COLS cells, stored row by row in
 * abilityList. A parallel dependencyList holds a marker for each cell. A cell holds an ability id,
 * an empty value, or the bridge marker. The dependency lookups read a cell's marker ("V" for the
 * cell above, ">" for the left, "<" for the right) and return the prerequisite's position or id.
 * Vertical lookups pass through bridge cells recursively. GridLocation is the row/column pair they
 * return.
 */
using UnityEngine;
using System;
using System.Collections;

public class GridLocation
{
    public GridLocation(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public int row;
    public int col;
}

public class AbilityGroup
{    
    /// <summary>
    /// 12 rows by 5 columns gives 60 cells, and index = row * 5 + col. Example: row 2, column 3
    /// maps to 13, and 13 / 5 = 2, 13 % 5 = 3 maps back.
    /// </summary>
    public static int NUM_ROWS = 12;
    public static int NUM_COLS = 5;
    public static int TotalCount;
    /// <summary>
    /// A bridge cell holds no ability and only carries a vertical dependency through to the cell
    /// above it.
    /// </summary>
    public static string DEPENDENCY_BRIDGE = "*BRIDGE*";
    public static ArrayList ListAll = new ArrayList();
    
    public string id;
    public string name;
    public ArrayList abilityList; // Strings - ability id
    /// <summary>
    /// Indexed the same way as abilityList, so each cell's marker sits at that cell's index.
    /// </summary>
    public ArrayList dependencyList; // Strings - like ClassAbilityTreeScreen.DEPENDENCY_LEFT

    /// <summary>
    /// A bridge cell reads as empty here, unlike the row/column overload, which returns the marker
    /// itself.
    /// </summary>
    public string getAbility(int index)
    {
        string ability = (string)abilityList[index];
        if (ability == DEPENDENCY_BRIDGE)
            return string.Empty;

        return ability;
    }

    public bool isBridge(int index)
    {
        string ability = (string)abilityList[index];
        MonoBehaviour.print("isBridge? " + ability);
        if (ability == DEPENDENCY_BRIDGE)
            return true;

        return false;
    }

    private int getIndex(int row, int col)
    {
        return row * NUM_COLS + col;
    }

    public string getDependency(int index)
    {
        return (string)dependencyList[index];
    }

    public int getAbilityIndex(string abilityId)
    {
        return abilityList.IndexOf(abilityId);
    }

    /// <summary>
    /// Out-of-range rows and columns give null instead of throwing; the dependency lookups rely on
    /// this at grid edges, where "&gt;" at column 0 asks for column -1.
    /// </summary>
    public string getAbility(int row, int col)
    {
        if (row < 0 || row >= NUM_ROWS)
            return null;
        if (col < 0 || col >= NUM_COLS)
            return null;

        int abilityIndex = (row * NUM_COLS) + col;
        return (string)abilityList[abilityIndex];
    }

    public GridLocation getPosition(int index)
    {
        int row = index / NUM_COLS;
        int col = index % NUM_COLS;
        
        return new GridLocation(row, col);
    }

    public GridLocation getDependencyPosition(int index)
    {
        int row = index / NUM_COLS;
        int col = index % NUM_COLS;

        return getDependencyPosition(row, col);
    }

    /// <summary>
    /// Row 0 has nothing above it, so it has no prerequisite. For "V", a bridge above is resolved
    /// by repeating the lookup from the bridge cell with its own marker. Example: (3,1) marked "V",
    /// a bridge at (2,1) marked "V", and an ability at (1,1) give (1,1). Horizontal markers do not
    /// follow bridges. An empty neighbour or any other marker gives null.
    /// </summary>
    public GridLocation getDependencyPosition(int row, int col)
    {
        // dependency is listed in this center row
        // top row can not have dependencies
        string abilityId = null;

        if (row == 0)
            return null;

        // handles bridges
        int index = getIndex(row, col);
        string dependency = getDependency(index);

        if (dependency == "V")
        {
            abilityId = getAbility(row - 1, col);
            if (abilityId == DEPENDENCY_BRIDGE)
                return getDependencyPosition(row - 1, col);
            else if (abilityId != null && abilityId != string.Empty)
                return new GridLocation(row - 1, col);
        }            
        else if (dependency == ">")
        {
            abilityId = getAbility(row, col - 1);
            if (abilityId != null && abilityId != string.Empty)
                return new GridLocation(row, col - 1);
        }            
        else if (dependency == "<")
        {
            abilityId = getAbility(row, col + 1);
            if (abilityId != null && abilityId != string.Empty)
                return new GridLocation(row, col + 1);
        }            

        return null;
    }

    public string getDependencyAbilityId(int index)
    {
        int row = index / NUM_COLS;
        int col = index % NUM_COLS;

        MonoBehaviour.print("getDependencyAbilityId at index: " + index);

        return getDependencyAbilityId(row, col);
    }

    /// <summary>
    /// Follows the same walk as getDependencyPosition but returns the prerequisite's ability id
    /// rather than its position.
    /// </summary>
    public string getDependencyAbilityId(int row, int col)
    {
        // dependency is listed in this center row
        // top row can not have dependencies
        string abilityId = null;

        if (row == 0)
            return null;

        // handles bridges
        int index = getIndex(row, col);

        MonoBehaviour.print("index is: " + index);

        string dependency = getDependency(index);

        if (dependency == "V")
        {
            abilityId = getAbility(row - 1, col);
            if (abilityId == DEPENDENCY_BRIDGE)
                return getDependencyAbilityId(row - 1, col);
            else if (abilityId != null && abilityId != string.Empty)
                return abilityId;
        }
        else if (dependency == ">")
        {
            abilityId = getAbility(row, col - 1);
            if (abilityId != null && abilityId != string.Empty)
                return abilityId;
        }
        else if (dependency == "<")
        {
            abilityId = getAbility(row, col + 1);
            if (abilityId != null && abilityId != string.Empty)
                return abilityId;
        }
        
        return null;
    }
}
