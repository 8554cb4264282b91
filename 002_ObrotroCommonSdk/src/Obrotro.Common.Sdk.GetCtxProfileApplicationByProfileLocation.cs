using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Sdk
{
    #region Command Helpers
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetCtxProfileApplicationByProfileLocation : CommandGeneratorBase, ICommandGenerator<GalretiaProfileApplication>
    {
        public GetCtxProfileApplicationByProfileLocation(string[] ProfileLocation)
        {
            this.ProfileLocation = ProfileLocation;
        }

        private string[] _ProfileLocation;
        public string[] ProfileLocation
        {
            get { return _ProfileLocation; }
            set { _ProfileLocation_set = true; _ProfileLocation = value; }
        }
        private bool _ProfileLocation_set;
        public override Command Command
        {
            get
            {
                var command = new Command("Get-CtxProfileApplication");
                if (_ProfileLocation_set)
                    command.Parameters.Add("ProfileLocation", ProfileLocation);
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<GalretiaProfileApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var v in results)
            {
                var o = PSObjectHelper.ConvertTo<GalretiaProfileApplication>(v);
                if (o == null)
                    continue;
                yield return o;
            }
        }
    }
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyCtxSystemInformationByServerName : ShouldProcessCommandGeneratorBase, ICommandGenerator<System.IO.FileInfo>
    {
        private string[] _ServerName;
        public string[] ServerName
        {
            get { return _ServerName; }
            set { _ServerName_set = true; _ServerName = value; }
        }
        private bool _ServerName_set;
        private string _LogFileFolderPath;
        public string LogFileFolderPath
        {
            get { return _LogFileFolderPath; }
            set { _LogFileFolderPath_set = true; _LogFileFolderPath = value; }
        }
        private bool _LogFileFolderPath_set;
        private bool? _PassThru;
        public bool? PassThru
        {
            get { return _PassThru; }
            set { _PassThru_set = true; _PassThru = value; }
        }
        private bool _PassThru_set;
        public override Command Command
        {
            get
            {
                var command = new Command("Copy-CtxSystemInformation");
                if (_ServerName_set)
                    command.Parameters.Add("ServerName", ServerName);
                if (_LogFileFolderPath_set)
                    command.Parameters.Add("LogFileFolderPath", LogFileFolderPath);
                if (_PassThru_set)
                    command.Parameters.Add("PassThru", PassThru);
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<System.IO.FileInfo> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null) 
                yield break;
            foreach (var v in results)
            {
                var o = PSObjectHelper.ConvertTo<System.IO.FileInfo>(v);
                if (o == null)
                    continue;
                yield return o;
            }
        }
    }
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetCtxTraceProviderByProviderName : ShouldProcessCommandGeneratorBase, ICommandGenerator<GalretiaTraceProvider>
    {
        private string[] _ProviderName;
        public string[] ProviderName
        {
            get { return _ProviderName; }
            set { _ProviderName_set = true; _ProviderName = value; }
        }
        private bool _ProviderName_set;
        private string[] _ServerName;
        public string[] ServerName
        {
            get { return _ServerName; }
            set { _ServerName_set = true; _ServerName = value; }
        }
        private bool _ServerName_set;
        public override Command Command
        {
            get
            {
                var command = new Command("Get-CtxTraceProvider");
                if (_ProviderName_set)
                    command.Parameters.Add("ProviderName", ProviderName);
                if (_ServerName_set)
                    command.Parameters.Add("ServerName", ServerName);
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<GalretiaTraceProvider> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var v in results)
            {
                var o = PSObjectHelper.ConvertTo<GalretiaTraceProvider>(v);
                if (o == null)
                    continue;
                yield return o;
            }
        }
    }
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class NewCtxInformationPackageBySupportNumber : ShouldProcessCommandGeneratorBase, ICommandGenerator<System.IO.FileInfo>
    {
        public NewCtxInformationPackageBySupportNumber(string SupportNumber)
        {
            this.SupportNumber = SupportNumber;
        }

        private string _SupportNumber;
        public string SupportNumber
        {
            get { return _SupportNumber; }
            set { _SupportNumber_set = true; _SupportNumber = value; }
        }
        private bool _SupportNumber_set;
        private string[] _ServerName;
        public string[] ServerName
        {
            get { return _ServerName; }
            set { _ServerName_set = true; _ServerName = value; }
        }
        private bool _ServerName_set;
        private string _LogFileFolderPath;
        public string LogFileFolderPath
        {
            get { return _LogFileFolderPath; }
            set { _LogFileFolderPath_set = true; _LogFileFolderPath = value; }
        }
        private bool _LogFileFolderPath_set;
        public override Command Command
        {
            get
            {
                var command = new Command("New-CtxInformationPackage");
                if (_SupportNumber_set)
                    command.Parameters.Add("SupportNumber", SupportNumber);
                if (_ServerName_set)
                    command.Parameters.Add("ServerName", ServerName);
                if (_LogFileFolderPath_set)
                    command.Parameters.Add("LogFileFolderPath", LogFileFolderPath);
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<System.IO.FileInfo> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null) 
                yield break;
            foreach (var v in results)
            {
                var o = PSObjectHelper.ConvertTo<System.IO.FileInfo>(v);
                if (o == null)
                    continue;
                yield return o;
            }
        }
    }
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StartCtxTraceSessionByTraceProvider : ShouldProcessCommandGeneratorBase, ICommandGenerator<GalretiaTraceSession>
    {
        public StartCtxTraceSessionByTraceProvider(GalretiaTraceProvider[] TraceProviders)
        {
            this.TraceProviders = TraceProviders;
        }

        private GalretiaTraceProvider[] _TraceProviders;
        public GalretiaTraceProvider[] TraceProviders
        {
            get { return _TraceProviders; }
            set { _TraceProviders_set = true; _TraceProviders = value; }
        }
        private bool _TraceProviders_set;
        private string[] _ServerName;
        public string[] ServerName
        {
            get { return _ServerName; }
            set { _ServerName_set = true; _ServerName = value; }
        }
        private bool _ServerName_set;
        private bool? _CircularLogFile;
        public bool? CircularLogFile
        {
            get { return _CircularLogFile; }
            set { _CircularLogFile_set = true; _CircularLogFile = value; }
        }
        private bool _CircularLogFile_set;
        private int _MaxLogFileSize;
        public int MaxLogFileSize
        {
            get { return _MaxLogFileSize; }
            set { _MaxLogFileSize_set = true; _MaxLogFileSize = value; }
        }
        private bool _MaxLogFileSize_set;
        private TraceDataTypes[] _DataType;
        public TraceDataTypes[] DataType
        {
            get { return _DataType; }
            set { _DataType_set = true; _DataType = value; }
        }
        private bool _DataType_set;
        private TraceDataLevels? _Level;
        public TraceDataLevels? Level
        {
            get { return _Level; }
            set { _Level_set = true; _Level = value; }
        }
        private bool _Level_set;
        public override Command Command
        {
            get
            {
                var command = new Command("Start-CtxTraceSession");
                if (_TraceProviders_set)
                    command.Parameters.Add("TraceProviders", TraceProviders);
                if (_ServerName_set)
                    command.Parameters.Add("ServerName", ServerName);
                if (_CircularLogFile_set)
                    command.Parameters.Add("CircularLogFile", CircularLogFile);
                if (_MaxLogFileSize_set)
                    command.Parameters.Add("MaxLogFileSize", MaxLogFileSize);
                if (_DataType_set)
                    command.Parameters.Add("DataType", DataType);
                if (_Level_set)
                    command.Parameters.Add("Level", Level?.ToString());
                AddCommonParameters(command);
                return command;
            }
        }

        public IEnumerable<GalretiaTraceSession> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var v in results)
            {
                var o = PSObjectHelper.ConvertTo<GalretiaTraceSession>(v);
                if (o == null)
                    continue;
                yield return o;
            }
        }
    }

    #endregion
}
