/*
 * Shows the in-app purchase screen for karma packs as a child group of the tab view, driven by the
 * integer state in iapState. refresh turns the current state into either a status message or the
 * laid-out buy buttons. On first use it starts a product query through both StoreKitBinding and
 * GoogleIAB. iapState is public, and within this class it moves only from NONE to RETRIEVING or
 * DISABLED, and from READY_TO_BUY to BUYING. Touching a buy button in the ready state sends its
 * product id to both store bindings and then refreshes the view.
 */
using UnityEngine;


public class GuiOverlayBuyKarma : GuiHandler
{
	
	public static string GROUP_ID = "buyKarma";
	
	public static int NUM_BUY_VALUES = 6;
	
	/// <summary>
	/// These are the values iapState takes. refresh has a branch for each one except
	/// IAP_ERROR_DISABLED, which leaves whatever message is already shown.
	/// </summary>
	public static int IAP_STATE_NONE = 0;
	public static int IAP_RETRIEVING_PRODUCTS = 1;
	public static int IAP_READY_TO_BUY = 2;
	public static int IAP_BUYING = 3;
	public static int IAP_ERROR_DISABLED = 10;
	public static int IAP_ERROR_RETRIEVE_FAILED = 11;
	
	/// <summary>
	/// Parallel to productIds by index, and both are walked with NUM_BUY_VALUES, so button i shows
	/// BUY_VALUES[i] and purchases productIds[i].
	/// </summary>
	public static int[] BUY_VALUES = new int[] { 100, 350, 600, 1500, 5000, 10000 };
	public static string[] productIds = new string[] 	{ "com.galledex.aralon.karma1",
			"com.galledex.aralon.karma2",
			"com.galledex.aralon.karma3",
			"com.galledex.aralon.karma4",
			"com.galledex.aralon.karma5",
			"com.galledex.aralon.karma6" };
	
	/// <summary>
	/// Read only when refresh runs in the NONE state; false sends the screen straight to the
	/// disabled state with its message.
	/// </summary>
	public static bool canPurchaseProducts = false;
	
	private GuiMgr guiMgr;
	private GuiOverlayGame guiGame;
	
	private GuiElement2D[] elemBuyKarma;
	private GuiElement2D   elemTitle;
	
	private LayoutGroup layoutGroup;
	
	private int confirmSlot;
	
	private GuiElementGroup group;
	
	public int iapState;
	
	
	public GuiOverlayBuyKarma( GuiMgr guiMgr, GuiOverlayGame guiGame )
	{
		RectLL rectLL;
		
		this.guiMgr = guiMgr;
		this.guiGame = guiGame;
		
		if( GuiMgr.useLargeScreen() )
		{
			GuiMgr.getRect( out rectLL, GuiMgr.RECT_LARGE_LEFT );
		}
		else
		{
			GuiMgr.getUniversalRect( out rectLL );
		}
		
		group = this.guiMgr.createGroup( GROUP_ID, 159 );
		group.handler = this;
		group.m_Rect = rectLL;
		// The tab view group must already exist and its handler must be a GuiOverlayTabView, or
		// the cast below fails.
		GuiElementGroup parentGroup = guiMgr.getGroup( GuiOverlayTabView.GROUP_ID );
		group.parentHandler = parentGroup.handler;
		GuiOverlayTabView parentHandler = (GuiOverlayTabView)parentGroup.handler;
		parentHandler.addChildGroup( group );
		
		LayoutMgr layoutMgr = null;
		
		if( GuiMgr.useLargeScreen() )
		{
			layoutMgr = new LayoutMgrGrid(1);
		}
		else
		{
			layoutMgr = new LayoutMgrGrid(2);
		}
		
		layoutMgr.spacing = GuiMgr.getPixelSpacing( new Vector2( 30, 54 ) );
		
		if( GuiMgr.useLargeScreen() )
		{
			elemTitle = guiMgr.CreateLabel( GROUP_ID, string.Empty, new Vector2( rectLL.getCenter().x, GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing( 12 ) ), GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT );
		}
		else
		{
			elemTitle = guiMgr.CreateLabel( GROUP_ID, string.Empty, new Vector2( rectLL.getCenter().x, rectLL.getLowerLeft().y + GuiMgr.getPixelSpacing( 248 ) ), GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT );
		}
		
		elemBuyKarma = new GuiElement2D[NUM_BUY_VALUES];
		
		// One column on large screens and two otherwise; this is the manager that the button
		// layout group uses.
		if( GuiMgr.useLargeScreen() )
		{
			layoutMgr = new LayoutMgrGrid(1);
		}
		else
		{
			layoutMgr = new LayoutMgrGrid(2);
		}
		
		layoutMgr.spacing = GuiMgr.getPixelSpacing( new Vector2( 30, 24 ) );
		layoutGroup = new LayoutGroup( null, layoutMgr );
		
		for( int i = 0 ; i < NUM_BUY_VALUES ; ++i )
		{
			// Buttons are created at the origin and get their positions only when refresh lays
			// them out in the ready state.
			elemBuyKarma[i] = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Buy " + BUY_VALUES[i] + " Karma", Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
			elemBuyKarma[i].handler = this;
			// The product id becomes the button's m_UserData, which onTouch later passes to the
			// stores.
			elemBuyKarma[i].SetData( productIds[i], BUY_VALUES[i] );
			layoutGroup.addElement( elemBuyKarma[i] );
			
			if( GuiMgr.useLargeScreen() )
			{
				Vector2 size = elemBuyKarma[i].getSize();
				elemBuyKarma[i].SetSize( size.x * 1.4f, size.y * 1.4f );
			}
		}
		
	}
	
