// Stand-in for the scripting library's policy engine (ScriptingLib): it merges the appended
// documents, in order, into one resultant document. It evaluates no filter expressions: every
// group of every document is taken, and a setting of the same name in the same group that comes
// later replaces the earlier one.
using System.Linq;

namespace ScriptingLib
{
    public class GPFPolicyEngine : IGPFPolicyEngine
    {
        private readonly GPFDocumentCollection _documents = new GPFDocumentCollection();
        private readonly IGPFDocument _result;

        internal GPFPolicyEngine(IGPFDocument result)
        {
            _result = result;
        }

        public IGPFDocumentCollection Documents
        {
            get { return _documents; }
        }

        public IGPFDocument ResultantSetOfPolicy
        {
            get { return _result; }
        }

        public IGPFLog MergePolicy(int flags)
        {
            var log = new GPFLog();
            foreach (var document in _documents.Items)
            {
                foreach (GPFGroup group in document.Groups)
                {
                    Merge(group, (GPFGroupCollection)_result.Groups, null);
                }

                log.AddEntry(GPFLogEntryType.gpfLogInformation, 0, "MergePolicy", document.DocumentInformation.FilePath);
            }

            return log;
        }

        private static void Merge(GPFGroup source, GPFGroupCollection targets, GPFGroup parent)
        {
            var target = (GPFGroup)targets[source.Name];
            if (target == null)
            {
                target = parent == null ? new GPFGroup(source.Name, null) : (GPFGroup)parent.CreateGroup(source.Name);
                target.Description = source.Description;
                if (parent == null)
                {
                    targets.Insert(targets.Count + 1, target);
                }
            }

            foreach (GPFMetaDataString metaData in source.MetaData)
            {
                var existing = target.MetaData[metaData.Name];
                if (existing == null)
                {
                    target.CreateMetaDataString(metaData.Name, metaData.Text);
                }
                else
                {
                    existing.Text = metaData.Text;
                }
            }

            foreach (GPFSetting setting in source.Settings)
            {
                var existing = target.Settings[setting.Name];
                if (existing != null)
                {
                    existing.Delete();
                }

                var copy = (GPFSetting)target.CreateSetting(setting.Name, setting.Type);
                foreach (GPFMetaDataString metaData in setting.MetaData)
                {
                    copy.CreateMetaDataString(metaData.Name, metaData.Text);
                }

                copy.InputItems.Items.Clear();
                foreach (GPFInput input in setting.Inputs)
                {
                    var inputCopy = copy.InputItems.Create(input.Name);
                    foreach (GPFParameter parameter in input.Parameters)
                    {
                        var parameterCopy = inputCopy.CreateParameter(parameter.Name);
                        if (parameter.Expression != null)
                        {
                            parameterCopy.SetExpression(parameter.Expression);
                        }
                        else
                        {
                            parameterCopy.SetValue(parameter.ValueType, parameter.Value);
                        }
                    }
                }
            }

            foreach (GPFGroup group in source.Groups)
            {
                Merge(group, target.SubGroups, target);
            }
        }
    }
}
