using System.Collections;

public class GameBoard {
	public int bet;
	public ArrayList listPlayers;

	public GameBoard () {
		listPlayers = new ArrayList();
	}
	
	public void addPlayer(WarlockPlayer wp){
		listPlayers.Add(wp);
	}
	
	/// <summary>
	/// Resets every player, which also refills and shuffles each player's deck.
	/// </summary>
	public void reset(){
		foreach(WarlockPlayer wp in listPlayers){
			wp.reset();
		}
	}

	public WarlockPlayer getPlayerById(int id){
		foreach(WarlockPlayer wp in listPlayers){
			if(wp.m_Id == id){
				return wp;
			}
		}
	
		// Callers must handle null when no player has this id.
		return null;//should not be done, just a placeholder for safety against null exceptions
	}
}
