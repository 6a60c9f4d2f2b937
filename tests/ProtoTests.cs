using Google.Protobuf;
using SolreTec.Internal.Proto.StellarWeb;
using Xunit;

namespace Tests
{
    public class ProtoTests
    {
        [Fact]
        public void MainDescriptorRoundTripsWebMessages()
        {
            var descriptor = StellarWebMainReflection.Descriptor;
            Assert.Equal("StellarWeb_main.proto", descriptor.Name);
            Assert.Equal(21, descriptor.MessageTypes.Count);
            Assert.Equal(typeof(PClientType), descriptor.EnumTypes[0].ClrType);

            var request = new PWebModuleRequest { Trx = "trx-1", Bet = 150, ClientType = PClientType.Web, Targets = { 2, 7 } };
            request.BetInfo.Add(new BetInfo { Bet = 50, Targets = { 3 } });
            var requestParser = descriptor.FindTypeByName<Google.Protobuf.Reflection.MessageDescriptor>("PWebModuleRequest").Parser;
            Assert.Equal(request, requestParser.ParseFrom(request.ToByteArray()));

            var response = new PWebModuleResponse { Trx = "trx-1", IsExpired = true, DelayMap = { ["pilot"] = 120 } };
            var parsed = (PWebModuleResponse)descriptor.FindTypeByName<Google.Protobuf.Reflection.MessageDescriptor>("PWebModuleResponse")
                .Parser.ParseFrom(response.ToByteArray());
            Assert.Equal(response, parsed);
            Assert.True(parsed.IsExpired);
            Assert.Equal(120, parsed.DelayMap["pilot"]);
        }
    }
}
