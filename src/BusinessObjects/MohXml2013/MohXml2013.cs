/*
 * Same carrier format sets as MohXml, but the action letters run P, S, C, R, D, M, I, so S is 1
 * here and 0 in MohXml and the numbers do not carry across.
 */
namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013
{
    #region others
    public enum MohActionType
    {
        P,
        S,
        C,
        R,
        D,
        M,
        I,
    };

    public enum MohCarrierFormat
    {
        Box = 0,
        Shrink = 1,
        Case = 2,
        Pallet = 3,
        Shipment = 4
    };

    public enum MohCarrierFormatPTS
    {
        B = 0,
        S = 1,
        C = 2,
        P = 3,
        T = 4,
        X = 5
    };
    #endregion
}
