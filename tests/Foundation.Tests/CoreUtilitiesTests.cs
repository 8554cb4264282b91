/*
 * Exercises small utilities: URL validation order, host and port parsing and joining, CRC-32, the
 * quoted pair parser, and two dictionaries. One dictionary also supports lookup and removal by the
 * reverse mapping; the other can be written while it is being enumerated. Each test builds its
 * objects inline and checks only return values, so the tests share no state.
 */
using System.Collections.Generic;
using Obrotro.Collections;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Foundation.Tests
{
    public class CoreUtilitiesTests
    {
        [Fact]
        public void UrlValidatorAppliesItsRulesInOrder()
        {
            var validator = new UrlValidator { InvalidUrls = new[] { "http://taken/" } };
            Assert.Equal(UrlValidatorResultCode.NotWellFormed, validator.Validate("not a url"));
            Assert.Equal(UrlValidatorResultCode.UserInfoNotAllowed, validator.Validate("http://user@host/"));
            Assert.Equal(UrlValidatorResultCode.QueryStringNotAllowed, validator.Validate("http://host/path?a=1"));
            Assert.Equal(UrlValidatorResultCode.AlreadyInTheList, validator.Validate("HTTP://TAKEN/"));
            Assert.Equal(UrlValidatorResultCode.InvalidScheme, validator.Validate("ftp://host/"));
            // Once queries are allowed, the earlier refusal becomes Valid, so the query was the
            // only rule that URL broke.
            validator.AllowQueryString = true;
            Assert.Equal(UrlValidatorResultCode.Valid, validator.Validate("http://host/path?a=1"));
        }

        [Fact]
        public void HostAndPortAreSplitAndChecked()
        {
            string host;
            int? port;
            Assert.True(HostnameUtilities.TryParseHostAndPort("server.example:8080", out host, out port));
            Assert.Equal("server.example", host);
            Assert.Equal(8080, port);
            // The brackets around an IPv6 address are stripped from the host. 99999 is above the
            // largest port, 65535, so that parse fails.
            Assert.True(HostnameUtilities.TryParseHostAndPort("[::1]:443", out host, out port));
            Assert.Equal("::1", host);
            Assert.False(HostnameUtilities.TryParseHostAndPort("server:99999", out host, out port));
            // A trailing slash on the base and a leading slash on the part are joined into a
            // single slash.
            Assert.Equal("http://a/b/c", HostnameUtilities.UrlCombine("http://a/b/", "/c"));
        }

        [Fact]
        public void Crc32IsTheStandardChecksumInDecimal()
        {
            // 3421780262 is 0xCBF43926, the well-known CRC-32 check value of 123456789, written in
            // decimal. Empty input gives null rather than a checksum.
            Assert.Equal("3421780262", CRC32Calculator.GetCRC32Hash("123456789"));
            Assert.Null(CRC32Calculator.GetCRC32Hash(""));
        }

        [Fact]
        public void PairParserReadsQuotedPairs()
        {
            // Both double and single quotes delimit a value. bare=value has no quotes and is not
            // returned, so the count is 2.
            var pairs = PairParser.ParsePairs("realm=\"Store\", reason='expired' bare=value");
            Assert.Equal(2, pairs.Count);
            Assert.Equal("Store", pairs["realm"]);
            Assert.Equal("expired", pairs["reason"]);
        }

        [Fact]
        public void PairParserKeepsTheFirstValueOfARepeatedKey()
        {
            // The repeated realm neither replaces Store nor adds a third entry.
            var pairs = PairParser.ParsePairs("realm=\"Store\", reason='a', realm=\"Other\"");
            Assert.Equal(2, pairs.Count);
            Assert.Equal("Store", pairs["realm"]);
        }

        [Fact]
        public void CollectionsKeepTheirEntries()
        {
            // Assigning through the indexer adds the new key b; removing a returns true and leaves
            // only b.
            var dictionary = new MultiReadWriteDictionary<string, int> { { "a", 1 } };
            dictionary["b"] = 2;
            Assert.True(dictionary.Remove("a"));
            Assert.Equal(new[] { "b" }, dictionary.Keys);

            // The initializer and the indexer take the int first: 1 maps to one, and a second Add
            // for 1 throws ArgumentException.
            var reverse = new ReverseDictionary<string, int> { { 1, "one" } };
            Assert.Equal("one", reverse[1]);
            Assert.Throws<System.ArgumentException>(() => reverse.Add(1, "uno"));
        }

        [Fact]
        public void ReverseDictionaryRemovesAPairOnlyWhenItsValueMatches()
        {
            // Through ICollection, Remove needs both key and value to match: (1, uno) leaves the
            // entry in place, and (1, one) removes it.
            ICollection<KeyValuePair<int, string>> reverse = new ReverseDictionary<string, int> { { 1, "one" } };
            Assert.False(reverse.Remove(new KeyValuePair<int, string>(1, "uno")));
            Assert.Single(reverse);
            Assert.True(reverse.Remove(new KeyValuePair<int, string>(1, "one")));
            Assert.Empty(reverse);
        }

        [Fact]
        public void MultiReadWriteDictionaryCanBeWrittenWhileEnumerated()
        {
            var dictionary = new MultiReadWriteDictionary<string, int> { { "a", 1 }, { "b", 2 } };
            // The final count of 8 shows that each loop covers only the entries present when it
            // started. The first loop turns a and b into a, b, a2 and b2; the second loop adds a !
            // copy of each of those four keys.
            foreach (var pair in dictionary)
            {
                dictionary[pair.Key + "2"] = pair.Value * 2;
            }
            foreach (var key in dictionary.Keys)
            {
                dictionary[key + "!"] = 0;
            }

            Assert.Equal(8, dictionary.Count);
        }
    }
}
