using System;

namespace Minonex.WebServices
{
	/// <summary>
	/// Holds one database tool entry. The constructor sets every string to empty, so the getters
	/// return non-null until a caller assigns null. tooltype is not set and keeps the zero value of
	/// DatabaseToolType.
	/// </summary>
	public class DatabaseToolData
	{
		/// <summary>
		/// The ID of the database tool
		/// </summary>
		private string id;
		/// <summary>
		/// The Name of the database tool
		/// </summary>
		private string toolname;
		/// <summary>
		/// The Type of the database tool
		/// </summary>
		private DatabaseToolType tooltype;
		/// <summary>
		/// The URL (.jsp, .iip etc) of the database tool
		/// </summary>
		private string target;
		/// <summary>
		/// The URL (.html) of the database tool
		/// </summary>
		private string helptarget;

		public DatabaseToolData()
		{
			id = "";
			toolname = "";
			target = "";
			helptarget = "";
		}
		/// <summary>
		/// Representing the ID attribute of the DBTool Object
		/// </summary>
		public string ID
		{
			/// <summary>
			/// Defines 'get' method for ID property
			/// </summary>
			/// <value>Returns 'id' member variable</value>
			get
			{
				return this.id;
			}

			/// <summary>
			/// Defines 'set' method for ID property
			/// </summary>
			/// <value>sets the 'id' member variable</value>
			set
			{
				// No setter here validates or trims its value, so null and empty strings are
				// stored as given.
				this.id = value;
			}
		}

		/// <summary>
		/// Representing the ToolName attribute of the DBTool Object
		/// </summary>
		public string ToolName
		{
			/// <summary>
			/// Defines 'get' method for ToolName property
			/// </summary>
			/// <value>Returns 'toolname' member variable</value>
			get
			{
				return this.toolname;
			}

			/// <summary>
			/// Defines 'set' method for ToolName property
			/// </summary>
			/// <value>sets the 'toolname' member variable</value>
			set
			{
				this.toolname = value;
			}
		}

		/// <summary>
		/// Representing the ToolType attribute of the DBTool Object
		/// </summary>
		public DatabaseToolType ToolType
		{
			/// <summary>
			/// Defines 'get' method for ToolType property
			/// </summary>
			/// <value>Returns 'tooltype' member variable</value>
			get
			{
				return this.tooltype;
			}

			/// <summary>
			/// Defines 'set' method for ToolType property
			/// </summary>
			/// <value>sets the 'tooltype' member variable</value>
			set
			{
				this.tooltype = value;
			}
		}
		
		/// <summary>
		/// Representing the Target attribute of the DBTool Object
		/// </summary>
		public string Target
		{
			/// <summary>
			/// Defines 'get' method for Target property
			/// </summary>
			/// <value>Returns 'target' member variable</value>
			get
			{
				return this.target;
			}

			/// <summary>
			/// Defines 'set' method for Target property
			/// </summary>
			/// <value>sets the 'target' member variable</value>
			set
			{
				this.target = value;
			}
		}

		/// <summary>
		/// Representing the HelpTarget attribute of the DBTool Object
		/// </summary>
		public string HelpTarget
		{
			/// <summary>
			/// Defines 'get' method for HelpTarget property
			/// </summary>
			/// <value>Returns 'helptarget' member variable</value>
			get
			{
				return this.helptarget;
			}

			/// <summary>
			/// Defines 'set' method for HelpTarget property
			/// </summary>
			/// <value>sets the 'helptarget' member variable</value>
			set
			{
				this.helptarget = value;
			}
		}
	}
}
