/*
 * Turns the farm settings into the configuration's ordered farm list and the roaming groups of
 * each farm, and throws ConfigurationException at the first bad value. buildFarmConfiguration
 * sorts keys with one pattern: farm values go straight through parseFarm, while group keys wait
 * until the farm list is built and checked for duplicate names. parseFarm splits a value on
 * commas; items with a known name before a colon are options, read through findOption, and every
 * other item is a server address. Each group key then finds its farm's name by re-reading that
 * farm's Name option, and a last check demands groups on every farm or on none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wi.config
{
    using CommonStringsLocaliser = global::config.config.CommonStringsLocaliser;

    /// <summary>
    /// Reads the farms of the site from the settings (keys in upper case):
    ///   FarmN=server[,server...],Name:farm name[,XMLPort:80][,Transport:HTTP|HTTPS|SSL]
    ///         [,SSLRelayPort:443][,LoadBalance:On|Off][,BypassDuration:minutes]
    ///         [,AllFailedBypassDuration:minutes][,TicketTimeToLive:seconds]
    ///         [,RADETicketTimeToLive:seconds][,FarmType:type][,LegacyWorkspaceControl:On|Off]
    ///   RecoveryFarmN=the same, for a farm used only when the others fail
    ///   FarmNGroups=group[,group...], the roaming groups of farm N.
    /// N runs from 1 to ConfigurationKeys.Farm_MaxNo; farms are kept in the order of N, recovery
    /// farms after the others.
    /// </summary>
    public static class FarmConfigurationParser
    {
        /// <summary>
        /// Group 1 is the prefix, group 2 the number and group 3 the optional group suffix. The
        /// pattern is anchored and case-sensitive against the upper-cased constants, so keys in
        /// other case never match and are skipped.
        /// </summary>
        private static readonly Regex FarmKey = new Regex(
            "^(" + ConfigurationKeys.ConfKey_RecoveryFarmPrefix.ToUpper() + "|" + ConfigurationKeys.ConfKey_FarmPrefix.ToUpper() + ")(\\d+)(" +
            ConfigurationKeys.ConfKey_FarmGroupSuffix.ToUpper() + ")?$");

        /// <summary>
        /// Only these names make an item an option. Any other "name:value" item, a server with a
        /// port among them, is treated as a server.
        /// </summary>
        private static readonly string[] Options =
        {
            ConfigurationKeys.Farm_Name, ConfigurationKeys.Farm_XmlPort, ConfigurationKeys.Farm_SslRelayPort,
            ConfigurationKeys.Farm_Transport, ConfigurationKeys.Farm_BypassDuration, ConfigurationKeys.Farm_AllFailedBypassDuration,
            ConfigurationKeys.Farm_LoadBalance, ConfigurationKeys.Farm_TTL, ConfigurationKeys.Farm_RADE_TTL,
            ConfigurationKeys.Farm_Type, ConfigurationKeys.Legacy_Workspace_Control
        };

        public static void buildFarmConfiguration(Configuration config, Dictionary<string, string> settings)
        {
            // Each farm is kept with its recovery flag and number because the settings are read in
            // dictionary order, not in the order of N.
            var farms = new List<Tuple<bool, int, MPSFarmConfig>>();
            // Group keys are resolved only after every farm value has parsed, so a bad farm value
            // is reported before any group error.
            var groupSettings = new List<Tuple<string, string>>();

            foreach (var setting in settings)
            {
                Match match = FarmKey.Match(setting.Key);
                if (!match.Success)
                {
                    continue;
                }
                int number;
                // A number below 1 or above Farm_MaxNo is rejected, and so is a digit run too long
                // for int, because TryParse fails on it.
                if (!int.TryParse(match.Groups[2].Value, out number) || number < 1 || number > ConfigurationKeys.Farm_MaxNo)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidFarmNumberMessage());
                }
                // A value of only spaces counts as empty.
                if (string.IsNullOrEmpty(setting.Value) || setting.Value.Trim().Length == 0)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetNoValuesMessage(setting.Key));
                }
                bool recovery = match.Groups[1].Value == ConfigurationKeys.ConfKey_RecoveryFarmPrefix.ToUpper();
                if (match.Groups[3].Success)
                {
                    // The group value stays unparsed here; the loop after the farms are built
                    // splits and checks it.
                    groupSettings.Add(Tuple.Create(setting.Key, setting.Value));
                }
                else
                {
                    farms.Add(Tuple.Create(recovery, number, parseFarm(setting.Value, recovery)));
                }
            }

            // false sorts before true, so ordinary farms come first and recovery farms after, each
            // by number. For example FARM2, RECOVERYFARM1 and FARM1 come out as FARM1, FARM2,
            // RECOVERYFARM1.
            var farmConfigs = farms.OrderBy(f => f.Item1).ThenBy(f => f.Item2).Select(f => f.Item3).ToList();
            // Names are compared ignoring case and across ordinary and recovery farms, so "Sales"
            // and "SALES" clash even if one is a recovery farm.
            if (farmConfigs.GroupBy(f => f.Name, StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1))
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetDuplicateFarmNameMessage());
            }
            config.MPSFarmConfigs = farmConfigs;

            foreach (var groupSetting in groupSettings)
            {
                // Cutting the suffix length off the key gives the farm key that shares its prefix
                // and number. Because the key matched the pattern, the suffix is always at its
                // end.
                string farmKey = groupSetting.Item1.Substring(0, groupSetting.Item1.Length - ConfigurationKeys.ConfKey_FarmGroupSuffix.Length);
                // A null here means no farm key with that prefix and number, such as a groups key
                // for farm 3 when only farm 1 and farm 2 are set.
                string farmValue = settings.GetOrDefault(farmKey);
                if (farmValue == null)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetGroupsNotAssignedToFarmMessage(groupSetting.Item1));
                }
                // The name comes from the same Name option that parseFarm used, and that farm
                // value has already passed parseFarm, so the name is not empty.
                string farmName = findOption(split(farmValue), ConfigurationKeys.Farm_Name);
                var groups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string group in split(groupSetting.Item2))
                {
                    // An empty group comes from two commas in a row or from a trailing comma.
                    if (group.Length == 0)
                    {
                        throw new ConfigurationException(CommonStringsLocaliser.GetInvalidGroupNameMessage(farmName));
                    }
                    // HashSet.Add returns false for a group already seen, ignoring case, so "A,a"
                    // fails here.
                    if (!groups.Add(group))
                    {
                        throw new ConfigurationException(CommonStringsLocaliser.GetDuplicateFarmGroupNameMessage(farmName, group));
                    }
                }
                config.FarmGroups[farmName] = groups;
            }

            // Roaming works across all farms or none.
            if (config.FarmGroups.Count > 0 && farmConfigs.Any(f => !config.FarmGroups.ContainsKey(f.Name)))
            {
                // Once any farm has groups, every farm needs them, recovery farms included.
                throw new ConfigurationException(CommonStringsLocaliser.GetGroupsNotAssignedToFarmsMessage());
            }
        }

        private static MPSFarmConfig parseFarm(string value, bool recovery)
        {
            string[] items = split(value);
            string name = findOption(items, ConfigurationKeys.Farm_Name);
            // A missing Name option and "Name:" with nothing after the colon are rejected alike.
            if (string.IsNullOrEmpty(name))
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoFarmNameMessage());
            }

            // A missing Transport option means HTTP. "Transport:" with no value gives an empty
            // string, which is rejected next.
            string transport = findOption(items, ConfigurationKeys.Farm_Transport) ?? ConfigurationKeys.Transport_HTTP;
            if (transport.Length == 0)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoTransportMessage());
            }
            // The match is swapped for the constant's own spelling, so "https" becomes
            // Transport_HTTPS and the reference comparison when picking the port default holds.
            transport = new[] { ConfigurationKeys.Transport_HTTP, ConfigurationKeys.Transport_HTTPS, ConfigurationKeys.Transport_SSL }
                .FirstOrDefault(t => t.EqualsIgnoreCase(transport));
            if (transport == null)
            {
                // The message shows the value as written, because the variable now holds null.
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidTransportMessage(findOption(items, ConfigurationKeys.Farm_Transport)));
            }

            // Servers without a port get 443 under HTTPS and 80 under HTTP or SSL, unless XMLPort
            // is given; the relay port defaults to 443.
            int xmlPort = parsePort(findOption(items, ConfigurationKeys.Farm_XmlPort), transport == ConfigurationKeys.Transport_HTTPS ? 443 : 80);
            int sslRelayPort = parsePort(findOption(items, ConfigurationKeys.Farm_SslRelayPort), 443);

            var farm = new MPSFarmConfig(name) { IsBackup = recovery };
            foreach (string server in items.Where(item => !isOption(item)))
            {
                ServiceAddress address = ConfigurationParser.parseServiceAddress(server);
                // Only an address that carries no port of its own gets the farm's XML port. For
                // example "srv1" under Transport:HTTPS becomes srv1 on 443.
                if (address.Port == ServiceAddress.PORT_UNSPECIFIED)
                {
                    address = new ServiceAddress(address.Host, xmlPort);
                }
                farm.Connections.Add(new MPSConnectionConfig(address, transport, sslRelayPort));
            }
            // A value made only of options names no server.
            if (farm.Connections.Count == 0)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoXmlServiceMessage());
            }

            string loadBalance = findOption(items, ConfigurationKeys.Farm_LoadBalance);
            if (loadBalance != null)
            {
                // Without the option, load balancing keeps the default that MPSFarmConfig was
                // built with.
                farm.UseLoadBalancing = ConfigurationParser.parseOnOff(loadBalance);
            }
            string legacyWorkspaceControl = findOption(items, ConfigurationKeys.Legacy_Workspace_Control);
            if (legacyWorkspaceControl != null)
            {
                farm.LegacyWorkspaceControl = ConfigurationParser.parseOnOff(legacyWorkspaceControl);
            }
            // Unlike the time-to-live values, an absent bypass duration assigns null rather than
            // keeping the farm's earlier value.
            farm.FailedServerBypassDuration = parseMinutes(findOption(items, ConfigurationKeys.Farm_BypassDuration));
            farm.AllFailedBypassDuration = parseMinutes(findOption(items, ConfigurationKeys.Farm_AllFailedBypassDuration));
            // An absent option keeps the value the farm already has, so the MPSFarmConfig default
            // stays.
            farm.TicketTimeToLive = parseSeconds(findOption(items, ConfigurationKeys.Farm_TTL), farm.TicketTimeToLive);
            farm.RadeTicketTimeToLive = parseSeconds(findOption(items, ConfigurationKeys.Farm_RADE_TTL), farm.RadeTicketTimeToLive);

            // An unknown farm type keeps the default.
            farm.FarmType = FarmType.fromString(findOption(items, ConfigurationKeys.Farm_Type)) ?? farm.FarmType;
            return farm;
        }

        private static string[] split(string value)
        {
            // Items are trimmed, and empty items stay in place as empty strings.
            return value.Split(',').Select(item => item.Trim()).ToArray();
        }

        private static bool isOption(string item)
        {
            // colon > 0 keeps an item that starts with a colon from being an option. "srv1:8080"
            // is not an option because "srv1" is not in Options.
            int colon = item.IndexOf(':');
            return colon > 0 && Options.Any(option => option.EqualsIgnoreCase(item.Substring(0, colon).Trim()));
        }

        /// <summary>
        /// The value of "option:value" among the items, or null when the option is not given.
        /// </summary>
        private static string findOption(IEnumerable<string> items, string option)
        {
            // If an option appears twice, the first occurrence wins. The value is everything after
            // the first colon, trimmed, so "Name: Farm A" gives "Farm A".
            return items.Where(isOption)
                        .Select(item => new { Name = item.Substring(0, item.IndexOf(':')).Trim(), Value = item.Substring(item.IndexOf(':') + 1).Trim() })
                        .Where(pair => pair.Name.EqualsIgnoreCase(option))
                        .Select(pair => pair.Value)
                        .FirstOrDefault();
        }

        private static int parsePort(string value, int defaultPort)
        {
            if (value == null)
            {
                return defaultPort;
            }
            int port;
            // 0, 65536 and text that is not a number are all rejected.
            if (!int.TryParse(value, out port) || port < 1 || port > 65535)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidServicePortMessage(value));
            }
            return port;
        }

        private static TimeSpan? parseMinutes(string value)
        {
            if (value == null)
            {
                return null;
            }
            int minutes;
            // "0" gives a zero duration, which differs from the null that an absent option
            // returns.
            if (!int.TryParse(value, out minutes) || minutes < 0)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidBypassDurationMessage());
            }
            return TimeSpan.FromMinutes(minutes);
        }

        private static TimeSpan parseSeconds(string value, TimeSpan defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }
            int seconds;
            // Whole seconds only; "90" gives one minute thirty seconds, and a negative or
            // fractional value is rejected.
            if (!int.TryParse(value, out seconds) || seconds < 0)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidTimeoutMessage());
            }
            return TimeSpan.FromSeconds(seconds);
        }
    }
}
