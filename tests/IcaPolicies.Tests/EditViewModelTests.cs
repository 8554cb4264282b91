/*
 * Tests edit view models built directly on settings' data objects. An edit made through a view
 * model must show in the setting's stored value. For the flash URL list, each line is an optional
 * action, then a pattern, then an optional display value. Other tests cover mutually exclusive
 * action radios and the ProGraphics minimum and maximum packed into one number. The multi-port
 * tests cover priorities that exclude each other.
 */
using System;
using System.Linq;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.MultimediaPolicies;
using Obrotro.ICAPolicies;
using Obrotro.RalveVan.ProGraphics;
using Obrotro.ShadowPolicyUI;
using Xunit;

namespace IcaPolicies.Tests
{
    /// <summary>
    /// The view models behind the WPF edit views, used directly on the settings' data objects.
    /// </summary>
    public class EditViewModelTests
    {
        [Fact]
        public void FlashUrlCompatibilityListEditsReachThePolicyLines()
        {
            // The third line has no action and reads as SERVER. The second line ends with the
            // display value 10.1, and the first has none, which shows as "Any instance".
            var values = new TransactionalCollection<string> { "CLIENT http://a.example/*", "BLOCK http://b.example/* 10.1", "http://c.example/*" };
            var policy = new FlashUrlCompatibilityList(values);
            var viewModel = new HDXFlashUrlCompatibilityListViewModel(policy);

            var urls = viewModel.ConfiguredHdxFlashUrls;
            Assert.Equal("SERVER", urls[2].Action);
            Assert.Equal("10.1", urls[1].FlashDisplay);
            Assert.Equal("Any instance", urls[0].FlashDisplay);

            // After the Move the order is c, a, b, so RemoveAt(2) drops the BLOCK line for b.
            urls.Move(2, 0);
            urls.RemoveAt(2);
            urls.Add(new HDXFlashUrlCompatibilityEntry { Action = HDXFlashUrlCompatibilityEntry.FlashUrlActionBlock, UrlPattern = "http://d.example/*" });

            // The line for c keeps its original text without an action, and the new entry is
            // written as "BLOCK pattern".
            Assert.Equal(new[] { "http://c.example/*", "CLIENT http://a.example/*", "BLOCK http://d.example/*" }, policy.Values.ToArray());
            Assert.Equal("http://c.example/*,http://a.example/*,http://d.example/*", viewModel.FormattedHDXFlashUrlList);
        }

        [Fact]
        public void FlashUrlEditKeepsTheChosenActionWhenTheOldRadioClears()
        {
            var entry = new HDXFlashUrlCompatibilityEntry { Action = HDXFlashUrlCompatibilityEntry.FlashUrlActionServer, UrlPattern = "http://a.example/*" };
            var viewModel = new HDXFlashUrlCompatibilityViewModel(entry);
            Assert.False(viewModel.IsRenderClientAction);
            Assert.True(viewModel.IsRenderServerAction);

            // The new radio is set before the old one clears, and clearing server must leave Block
            // as the action.
            viewModel.IsBlockAction = true;
            viewModel.IsRenderServerAction = false;

            Assert.Equal(HDXFlashUrlCompatibilityEntry.FlashUrlActionBlock, viewModel.HDXFlashUrlCompatEntry.Action);
        }

        [Fact]
        public void ProGraphicsMinimumAndMaximumShareTheSettingValue()
        {
            // The maximum is in the high 16 bits and the minimum in the low ones: (100 << 16) | 10
            // gives min 10 and max 100.
            var setting = new ProGraphicsObj { State = Obrotro.RalveVan.ProGraphics.StateDefault.Enabled, Value = (100 << 16) | 10 };
            var viewModel = new ProGraphicsViewModel(setting);
            Assert.Equal(10, viewModel.Min);
            Assert.Equal(100, viewModel.Max);

            viewModel.Max = 80;
            viewModel.Min = 20;
            // 80 << 16 is 5242880, and 5242880 plus 20 is 5242900.
            Assert.Equal(5242900, setting.Value);
            Assert.Equal("Minimum quality: 20, maximum quality: 80", viewModel.FormattedProGraphicsMinMaxDisplay);
            setting.Validate();

            // 101 is outside 0 to 100, so Validate throws.
            viewModel.Max = 101;
            Assert.Contains("between 0 and 100", Assert.Throws<InvalidOperationException>(() => setting.Validate()).Message);
        }

        [Fact]
        public void MultiPortPrioritiesExcludeEachOtherAndFormTheSettingValue()
        {
            var policy = new MultiPortPolicy();
            var viewModel = new MultiPortViewModel(policy);
            viewModel.CGPPort1 = 2599;
            viewModel.CGPPort2 = 2600;
            // The ports are set one after the other, and each pair in the value is written as
            // "port,priority;".
            Assert.Equal("2599,0;2600,2;", policy.Value);

            // Once port 1 takes Low, port 2 offers only Very high and Medium, and port 3 only
            // Medium. The value then reads 3 for port 1 and 0 for port 2, shown as Low and Very
            // high.
            viewModel.CGPPort1PrioritySelected = viewModel.CGPPort1PriorityOptions.Single(p => p.Value == MultiPortPolicyPriority.Low);
            Assert.Equal(new[] { MultiPortPolicyPriority.VeryHigh, MultiPortPolicyPriority.Medium }, viewModel.CGPPort2PriorityOptions.Select(p => p.Value).ToArray());
            Assert.Equal(new[] { MultiPortPolicyPriority.Medium }, viewModel.CGPPort3PriorityOptions.Select(p => p.Value).ToArray());
            Assert.Equal("2599,3;2600,0;", policy.Value);
            Assert.Equal("2599 (Low); 2600 (Very high); ", viewModel.MultiPortSetting);

            viewModel.CGPPort2 = 2599;
            // The same port on two lines fails Validate.
            Assert.Contains("must be different", Assert.Throws<InvalidOperationException>(() => policy.Validate()).Message);
        }
    }
}