	public override void onTouch( GuiElement2D elem )
	{
		for( int i = 0 ; i < NUM_BUY_VALUES ; ++i )
		{
			// A purchase starts only in the ready state. Switching to IAP_BUYING at once makes any
			// further touches do nothing until other code changes the state.
			if( elem == elemBuyKarma[i] && iapState == IAP_READY_TO_BUY )
			{
				iapState = IAP_BUYING;
				// The same product id goes to both store bindings.
				StoreKitBinding.purchaseProduct( elemBuyKarma[i].m_UserData, 1 );
				GoogleIAB.purchaseProduct( elemBuyKarma[i].m_UserData );
				break;
			}
		}
		// Runs on every touch, so a purchase that has just started swaps the buttons for the
		// purchasing message at once.
		refresh();
	}
	
	public override void onShowGroup( GuiElementGroup group )
	{
		refresh();
	}
	
	private void hideButtonsAndShowMsg( string msg )
	{
		for( int i = 0 ; i < NUM_BUY_VALUES ; ++i )
		{
			elemBuyKarma[i].Hide();
		}
		elemTitle.SetText( msg );
	}
	
	public void refresh()
	{
		MonoBehaviour.print( "****buy karma refresh(), state: " + iapState );
		
		if( iapState == IAP_STATE_NONE )
		{
			hideButtonsAndShowMsg( "Initializing data, please wait . . ." );
			
			if( canPurchaseProducts )
			{
				MonoBehaviour.print( "can buy products" );
				iapState = IAP_RETRIEVING_PRODUCTS;
				// Must list the same ids as productIds, because the StoreKit request takes one
				// comma-separated string while the Google query takes the array.
				string item_names = "com.galledex.aralon.karma1,com.galledex.aralon.karma2,com.galledex.aralon.karma3,com.galledex.aralon.karma4,com.galledex.aralon.karma5,com.galledex.aralon.karma6";
				StoreKitBinding.requestProductData( item_names );
				GoogleIAB.queryInventory(productIds);
			}
			else
			{
				MonoBehaviour.print( "cannot buy products" );
				iapState = IAP_ERROR_DISABLED;
				hideButtonsAndShowMsg( "Purchasing is disabled." );
			}
		}
		else if( iapState == IAP_RETRIEVING_PRODUCTS )
		{
			hideButtonsAndShowMsg( "Retrieving data . . ." );
		}
		else if( iapState == IAP_ERROR_RETRIEVE_FAILED )
		{
			hideButtonsAndShowMsg( "Failed to retrieve product data." );
		}
		else if( iapState == IAP_READY_TO_BUY )
		{
			for( int i = 0 ; i < NUM_BUY_VALUES ; ++i )
			{
				elemBuyKarma[i].Show();
			}
			
			RectLL rectLL;
			
			if( GuiMgr.useLargeScreen() )
			{
				GuiMgr.getRect( out rectLL, GuiMgr.RECT_LARGE_LEFT );
				
				layoutGroup.layout( rectLL.getCenter() );
			}
			else
			{
				GuiMgr.getUniversalRect( out rectLL );
				// On small screens the layout center is shifted down by 30 scaled units.
				layoutGroup.layout( rectLL.getCenter() + GuiMgr.getPixelSpacing( new Vector2( 0, -30 ) ) );
			}
			elemTitle.SetText( string.Empty );
		}
		else if( iapState == IAP_BUYING )
		{
			hideButtonsAndShowMsg( "Purchasing, please wait . . ." );
		}
	}
	
}
