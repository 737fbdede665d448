/*
 * Code sets for MohXml: single-letter action types, and carrier formats whose PTS letters share
 * the values 0 to 4 with the named formats (Box 0 matches B 0), while X (5) has no named
 * counterpart.
 */
namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml
{
    #region others
    public enum MohActionType
    {
        S,
        D,
        M,
        I,
        C,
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
