/*
 * Checks that copies made by ObjectCloner and by a client command's Clone keep all their values,
 * and that a MES management collection survives a round trip through its XML text.
 */
using System.Xml;
using EVTAVAN.ARC.Engine.Utilities;
using Xunit;
using Mes = EVTAVAN.ARC.Engine.MesManagementCollectionClass;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void ObjectClonerMakesADeepCopyOfAClientCommand()
        {
            var data = new XmlDocument();
            data.LoadXml("<Request Op=\"Start\" />");
            var rpc = new RPCXmlTCPClientToPLMsg(RPCTypeEnum.Request, "PL1", "M1", data);
            var cmd = new ClientCmdProdLine(new ProductionLineClientRPCRequestCmd(rpc, "C1", 7u, 3));

            // The copy holds a new Cmd object but the same timestamp and fields, down to the
            // attribute inside the nested XmlDocument.
            var copy = (ClientCmdProdLine)cmd.Clone();

            Assert.NotSame(cmd.Cmd, copy.Cmd);
            Assert.Equal(cmd.TimeStamp, copy.TimeStamp);
            Assert.Equal(ClientCmdTypeEnum.ProdLineCmd, copy.CommandType);
            var copied = (ProductionLineClientRPCRequestCmd)copy.Cmd;
            Assert.Equal("PL1|M1|C1|7|3", string.Join("|", copied.ProductionLineName, copied.RPCMsg.ModuleName, copied.ClientName, copied.ClientID, copied.RequestID));
            Assert.Equal("Start", copied.RPCMsg.Data.DocumentElement.GetAttribute("Op"));
            // Cloning an empty XmlDocument yields null.
            Assert.Null(ObjectCloner.Clone(new XmlDocument()));
        }

        [Fact]
        public void ModuleTypesOfALineAreCopied()
        {
            // The module types of a DummyProductionLine are copied, and each copied entry stays
            // keyed by its own name.
            var types = (PLModuleTypes)ObjectCloner.Clone(new EVTAVAN.ARC.Engine.Configuration.DeviceControls.DummyProductionLine().GetModuleTypes());

            Assert.NotEmpty(types);
            foreach (var type in types)
                Assert.Equal(type.Key, type.Value.Name);
        }

        [Fact]
        public void MesManagementCollectionIsSavedAsXmlTextAndReadBack()
        {
            var saved = new Mes.MESManagementCollection();
            // The first key's third part is null and the second's is empty; each is looked up
            // again with the same value.
            saved.Add(new Mes.MESManagementKey("GR", "P1", null), new Mes.MESManagementValue("L1", "U1", true, "a", null, null, "d"));
            saved.Add(new Mes.MESManagementKey("GR", "P2", ""), new Mes.MESManagementValue("L2", "U2", false, null, null, null, null));

            string text = saved.SaveToString();
            var loaded = new Mes.MESManagementCollection();
            loaded.LoadFromString(text);

            Mes.MESManagementValue first = loaded[new Mes.MESManagementKey("GR", "P1", null)];
            Assert.Equal("L1|U1|True|a|d", string.Join("|", first.Line, first.Unit, first.Actif, first.PLParam1, first.PLParam4));
            Assert.True(loaded.Contains(new Mes.MESManagementKey("GR", "P2", "")));
            // A key that was never saved gives null instead of throwing.
            Assert.Null(loaded[new Mes.MESManagementKey("GR", "P3", null)]);
            Assert.Equal(2, loaded.MESCmdList.Count);
            // Loading an empty string leaves the entries already loaded in place, so the count
            // stays 2.
            loaded.LoadFromString("");
            Assert.Equal(2, loaded.MESCmdList.Count);
        }
    }
}
