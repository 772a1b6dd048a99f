/*
 * Tracks which crafting recipes are known, both in one overall list and in one list per crafting
 * station, and saves or loads them station by station.
 */
using System;
using System.Collections;

public class CraftingMgr {
	private static int NUM_STATION_TYPES=5;
	
	public ArrayList 		recipeList;
	/// <summary>
	/// Indexed by a recipe's craftStation value, which must be below NUM_STATION_TYPES (5).
	/// </summary>
	public ArrayList[] recipeListType;
	
	private ActorPlayer player;
	
	GameDataLoader gameData;
	public CraftingMgr( ActorPlayer player, GameDataLoader gameData)
	{
		this.gameData = gameData;
		recipeList = new ArrayList();
		recipeListType = new ArrayList[NUM_STATION_TYPES];
		for(int i=0;i<NUM_STATION_TYPES;i++) {
			recipeListType[i] = new ArrayList();
		}
	}
	
	/// <summary>
	/// Duplicate ids and ids unknown to the game data are ignored, so both lists hold each known id
	/// once.
	/// </summary>
	public void addCraftingRecipe(string recipeId)
	{
		if(!recipeList.Contains(recipeId)) {
			Recipe recipe = gameData.getRecipe(recipeId);
			
			if( recipe == null){
				return;
			}
			recipeList.Add( recipeId);
			recipeListType[recipe.craftStation].Add( recipeId);
		}
	}
	
	public int getTotalRecipeCount()
	{
		return recipeList.Count;
	}
	public int getTotalRecipeCountByType(int stationType)
	{
		return recipeListType[stationType].Count;
	}
	
	public bool hasRecipe(String recipeId)
	{
		if(recipeList.Contains(recipeId)){
			return true;
		}
	  	return false;
	}
	
	public Recipe getRecipeAtIndex(int index)
	{
		return gameData.getRecipe((String)recipeList[index]);
	}
	public Recipe getRecipeAtIndexByType(int index, int stationType)
	{
		ArrayList list = recipeListType[stationType];
		return gameData.getRecipe((String)list[index]);
	}
	
	/// <summary>
	/// Reads five counted blocks in station order, as written by saveToStream. Each id goes through
	/// addCraftingRecipe, so it is filed under the station its recipe currently names, and unknown
	/// ids are dropped.
	/// </summary>
	public void loadFromStream( int version, FileReadStream stm)
	{
		for(int stationType=0; stationType < NUM_STATION_TYPES; stationType++){
			int count = stm.readInt();
			for(int i=0;i<count;i++) {
				String recipeId = stm.readString();
				addCraftingRecipe(recipeId);
			}
		}
	}
	public void saveToStream(FileWriteStream stm)
	{
		for(int stationType=0; stationType < NUM_STATION_TYPES; stationType++){
			stm.writeInt(recipeListType[stationType].Count );
			foreach(String recipeId in recipeListType[stationType]){
				stm.writeString(recipeId);
			}
		}
	}
}
