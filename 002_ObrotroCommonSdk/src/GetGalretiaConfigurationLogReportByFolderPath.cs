using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Sdk
{
	/// <summary>
	/// This SDK class contains methods that generate the PowerShell commands for Get-GalretiaConfigurationLogReport and
	/// parse its output.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetGalretiaConfigurationLogReportByFolderPath : CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<GalretiaConfigurationLogEntry>
	{
		private string _DataLinkPath;
		private bool _DataLinkPath_set = false;
		private DateTime? _TimePeriodFrom;
		private bool _TimePeriodFrom_set = false;
		private DateTime? _TimePeriodTo;
		private bool _TimePeriodTo_set = false;
		private LogItemType? _ItemType;
		private bool _ItemType_set = false;
		private string _ItemName;
		private bool _ItemName_set = false;
		private string _AccountName;
		private bool _AccountName_set = false;
		
		public GetGalretiaConfigurationLogReportByFolderPath(string DataLinkPath)
		{
			this.DataLinkPath = DataLinkPath;
		}
		
		/// <summary>
		/// (Required) 
		///
		/// </summary>
		public string DataLinkPath
		{
		    get { return _DataLinkPath; }
		    set { _DataLinkPath_set = true; _DataLinkPath = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public DateTime? TimePeriodFrom
		{
		    get { return _TimePeriodFrom; }
		    set { _TimePeriodFrom_set = true; _TimePeriodFrom = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public DateTime? TimePeriodTo
		{
		    get { return _TimePeriodTo; }
		    set { _TimePeriodTo_set = true; _TimePeriodTo = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public LogItemType? ItemType
		{
		    get { return _ItemType; }
		    set { _ItemType_set = true; _ItemType = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public string ItemName
		{
		    get { return _ItemName; }
		    set { _ItemName_set = true; _ItemName = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public string AccountName
		{
		    get { return _AccountName; }
		    set { _AccountName_set = true; _AccountName = value; }
		}
		
		public override Command Command
		{
			get
			{
				Command command = new Command("Get-GalretiaConfigurationLogReport");

				if (_DataLinkPath_set)
				{
					command.Parameters.Add("DataLinkPath", DataLinkPath);
				}

				if (_TimePeriodFrom_set)
				{
					command.Parameters.Add("TimePeriodFrom", TimePeriodFrom);
				}

				if (_TimePeriodTo_set)
				{
					command.Parameters.Add("TimePeriodTo", TimePeriodTo);
				}

				if (_ItemType_set)
				{
					command.Parameters.Add("ItemType", ItemType == null ? null : ItemType.ToString());
				}

				if (_ItemName_set)
				{
					command.Parameters.Add("ItemName", ItemName);
				}

				if (_AccountName_set)
				{
					command.Parameters.Add("AccountName", AccountName);
				}

				AddCommonParameters(command);
				return command;
			}
		}

		public IEnumerable<GalretiaConfigurationLogEntry> ParseResult(IEnumerable<PSObject> results)
		{
			if (results != null)
			{
				foreach (PSObject result in results)
				{
					GalretiaConfigurationLogEntry resultAsGalretiaConfigurationLogEntry = PSObjectHelper.ConvertTo<GalretiaConfigurationLogEntry>(result);
					if (resultAsGalretiaConfigurationLogEntry != null)
					{
						yield return resultAsGalretiaConfigurationLogEntry;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This SDK class contains methods that generate the PowerShell commands for Get-GalretiaConfigurationLogReport and
	/// parse its output.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetGalretiaConfigurationLogReportByConnectionString : CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<GalretiaConfigurationLogEntry>
	{
		private string _ConnectionString;
		private bool _ConnectionString_set = false;
		private DateTime? _TimePeriodFrom;
		private bool _TimePeriodFrom_set = false;
		private DateTime? _TimePeriodTo;
		private bool _TimePeriodTo_set = false;
		private LogItemType? _ItemType;
		private bool _ItemType_set = false;
		private string _ItemName;
		private bool _ItemName_set = false;
		private string _AccountName;
		private bool _AccountName_set = false;
		
		public GetGalretiaConfigurationLogReportByConnectionString(string ConnectionString)
		{
			this.ConnectionString = ConnectionString;
		}
		
		/// <summary>
		/// (Required) 
		///
		/// </summary>
		public string ConnectionString
		{
		    get { return _ConnectionString; }
		    set { _ConnectionString_set = true; _ConnectionString = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public DateTime? TimePeriodFrom
		{
		    get { return _TimePeriodFrom; }
		    set { _TimePeriodFrom_set = true; _TimePeriodFrom = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public DateTime? TimePeriodTo
		{
		    get { return _TimePeriodTo; }
		    set { _TimePeriodTo_set = true; _TimePeriodTo = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public LogItemType? ItemType
		{
		    get { return _ItemType; }
		    set { _ItemType_set = true; _ItemType = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public string ItemName
		{
		    get { return _ItemName; }
		    set { _ItemName_set = true; _ItemName = value; }
		}

		/// <summary>
		/// (Optional) 
		///
		/// </summary>
		public string AccountName
		{
		    get { return _AccountName; }
		    set { _AccountName_set = true; _AccountName = value; }
		}
		
		public override Command Command
		{
			get
			{
				Command command = new Command("Get-GalretiaConfigurationLogReport");

				if (_ConnectionString_set)
				{
					command.Parameters.Add("ConnectionString", ConnectionString);
				}

				if (_TimePeriodFrom_set)
				{
					command.Parameters.Add("TimePeriodFrom", TimePeriodFrom);
				}

				if (_TimePeriodTo_set)
				{
					command.Parameters.Add("TimePeriodTo", TimePeriodTo);
				}

				if (_ItemType_set)
				{
					command.Parameters.Add("ItemType", ItemType == null ? null : ItemType.ToString());
				}

				if (_ItemName_set)
				{
					command.Parameters.Add("ItemName", ItemName);
				}

				if (_AccountName_set)
				{
					command.Parameters.Add("AccountName", AccountName);
				}

				AddCommonParameters(command);
				return command;
			}
		}

		public IEnumerable<GalretiaConfigurationLogEntry> ParseResult(IEnumerable<PSObject> results)
		{
			if (results != null)
			{
				foreach (PSObject result in results)
				{
					GalretiaConfigurationLogEntry resultAsGalretiaConfigurationLogEntry = PSObjectHelper.ConvertTo<GalretiaConfigurationLogEntry>(result);
					if (resultAsGalretiaConfigurationLogEntry != null)
					{
						yield return resultAsGalretiaConfigurationLogEntry;
					}
				}
			}
		}
	}
}
