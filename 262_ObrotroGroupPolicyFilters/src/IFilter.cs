/*
 * Declares the contract each filter implements, with the Mode and Phase enums it uses. A filter
 * has an editable name, comment, enabled flag and allow/deny mode. It also produces expression and
 * token output, creates attributes per phase, runs search and overlap checks, and supports byte
 * serialization and cloning.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ScriptingLib;

namespace Obrotro.GroupPolicy.Filters
{
    public enum Mode
    {
        Allow = 0,
        Deny
    }

    /// <summary>
    /// Values are None 0, Computer 1, User 2 and Session 4, leaving 3 unused.
    /// </summary>
    public enum Phase
    {
        None,
        Computer,
        User,
        /// <summary>
        /// Settings that apply to a session; the schemas may declare them, the scopes are
        /// Computer and User.
        /// </summary>
        Session = 4
    }

    public interface IFilter : INotifyPropertyChanged
    {
        string Name { get; set; }
        string Comment { get; set; }
        bool Enabled { get; set; }
        Mode Mode { get; set; }
        string FilterType { get; }
        string Synopsis { get; }

        string Expression();
        string DescriptionToken();
        string ReportingDescriptionToken();
        string ResultTokenModifier();
        IEnumerable<string> ResultTokenArguments();

        void CreateAttributes(IDictionary<string, IGPFObjectType> attrTypes, Phase phase, IGPFDocument doc);

        bool Matches(string search);
        bool Overlaps(IFilter other);

        byte[] Serialize();
        void Deserialize(byte[] contents);
        IFilter Clone();
        void Validate();
    }
}
