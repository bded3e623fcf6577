namespace LogicNP.EZNamespaceExtensions {
	
	///<summary>
	///Represents an item shown in a namespace extension.
	///</summary>
	public class NSEItem {
	}
}
