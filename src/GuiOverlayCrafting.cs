/*
 * Lists crafting recipes one page at a time as icon buttons, in one of two modes chosen by
 * stationId. With any station id other than -1, it lists the recipes of that station type. Picking
 * one there stores its id in resultId, unpauses the game and returns to the game group. With -1
 * (profile mode), it lists every recipe, and picking one opens the recipe detail group instead.
 * The page is rebuilt from currentOffset whenever the group is shown or Next or Prev is touched,
 * and stationId stays 0 until setCraftStationId changes it.
 */
using UnityEngine;


public class GuiOverlayCrafting : GuiHandler
{
	
	private static string LABEL_CHOOSE = "Choose an item to craft";
	
	public static string GROUP_ID = "crafting";
	
	/// <summary>
	/// This value is static, and the constructor raises it to 10 on large screens, so it sets both
	/// the button array size and the paging step for every instance built afterwards.
	/// </summary>
	public static int RECIPES_PER_PAGE = 5;
	
	public string resultId;
	
	private GuiMgr guiMgr;
	private ActorPlayer player;
	private GameDataLoader gameData;
	private StateMgr stateMgr;
	private GuiOverlayGame guiGame;
	
	private int stationId;
	private int currentOffset;
	
	private GuiElement2D elemChoose;
	private GuiElement2D[] elemRecipe;
	private GuiElement2D elemCancel;
	private GuiElement2D elemNext;
	private GuiElement2D elemPrev;
	
	
	public GuiOverlayCrafting( GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr, ActorPlayer player )
	{
		this.guiMgr = guiMgr;
		this.player = player;
		this.stateMgr = stateMgr;
		this.guiGame = guiGame;
		this.gameData = stateMgr.gameData;
		
		resultId = string.Empty;
		
		RectLL rectLL;
		
		if( GuiMgr.useLargeScreen() )
		{
			GuiMgr.getRect( out rectLL, GuiMgr.RECT_UPPER_LEFT );
			RECIPES_PER_PAGE = 10;
		}
		else
		{
			GuiMgr.getUniversalRect( out rectLL );
		}
		
		GuiElementGroup group = guiMgr.createGroup( GROUP_ID, 157 );
		group.handler = this;
		
		Vector2 upperRight = rectLL.getUpperRight();
		upperRight.x -= GuiMgr.getPixelSpacing(4);
		upperRight.y -= GuiMgr.getPixelSpacing(8);
		
		elemChoose = guiMgr.CreateLabel( GROUP_ID, LABEL_CHOOSE, upperRight, GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP );
		
		// Recipe buttons stack downward from recipeStart in steps of recipeSpacing: slot 0 sits
		// 216 scaled units above the rect's lower-left corner and slot 4 sits at 16.
		float recipeStart = GuiMgr.getPixelSpacing(216);
		float recipeSpacing = GuiMgr.getPixelSpacing(50);
		
		elemRecipe = new GuiElement2D[RECIPES_PER_PAGE];
		for( int i = 0 ; i < RECIPES_PER_PAGE ; ++i )
		{
			elemRecipe[i] = guiMgr.CreateSpriteButton( GROUP_ID, GuiMgr.ICON_EMPTY,
					rectLL.getLowerLeft() + new Vector2( GuiMgr.getPixelSpacing(4), recipeStart - i * recipeSpacing ), string.Empty, false, GuiMgr.SPRITE_LAYER_DEFAULT );
			elemRecipe[i].handler = this;
		}
		
		elemNext = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Next", rectLL.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2( 390, 10 ) ), TagInfo.LAYER_GUI_TEXT_TOP );
		elemNext.handler = this;
		elemPrev = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Prev", rectLL.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2( 390, 50 ) ), TagInfo.LAYER_GUI_TEXT_TOP );
		elemPrev.handler = this;
		elemCancel = guiMgr.CreateSpriteLabelButton( GROUP_ID, " Cancel ", rectLL.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2( 390, 90 ) ), TagInfo.LAYER_GUI_TEXT_TOP );
		elemCancel.handler = this;
		
	}
	
	public void setCraftStationId( int id )
	{
		// Paging resets only when the station changes, so reopening the same station keeps the
		// last page shown.
		if( id != stationId )
		{
			currentOffset = 0;
			stationId = id;
		}
	}
	
	private void fillRecipes()
	{
		// Cleared on every redraw, so an earlier choice never carries over into a new listing.
		resultId = string.Empty;
		
		if( !isProfileMode() )
		{
			elemChoose.SetText( LABEL_CHOOSE );
			elemCancel.Show();
			
			int numRecipes = player.craftingMgr.getTotalRecipeCountByType(stationId);
			
			// Next and Prev are hidden when this station type has no recipes.
			if( numRecipes < 1 )
			{
				guiGame.guiMessageTabView.ShowMessage( "You can't craft anything at this location." );
				elemNext.Hide();
				elemPrev.Hide();
			}
			
			// Slots past the end of the list are blanked: for example, 7 recipes at offset 5 fill
			// slots 0 and 1 and clear the other three.
			for( int i = 0 ; i < RECIPES_PER_PAGE ; ++i )
			{
				int index = currentOffset + i;
				if( index < numRecipes )
				{
					Recipe recipe = player.craftingMgr.getRecipeAtIndexByType( index, stationId );
					updateElem( elemRecipe[i], recipe );
				}
				else
				{
					updateElem( elemRecipe[i], null );
				}
			}
		}
		else
		{
			elemChoose.SetText( string.Empty );
			elemCancel.Hide();
			
			int numRecipes = player.craftingMgr.getTotalRecipeCount();
			
			if( numRecipes < 1 )
			{
				guiGame.guiMessageTabView.ShowMessage( "You don't have any Crafting Recipes." );
			}
			
			for( int i = 0 ; i < RECIPES_PER_PAGE ; ++i )
			{
				int index = currentOffset + i;
				if( index < numRecipes )
				{
					Recipe recipe = player.craftingMgr.getRecipeAtIndex( index );
					updateElem( elemRecipe[i], recipe );
				}
				else
				{
					updateElem( elemRecipe[i], null );
				}
				
			}
		}
	}
	
	/// <summary>
	/// -1 marks profile mode; any other value, including the default 0, is treated as a station id.
	/// </summary>
	private bool isProfileMode()
	{
		if( stationId != -1 )
		{
			return false;
		}
		return true;
	}
	
	private void updateElem( GuiElement2D elem, Recipe r )
	{
		if( r != null )
		{
			Item item = gameData.getItem( r.itemId );
			elem.m_Sprite.SetToIcon( item.iconId );
			elem.SetText( item.name );
			// The tag "Recipe" in m_UserData is what onTouch looks for, and the recipe id travels
			// in m_UserData2. Empty slots get empty data, so touching them matches no branch in
			// onTouch.
			elem.SetData( "Recipe", r.id );
		}
		else
		{
			elem.m_Sprite.SetToIcon( GuiMgr.ICON_EMPTY );
			elem.SetText( string.Empty );
			elem.SetData( string.Empty, string.Empty );
		}
	}
	
	private void nextPage()
	{
		int totalRecipes = 0;
		if( !isProfileMode() )
		{
			totalRecipes = player.craftingMgr.getTotalRecipeCountByType(stationId);
		}
		else
		{
			totalRecipes = player.craftingMgr.getTotalRecipeCount();
		}
		
		// Advances only if another page exists: with 12 recipes and 5 per page the offsets go 0,
		// 5, 10, and at 10 the check 15 >= 12 shows the last-page message instead.
		if( currentOffset + RECIPES_PER_PAGE >= totalRecipes )
		{
			guiGame.guiMessageTabView.ShowMessage( "You are on the last page." );
		}
		else
		{
			currentOffset += RECIPES_PER_PAGE;
		}
		
		fillRecipes();
	}
	
	private void prevPage()
	{
		if( currentOffset == 0 )
		{
			guiGame.guiMessageTabView.ShowMessage( "You are on the first page." );
		}
		else
		{
			currentOffset -= RECIPES_PER_PAGE;
		}
		
		// The page is redrawn even when the offset did not change.
		fillRecipes();
	}
	
	public override void onTouch( GuiElement2D elem )
	{
		// The navigation buttons are checked before the recipe tag because they carry no "Recipe"
		// data.
		if( elem == elemNext )
		{
			nextPage();
		}
		else if( elem == elemPrev )
		{
			prevPage();
		}
		else if( elem == elemCancel )
		{
			stateMgr.UnpauseGame();
			guiMgr.ShowOnlyGroup( GuiOverlayGame.GROUP_ID );
		}
		else if( elem.m_UserData == "Recipe" )
		{
			string recipeId = elem.m_UserData2;
			if( !isProfileMode() )
			{
				// In station mode, the choice is handed to other code through resultId.
				resultId = recipeId;
				stateMgr.UnpauseGame();
				guiMgr.ShowOnlyGroup( GuiOverlayGame.GROUP_ID );
			}
			else
			{
				// In profile mode, this group's id is passed to the detail view together with the
				// recipe.
				guiGame.guiRecipeDetail.setRecipeInfo( GROUP_ID, gameData.getRecipe( recipeId ) );
				guiMgr.HideGroup( GROUP_ID );
				guiMgr.ShowGroup( GuiOverlayRecipeDetail.GROUP_ID );
			}
		}
	}

	public override void onShowGroup( GuiElementGroup group )
	{
		fillRecipes();
	}
	
}
