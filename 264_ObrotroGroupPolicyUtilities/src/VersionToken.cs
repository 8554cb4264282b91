/*
 * Encodes supported product versions and scopes as two 32-bit sets, and translates between that
 * form, a semicolon-separated metadata string and a readable summary. VersionToken is the value
 * type, offering equality, union, intersection and a match test that needs both sets to overlap.
 * VersionTokenDecoder builds product, version and scope items from its static tables, handing each
 * item the decoder itself. It parses metadata by setting selection flags on those items and
 * renders a token by reading the flags back. Which bit stands for which item is not set in this
 * code.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Runtime.CompilerServices;

namespace Obrotro.GroupPolicy.Utilities
{
    public struct VersionToken
    {
        /// <summary>
        /// Scope and version bits are kept apart; every operation below works on the raw Data int
        /// of each.
        /// </summary>
        internal BitVector32 _scopeStorage;
        internal BitVector32 _versionStorage;

        /// <summary>
        /// True only when the tokens share at least one version bit and at least one scope bit. For
        /// example, versions 0b0110 and 0b0100 overlap, but scopes 0b01 and 0b10 do not, so the
        /// result is false.
        /// </summary>
        public bool Match(VersionToken right)
        {
            return (_versionStorage.Data & right._versionStorage.Data) != 0 && (_scopeStorage.Data & right._scopeStorage.Data) != 0;
        }

        /// <summary>
        /// Sets all 32 bits of both sets (-1) in place and returns a copy. When called on a mutable
        /// field, as the decoder constructors do, the field itself changes.
        /// </summary>
        public VersionToken EnableAll()
        {
            _scopeStorage = new BitVector32(-1);
            _versionStorage = new BitVector32(-1);
            return this;
        }

        /// <summary>
        /// Equality compares both raw ints, so two tokens are equal only when every scope bit and
        /// every version bit matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is VersionToken && this == (VersionToken)obj;
        }

        public static bool operator ==(VersionToken left, VersionToken right)
        {
            return left._scopeStorage.Data == right._scopeStorage.Data && left._versionStorage.Data == right._versionStorage.Data;
        }

        public static bool operator !=(VersionToken left, VersionToken right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return _scopeStorage.GetHashCode() ^ _versionStorage.GetHashCode();
        }

        /// <summary>
        /// Union: a bit set in either token is set in the result, for each of the two sets
        /// separately. The &amp; operator below is the matching intersection.
        /// </summary>
        public static VersionToken operator |(VersionToken left, VersionToken right)
        {
            VersionToken result = new VersionToken();
            result._scopeStorage = new BitVector32(left._scopeStorage.Data | right._scopeStorage.Data);
            result._versionStorage = new BitVector32(left._versionStorage.Data | right._versionStorage.Data);
            return result;
        }

        public static VersionToken operator &(VersionToken left, VersionToken right)
        {
            VersionToken result = new VersionToken();
            result._scopeStorage = new BitVector32(left._scopeStorage.Data & right._scopeStorage.Data);
            result._versionStorage = new BitVector32(left._versionStorage.Data & right._versionStorage.Data);
            return result;
        }

        /// <summary>
        /// These give the same results as | and &amp;.
        /// </summary>
        public VersionToken BitwiseOr(VersionToken right)
        {
            return this | right;
        }

        public VersionToken BitwiseAnd(VersionToken right)
        {
            return this & right;
        }
    }

    public sealed class VersionTokenDecoder: INotifyPropertyChanged
    {
        internal VersionToken _supportedVersions;
        internal VersionToken _visibleVersions;

        /// <summary>
        /// The supported token starts empty (all bits zero, the struct default), while the visible
        /// token is enabled in full.
        /// </summary>
        public VersionTokenDecoder()
        {
            Initialize();

            _visibleVersions.EnableAll();
        }

        public VersionTokenDecoder(VersionToken supportedVersions)
        {
            Initialize();

            _supportedVersions = supportedVersions;
            
            _visibleVersions.EnableAll();
        }

        /// <summary>
        /// Both tokens are taken as given; nothing here checks that visible is a subset of
        /// supported.
        /// </summary>
        public VersionTokenDecoder(VersionToken supportedVersions, VersionToken visibleVersions)
        {
            Initialize();

            _supportedVersions = supportedVersions;
            _visibleVersions = visibleVersions;
        }

        public Collection<VersionTokenProduct> Products
        {
            get;
            private set;
        }

        public Collection<VersionTokenScope> Scopes
        {
            get;
            private set;
        }

        /// <summary>
        /// Each key is a product short name with its versions; Initialize builds one product item
        /// per entry, which gives two products with two versions each.
        /// </summary>
        private static readonly Dictionary<string, List<Version>> availableVersions = new Dictionary<string, List<Version>>
        {
            { "XA", new List<Version> { new Version("6.0"), new Version("6.5") } },
            { "XD", new List<Version> { new Version("5.0"), new Version("5.2") } }
        };

        /// <summary>
        /// Scope short names that S= entries in metadata are matched against, case-sensitively.
        /// </summary>
        private static readonly IEnumerable<string> availableScopes = new List<string> { "XA", "XD", "AD" };

        /// <summary>
        /// Parsing sets selection flags on the throwaway decoder's items. The token returned is
        /// whatever _supportedVersions holds afterwards; it was cleared to zero at the start of the
        /// parse.
        /// </summary>
        public static VersionToken CreateFromString(string metadata)
        {
            VersionTokenDecoder decoder = new VersionTokenDecoder();
            decoder.InitializeFromString(metadata);
            return decoder._supportedVersions;
        }

        /// <summary>
        /// Flattens every product's versions and counts those reporting IsVisible; with the tables
        /// above the result is between 0 and 4.
        /// </summary>
        public int CountOfVisibleVersions()
        {
            return Products.SelectMany(product => product.ProductVersions).Where(version => version.IsVisible).Count();
        }

        public VersionToken SupportedVersions
        {
            get
            {
                return _supportedVersions;
            }
            set
            {
                // Raises PropertyChanged only when the new token differs in some bit, so assigning
                // an equal value is silent.
                if (_supportedVersions != value)
                {
                    _supportedVersions = value;
                    OnPropertyChanged("SupportedVersions");
                }
            }
        }
        
        public VersionToken VisibleVersions
        {
            get
            {
                return _visibleVersions;
            }
        }

        /// <summary>
        /// Renders the parsed token, then appends the source text after a newline, in the form
        /// (from 'P=*').
        /// </summary>
        public static string CreateCanonicalString(string metadata)
        {
            return VersionTokenDecoder.CreateCanonicalString(VersionTokenDecoder.CreateFromString(metadata)) + Environment.NewLine + "(from '" + metadata + "')";
        }

        public static string CreateCanonicalString(VersionToken token)
        {
            var result = new StringBuilder();

            var fromToken = new VersionTokenDecoder(token);

            bool productHasVersion;
            // A product flagged IsSelected prints one "all versions" line. Otherwise its name is
            // printed once, before its first selected version, followed by one indented "  V:"
            // line per selected version. A product with no selected version prints nothing.
            foreach (VersionTokenProduct productItem in fromToken.Products)
            {
                if (productItem.IsSelected == true)
                {
                    result.AppendLine(productItem.DisplayName + ", all versions");
                }
                else
                {
                    productHasVersion = false;
                    foreach (VersionTokenProductVersion versionItem in productItem.ProductVersions.Where(x => x.IsSelected))
                    {
                        if (!productHasVersion)
                        {
                            result.AppendLine(productItem.DisplayName);
                        }
                        productHasVersion = true;
                        result.AppendLine("  V:" + versionItem.Version);
                    }
                }
            }
                            
            // A blank line separates the product block from the scope block.
            result.AppendLine();

            // Three cases: every scope selected, some selected (listed one per line), or none. For
            // "S=ZZ", which matches no scope name, the parse leaves every scope unselected and
            // this prints "No scopes defined!".
            if (fromToken.Scopes.All(x => x.IsSelected))
            {
                result.AppendLine("All scopes");
            }
            else if (fromToken.Scopes.Any(x => x.IsSelected))
            {
                result.AppendLine("Supported Scopes:");
                foreach(var scope in fromToken.Scopes.Where(x => x.IsSelected))
                {
                    result.AppendLine("  "+scope.DisplayName);
                }
            }
            else
            {
                result.AppendLine("No scopes defined!");
            }
            
            return result.ToString();
        }

        /// <summary>
        /// Builds fresh collections on every call, one product item per table entry and one scope
        /// item per scope name, so each decoder has its own item instances.
        /// </summary>
        private void Initialize()
        {
            Products = new Collection<VersionTokenProduct>();
            Scopes = new Collection<VersionTokenScope>();
            
            foreach (KeyValuePair<string, List<Version>> product in availableVersions)
                Products.Add(new VersionTokenProduct(this, product.Key, product.Value));
                
            foreach (string scope in availableScopes)
                Scopes.Add(new VersionTokenScope(this, scope));
        }

        /// <summary>
        /// Metadata is a list of entries separated by ';', with empty entries dropped, e.g.
        /// "P=XA,6.0;S=AD". The first two characters pick the kind of entry and the rest is split
        /// on ','. An entry shorter than two characters makes Substring throw
        /// ArgumentOutOfRangeException, and an entry with a prefix other than "P=" or "S=" is
        /// skipped.
        /// </summary>
        private void InitializeFromString(string metadata)
        {
            _supportedVersions._versionStorage = new BitVector32();
            _supportedVersions._scopeStorage = new BitVector32();

            bool sawAScope = false;
            foreach (string substr in metadata.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] substring = substr.Substring(2).Split(new char[] { ',' });

                switch (substr.Substring(0, 2))
                {
                    case "P=":
                        // P= takes a product name, an optional minimum version and an optional
                        // maximum version, so four or more parts throw.
                        if (substring.Length < 1 || substring.Length > 3)
                        {
                            throw new ArgumentException("unable to parse '" + substr + "'", "metadata");
                        }
                        // Only a lone "*" is the wildcard, and it selects every version of every
                        // product. "*,5.0" is not a wildcard and matches no product name.
                        bool isWildcard = (substring.Length == 1 && substring[0] == "*");
                        Predicate<VersionTokenProduct> productMatch = (p) => { return isWildcard || p.ShortName == substring[0]; };
                        // Bounds are inclusive. Because of &&, a bound is parsed with new Version
                        // only after the product name has matched. So "P=XD,5.1" selects 5.2 but
                        // not 5.0, "P=XA" selects both XA versions, and a malformed bound throws
                        // only when the product exists.
                        Predicate<VersionTokenProductVersion> minVersionMatch = (v) => { return isWildcard || substring.Length < 2 || v.Version >= new Version(substring[1]); };
                        Predicate<VersionTokenProductVersion> maxVersionMatch = (v) => { return isWildcard || substring.Length < 3 || v.Version <= new Version(substring[2]); };
                        foreach (VersionTokenProduct product in Products)
                        {
                            foreach (VersionTokenProductVersion version in product.ProductVersions)
                            {
                                // |= only adds: selections from several P= entries accumulate, and
                                // a later entry never clears one.
                                version.IsSelected |= productMatch(product) && minVersionMatch(version) && maxVersionMatch(version);
                            }
                        }
                        break;
                    case "S=":
                        // S= names exactly one scope; "S=XA,XD" throws, so several scopes need
                        // separate entries such as "S=XA;S=XD".
                        if (substring.Length != 1)
                        {
                            throw new ArgumentException("unable to parse '" + substr + "'", "metadata");
                        }
                        // Set even when the name matches no scope, which turns off the select-all
                        // default below.
                        sawAScope = true;
                        Predicate<VersionTokenScope> scopeMatch = (s) => { return s.ShortName == substring[0]; };
                        foreach (VersionTokenScope scope in Scopes)
                        {
                            scope.IsSelected |= scopeMatch(scope);
                        }
                        break;
                }
            }

            // Metadata with no S= entry at all means every scope is supported.
            if (!sawAScope)
            {
                foreach (VersionTokenScope scope in Scopes)
                {
                    scope.IsSelected = true;
                }
            }
        }

        internal int _versionMask { get; set; }
        internal int _scopeMask { get; set; }

        /// <summary>
        /// Raised with this decoder as sender; does nothing when no handler is subscribed.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
