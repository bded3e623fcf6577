namespace LogicNP.EZNamespaceExtensions {
	
	///<summary>
	///Specifies whether the data in a column is left-aligned, right-aligned, or centered.
	///</summary>
	public enum ShellColumnFormat {
		Left,
		Right,
		Center,
	}
	
	///<summary>
	///Identifies the data type of a column.
	///</summary>
	public enum ShellColumnDataType {
		String,
	}
	
	///<summary>
	///Specifies the type used to group NamespaceItems in Details View.
	///</summary>
	public enum CategorizerType {
	}
	
	///<summary>
	///Specifies the state of a column.
	///</summary>
	public enum ColumnStates {
		None = 0,
	}
}
