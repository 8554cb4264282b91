/*
 * Moves the broker's desktop policy between one byte blob and two in-memory streams, one for
 * machine policies and one for user policies. getPolicyStreams runs Export-BrokerDesktopPolicy and
 * splits the result into the two streams. setPolicyStreams joins them back into the same layout
 * and sends it with Import-BrokerDesktopPolicy. Both commands go through PowershellInvoker with
 * the broker address attached. The getters re-read from the broker on every access, and each
 * setter sends both policies together, so the two streams act as one shared unit of state.
 */
namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    class StormSdkAccess
    {
        /// <summary>
        /// Both streams are null until the first read or set. When sent, a null stream counts as
        /// empty, with length 0.
        /// </summary>
        private System.IO.MemoryStream m_userPolicies;
        private System.IO.MemoryStream m_machinePolicies;
        private string m_broker;

        public StormSdkAccess(string broker)
        {
            m_broker = broker;
        }
        private System.Management.Automation.Runspaces.Command createDefaultCommand(string commandName)
        {
            // Every command built here carries AdminAddress set to the broker given to the
            // constructor, so all reads and writes go to that one broker.
            return new System.Management.Automation.Runspaces.Command(commandName) { Parameters = { { "AdminAddress", m_broker } } };
        }
        private void getPolicyStreams()
        {
            System.Management.Automation.Runspaces.Command cmd = createDefaultCommand("Export-BrokerDesktopPolicy");

            // This is null when the command returns nothing, because InvokeSingleReturn then
            // yields default(byte[]). Both streams are then left empty rather than null.
            byte[] bytes = PowershellInvoker.InvokeSingleReturn<byte[]>(cmd);
            // Both streams are replaced on each call, so any change held in them and not yet sent
            // is dropped.
            m_machinePolicies = new System.IO.MemoryStream();
            m_userPolicies = new System.IO.MemoryStream();

            if (bytes != null)
            {
                using (System.IO.MemoryStream stm = new System.IO.MemoryStream(bytes))
                {
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(stm))
                    {
                        // The blob holds two little-endian 32-bit lengths, then the machine bytes,
                        // then the user bytes. For example, lengths 3 and 2 give an 8-byte header
                        // followed by 5 bytes of data, 13 bytes in all.
                        int machineLength = reader.ReadInt32();
                        int userLength = reader.ReadInt32();

                        // A length of zero or less skips that part and leaves its stream empty.
                        if (machineLength > 0)
                        {
                            m_machinePolicies.Write(reader.ReadBytes(machineLength), 0, machineLength);
                        }
                        if (userLength > 0)
                        {
                            m_userPolicies.Write(reader.ReadBytes(userLength), 0, userLength);
                        }
                    }
                }
            }
        }
        private void setPolicyStreams()
        {
            int machineLength = 0;
            int userLength = 0;
            using (System.IO.MemoryStream stm = new System.IO.MemoryStream())
            {
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stm))
                {
                    if (m_machinePolicies != null)
                    {
                        // The cast to int matches the header, which holds only 32-bit lengths.
                        machineLength = (int)m_machinePolicies.Length;
                    }
                    if (m_userPolicies != null)
                    {
                        userLength = (int)m_userPolicies.Length;
                    }
                    writer.Write(machineLength);
                    writer.Write(userLength);

                    if (machineLength > 0)
                    {
                        byte[] buffer = m_machinePolicies.ToArray();
                        writer.Write(buffer, 0, machineLength);
                    }
                    if (userLength > 0)
                    {
                        byte[] buffer = m_userPolicies.ToArray();
                        writer.Write(buffer, 0, userLength);
                    }

                    // Flushing before stm.ToArray makes sure every header and data byte written is
                    // in the buffer that is sent.
                    writer.Flush();

                    System.Management.Automation.Runspaces.Command cmd = createDefaultCommand("Import-BrokerDesktopPolicy");
                    cmd.Parameters.Add("Policy", stm.ToArray());
                    PowershellInvoker.InvokeNoReturn(cmd);
                }
            }
        }

        public System.IO.MemoryStream UserPoliciesFile
        {
            get
            {
                // Each read fetches fresh copies of both policies, replacing the machine stream
                // too. A non-empty returned stream has its Position at the end after the write, so
                // callers must seek to 0 before reading it.
                getPolicyStreams();
                return m_userPolicies;
            }
            set
            {
                // The set imports both policies together. The other policy is sent from whatever
                // copy this object last held, read from the broker first if it was never read.
                if (m_machinePolicies == null)
                {
                    getPolicyStreams();
                }
                // The caller's stream is kept as given, not copied. setPolicyStreams reads its
                // whole contents through ToArray, whatever its Position.
                m_userPolicies = value;
                setPolicyStreams();
            }
        }
        public System.IO.MemoryStream MachinePoliciesFile
        {
            get
            {
                // Like UserPoliciesFile, this re-reads both policies from the broker and returns a
                // stream positioned at its end.
                getPolicyStreams();
                return m_machinePolicies;
            }
            set
            {
                // The same rule applies here: the user policy is re-sent from the last copy held,
                // or as the broker holds it if it was never read.
                if (m_userPolicies == null)
                {
                    getPolicyStreams();
                }
                m_machinePolicies = value;
                setPolicyStreams();
            }
        }
    }
}
