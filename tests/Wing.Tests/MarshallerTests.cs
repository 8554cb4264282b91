/*
 * Round-trips NFuse protocol messages through NFuseProtocolMarshaller. One test writes a request
 * to UTF-8 XML and parses it back. One parses a hand-written response and checks that element text
 * comes back typed. The last checks what the parser returns for malformed and foreign documents.
 * Each test builds its own marshaller, so no last-exception state carries over between them.
 */
using System.Text;
using System.Xml;
using NFuseProtocol;
using Xunit;

namespace Wing.Tests
{
    public class MarshallerTests
    {
        [Fact]
        public void AMessageReadsBackAsItWasWritten()
        {
            // The two arguments give the version written in the header, as the expected prefix
            // below shows: 5, 5 becomes version="5.5".
            var marshaller = new NFuseProtocolMarshaller(5, 5);
            // The scope text, password and second ID hold &, <, >, both quote marks and a
            // backslash. They read back unchanged only if the writer escapes them and the parser
            // unescapes them.
            var request = new TRequestAppData
            {
                Scope = new TScope { traverse = "subtree", Scope = "Tools & <Games>" },
                AppName = new[] { "Notepad", "Calculator" },
                Credentials = new TCredentials
                {
                    UserName = "alice",
                    Password = new TPassword { encoding = "cleartext", Password = "a\"b'c" },
                    ID = new[] { new TID { type = "SID", ID = "S-1" }, new TID { type = "SAM", ID = @"EXAMPLE\alice" } }
                },
                DesiredIconData = new[] { new TDesiredIconData { size = "32", bpp = "32", format = "raw" } }
            };

            string xml = marshaller.MarshallMessageUTF8(request);
            // ParseXmlBytes takes bytes, so the string is encoded as UTF-8, the encoding the
            // written header declares.
            var parsed = (TRequestAppData)marshaller.ParseXmlBytes(Encoding.UTF8.GetBytes(xml));

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<!DOCTYPE NFuseProtocol SYSTEM \"NFuse.dtd\">\n<NFuseProtocol version=\"5.5\">", xml);
            Assert.Equal("subtree", parsed.Scope.traverse);
            Assert.Equal("Tools & <Games>", parsed.Scope.Scope);
            Assert.Equal(new[] { "Notepad", "Calculator" }, parsed.AppName);
            Assert.Equal("a\"b'c", parsed.Credentials.Password.Password);
            Assert.Equal(@"EXAMPLE\alice", parsed.Credentials.ID[1].ID);
            Assert.Equal("32", parsed.DesiredIconData[0].size);
        }

        [Fact]
        public void ResponseValuesAreTypedByTheirDescriptors()
        {
            // SeqNo has spaces around 7, and Unknown is an element AppData does not have. The
            // expected values show the numeric text is trimmed before conversion and parsing
            // carries on past the unknown element.
            const string xml = "<NFuseProtocol version=\"5.5\"><ResponseAppData><AppDataSet><AppData type=\"x\">" +
                               "<InName>Notepad</InName><SeqNo> 7 </SeqNo><Unknown>ignored</Unknown>" +
                               "<IconData size=\"16\" bpp=\"32\" format=\"raw\">AAAA</IconData></AppData></AppDataSet></ResponseAppData></NFuseProtocol>";

            var response = (TResponseAppData)new NFuseProtocolMarshaller().ParseXmlBytes(Encoding.UTF8.GetBytes(xml));

            TAppData app = response.AppDataSet[0].AppDataList[0];
            Assert.Equal("Notepad", app.InName);
            Assert.Equal(7, app.SeqNo);
            Assert.Equal(16, app.IconData[0].size);
            Assert.Equal("AAAA", app.IconData[0].IconData);
        }

        [Fact]
        public void BadOrForeignDocumentsGiveNoMessage()
        {
            var marshaller = new NFuseProtocolMarshaller();

            // A truncated document yields null rather than throwing, and the XmlException that
            // stopped it is kept for GetLastParserException.
            Assert.Null(marshaller.ParseXmlBytes(Encoding.UTF8.GetBytes("<NFuseProtocol><ResponseError>")));
            Assert.IsType<XmlException>(marshaller.GetLastParserException());

            // A well-formed document with another root also yields null. The last exception is
            // then null again, so each parse replaces the error of the one before.
            Assert.Null(marshaller.ParseXmlBytes(Encoding.UTF8.GetBytes("<AdminProtocol><ResponseError/></AdminProtocol>")));
            Assert.Null(marshaller.GetLastParserException());
        }
    }
}
