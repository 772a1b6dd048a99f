/// <summary>
/// Pairs an Inventory with a flag set from the constructor's persist argument.
/// </summary>
public class InventoryInstance {
	public bool persistent;
	public Inventory inventory;
	
	public InventoryInstance(Inventory inventory, bool persist) {
		this.persistent = persist;
		this.inventory = inventory;
	}	
}
