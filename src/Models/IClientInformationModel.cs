/*
 * Read-write record of client settings, with a long ID, two decimals (INTERVAL and RANDOM) and
 * string fields, including a group prefixed with X. IClientInformation.InsertAdcSNListInDatabaseV2
 * takes one as input.
 */
namespace EVTAVAN.ARC.Engine.Models
{
    public interface IClientInformationModel
    {
        long ID { get; set; }
        string PNTID { get; set; }
        string CNTTYP { get; set; }
        string CNTVAL { get; set; }
        decimal INTERVAL { get; set; }
        string ORIGIN { get; set; }
        decimal RANDOM { get; set; }
        string CLIVAL1 { get; set; }
        string CLIVAL2 { get; set; }
        string CLINAM { get; set; }
        string NTIN_Value { get; set; }
        string EXTERID { get; set; }
        string CNCODELEVEL { get; set; }
        string CNCASCADE { get; set; }
        string CNCODEVERSION { get; set; }
        string CNRESCODE { get; set; }
        string CNPACKAGESPEC { get; set; }
        string XCntTyp { get; set; }
        string XCntVal { get; set; }
        string XSenderGLN { get; set; }
        string XReceiverGLN { get; set; }
        string XIDType { get; set; }
        string XEncodingType { get; set; }
        string XReceivingSystem { get; set; }
        string XSendingSystem { get; set; }
        /// <summary>
        /// Holds SQL text as a plain string; the implementing class decides how it is run.
        /// </summary>
        string InsertadcSNListSqlString { get; set; }
    }
}
