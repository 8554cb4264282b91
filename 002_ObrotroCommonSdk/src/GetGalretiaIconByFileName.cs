using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Sdk
{
	/// <summary>
	/// This SDK class contains methods that generate the PowerShell commands for Get-GalretiaIcon and
	/// parse its output.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetGalretiaIconByFileName : CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<GalretiaIcon>
	{
		private string _FileName;
		private bool _FileName_set = false;
		private string _ServerName;
		private bool _ServerName_set = false;
		private int? _Index;
		private bool _Index_set = false;
		
		public GetGalretiaIconByFileName(string FileName)
		{
			this.FileName = FileName;
		}
		
		/// <summary>
		/// (Required) Source FileName
		///
		/// </summary>
		public string FileName
		{
		    get { return _FileName; }
		    set { _FileName_set = true; _FileName = value; }
		}

		/// <summary>
		/// (Optional) Name of server. if is null, try to get default ContentManagementServer
		///
		/// </summary>
		public string ServerName
		{
		    get { return _ServerName; }
		    set { _ServerName_set = true; _ServerName = value; }
		}

		/// <summary>
		/// (Optional) The index of the icon
		///
		/// </summary>
		public int? Index
		{
		    get { return _Index; }
		    set { _Index_set = true; _Index = value; }
		}
		
		public override Command Command
		{
			get
			{
				Command command = new Command("Get-GalretiaIcon");

				if (_FileName_set)
				{
					command.Parameters.Add("FileName", FileName);
				}

				if (_ServerName_set)
				{
					command.Parameters.Add("ServerName", ServerName);
				}

				if (_Index_set)
				{
					command.Parameters.Add("Index", Index);
				}

				AddCommonParameters(command);
				return command;
			}
		}

		public IEnumerable<GalretiaIcon> ParseResult(IEnumerable<PSObject> results)
		{
			if (results != null)
			{
				foreach (PSObject result in results)
				{
					GalretiaIcon resultAsGalretiaIcon = PSObjectHelper.ConvertTo<GalretiaIcon>(result);
					if (resultAsGalretiaIcon != null)
					{
						yield return resultAsGalretiaIcon;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This SDK class contains methods that generate the PowerShell commands for Get-GalretiaIcon and
	/// parse its output.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetGalretiaIconByContentLocation : CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<GalretiaIcon>
	{
		private string _ContentLocation;
		private bool _ContentLocation_set = false;
		private bool? _IgnoreFavIcon;
		private bool _IgnoreFavIcon_set = false;
		private int? _Index;
		private bool _Index_set = false;
		
		public GetGalretiaIconByContentLocation(string ContentLocation)
		{
			this.ContentLocation = ContentLocation;
		}
		
		/// <summary>
		/// (Required) Source ContentLocation
		///
		/// </summary>
		public string ContentLocation
		{
		    get { return _ContentLocation; }
		    set { _ContentLocation_set = true; _ContentLocation = value; }
		}

		/// <summary>
		/// (Optional) Setting it to true may help to get a hi-definition icon
		///
		/// </summary>
		public bool? IgnoreFavIcon
		{
		    get { return _IgnoreFavIcon; }
		    set { _IgnoreFavIcon_set = true; _IgnoreFavIcon = value; }
		}

		/// <summary>
		/// (Optional) The index of the icon
		///
		/// </summary>
		public int? Index
		{
		    get { return _Index; }
		    set { _Index_set = true; _Index = value; }
		}
		
		public override Command Command
		{
			get
			{
				Command command = new Command("Get-GalretiaIcon");

				if (_ContentLocation_set)
				{
					command.Parameters.Add("ContentLocation", ContentLocation);
				}

				if (_IgnoreFavIcon_set)
				{
					command.Parameters.Add("IgnoreFavIcon", IgnoreFavIcon);
				}

				if (_Index_set)
				{
					command.Parameters.Add("Index", Index);
				}

				AddCommonParameters(command);
				return command;
			}
		}

		public IEnumerable<GalretiaIcon> ParseResult(IEnumerable<PSObject> results)
		{
			if (results != null)
			{
				foreach (PSObject result in results)
				{
					GalretiaIcon resultAsGalretiaIcon = PSObjectHelper.ConvertTo<GalretiaIcon>(result);
					if (resultAsGalretiaIcon != null)
					{
						yield return resultAsGalretiaIcon;
					}
				}
			}
		}
	}
}
