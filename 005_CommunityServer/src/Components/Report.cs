/*
 * Holds one report's id, name, active flag, command and script as settable properties, filled
 * either one by one or through the five-argument constructor.
 */
using System; 

namespace CommunityServer.Components 
{	 
	public class Report : IComparable  	
	{   
		public Report()
		{
		}

		public Report(int reportId, string reportName, bool isActive, string reportCommand, string reportScript)
		{
			_reportId = reportId;
			_reportName = reportName;
			_active = isActive;
			_reportCommand = reportCommand;
			_reportScript = reportScript;
		}

				
		private int _reportId;
		private string _reportName;
		private bool _active;
		private string _reportCommand;
		private string _reportScript;
				
		
		public int ReportId
		{
			get {return _reportId;} 
			set {_reportId = value;} 
		}
		
				
		public string ReportName
		{
			get {return _reportName;} 
			set {_reportName = value;} 
		}
		
				
		public bool IsActive
		{
			get {return _active;} 
			set {_active = value;} 
		}

		public string ReportCommand
		{
			get {return _reportCommand;} 
			set {_reportCommand = value;} 
		}

		public string ReportScript
		{
			get {return _reportScript;} 
			set {_reportScript = value;} 
		}
		
        /// <summary>
        /// Returns 0 for any object, so every report compares equal to everything and a sort using
        /// this comparison orders by no field.
        /// </summary>
        public int CompareTo(object obj)
        {
            return 0;
        }
	}
	
}
