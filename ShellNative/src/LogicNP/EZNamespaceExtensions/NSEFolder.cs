namespace LogicNP.EZNamespaceExtensions {
	
	///<summary>
	///Represents a folder of a namespace extension; derive from it to supply the folder's items.
	///</summary>
	public abstract class NSEFolder {
		
		///<summary>
		///Returns the text shown for an item of this folder.
		///</summary>
		///<param name="item">The item whose text is wanted.</param>
		public abstract string GetItemText(NSEItem item);
	}
}
