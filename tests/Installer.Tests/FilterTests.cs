/*
 * Saves a client IP filter with a long comment and reads it into a new filter.
 */
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Xunit;

namespace Installer.Tests
{
    public class FilterTests
    {
        [Fact]
        public void SavedFilterHoldsItsDocumentOnlyAndIsReadBack()
        {
            // A long comment makes the writer flush more than once, so the stream's buffer
            // outgrows the document.
            var filter = new ClientIPFilter(new TransactionalPropertyBag(), new OptionalStringParameters { FilterValue = "10.1.2.3" });
            filter.Comment = new string('a', 7000);

            byte[] saved = filter.Serialize();
            var restored = new ClientIPFilter(new TransactionalPropertyBag(), new OptionalStringParameters());
            restored.Deserialize(saved);

            // No zero byte means the saved bytes hold only the document, without the unused tail
            // of the stream's larger buffer.
            Assert.DoesNotContain((byte)0, saved);
            Assert.Equal(filter.Comment, restored.Comment);
            Assert.Equal("10.1.2.3", restored.FilterValue);
        }
    }
}
