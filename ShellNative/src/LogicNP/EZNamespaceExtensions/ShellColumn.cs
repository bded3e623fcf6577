namespace LogicNP.EZNamespaceExtensions {
	using System;
	
	///<summary>
	///Specifies the column to display and the behavior of the item view when namespaces are shown in report view mode.
	///</summary>
	public class ShellColumn {
		private bool cDefaultVisible;
	
		private ShellColumnFormat cFormat;
	
		internal Guid formatIdentifier;
	
		private string cName;
	
		internal int propertyIdentifier;
	
		private ShellColumnDataType cDataType;
	
		private int cWidth;
		
		internal int index;
		
		internal CategorizerType categorizerType;
		
		internal ColumnStates state;
		
		internal string formatModifier = string.Empty;
		
		///<summary>
		///Creates a new instance of the ShellColumn class.
		///</summary>
		///<param name="name">The name of the column.</param>
		public ShellColumn(System.String name) {
			this.cName = name;
			this.cFormat = ShellColumnFormat.Left;
			this.cDataType = ShellColumnDataType.String;
			this.formatIdentifier = Guid.Empty;
			this.propertyIdentifier = -1;
			this.cWidth = 40;
			this.cDefaultVisible = true;
			this.index = -1;
			this.state = ColumnStates.None;
		}
		
		///<summary>
		///Gets or sets the property store format string.
		///</summary>
		public string FormatModifier {
			get {
				return this.formatModifier;
			}
			set {
				this.formatModifier = value;
			}
		}
		
		///<summary>
		///Gets the ordinal index of the column.
		///</summary>
		public int Index {
			get {
				return this.index;
			}
		}
		
		///<summary>
		///Gets or sets the type to use to group NamespaceItems in Details View.
		///</summary>
		public CategorizerType CategorizerType {
			get {
				return this.categorizerType;
			}
			set {
				this.categorizerType = value;
			}
		}
		
		///<summary>
		///Gets or sets a value that indicates whether the data in this column is left-aligned, right-aligned, or centered. 
		///</summary>
		public ShellColumnFormat Format {
			get {
				return this.cFormat;
			}
			set {
				this.cFormat = value;
			}
		}
		
		///<summary>
		///Gets or sets the column format identifier.
		///</summary>
		///<remarks>The column format identifier is used in conjunction with
		///ShellColumn.PropertyIdentifier to identify the column's property.</remarks>
		public Guid FormatIdentifier {
			get {
				return this.formatIdentifier;
			}
			set {
				this.formatIdentifier = value;
			}
		}
		
		///<summary>
		///Gets or sets the property identifier within a specific format identifier.
		///</summary>
		///<remarks>The column format identifier is used in conjunction with
		///ShellColumn.PropertyIdentifier to identify the column's property.</remarks>
		public int PropertyIdentifier {
			get {
				return this.propertyIdentifier;
			}
			set {
				this.propertyIdentifier = value;
			}
		}
		
		///<summary>
		///Gets or sets the name of the column.
		///</summary>
		public string Name {
			get {
				return this.cName;
			}
			set {
				this.cName = value;
			}
		}
		
		///<summary>
		///Gets or sets a value that indicates whether this column is hidden or visible by default.
		///</summary>
		public bool DefaultVisible {
			get {
				return this.cDefaultVisible;
			}
			set {
				this.cDefaultVisible = value;
			}
		}
		
		///<summary>
		///Gets or sets a value that identifies the data type of this column.
		///</summary>
		public ShellColumnDataType DataType {
			get {
				return this.cDataType;
			}
			set {
				this.cDataType = value;
			}
		}
		
		///<summary>
		///Gets or sets a value that indicates the default width of the column, in average-size characters of the font associated with the column.
		///</summary>
		public int Width {
			get {
				return this.cWidth;
			}
			set {
				this.cWidth = value;
			}
		}
		
		///<summary>
		///Gets or sets a value that indicates the state of the column.
		///</summary>
		///<remarks>See ColumnStates enumeration for more information.</remarks>
		public ColumnStates State {
			get {
				return this.state;
			}
			set {
				this.state = value;
			}
		}
	}
}
