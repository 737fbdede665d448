using RestSharp;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;

namespace EVTAVAN.ARC.Engine.BusinessObjects.TracelinkApi
{
    #region others
    /// <summary>
    /// Carrier levels, from the single box up to the shipment; the numbers are the codes exchanged.
    /// </summary>
    public enum MohCarrierFormat
    {
        /// <summary>
        /// Kutu
        /// </summary>
        Box = 0,

        /// <summary>
        /// Shrink
        /// </summary>
        Shrink = 1,

        /// <summary>
        /// Koli
        /// </summary>
        Case = 2,

        /// <summary>
        /// Palet
        /// </summary>
        Pallet = 3,

        /// <summary>
        /// Sevkiyat
        /// </summary>
        Shipment = 4
    };

    /// <summary>
    /// One-letter forms of the carrier levels with the same numbers as MohCarrierFormat, plus X at
    /// 5.
    /// </summary>
    public enum MohCarrierFormatPTS
    {
        /// <summary>
        /// Kutu
        /// </summary>
        B = 0,

        /// <summary>
        /// Shrink
        /// </summary>
        S = 1,

        /// <summary>
        /// Koli
        /// </summary>
        C = 2,

        /// <summary>
        /// Palet
        /// </summary>
        P = 3,

        /// <summary>
        /// Sevkiyat
        /// </summary>
        T = 4,

        X = 5
    };
    /// <summary>
    /// Action codes with implicit values from 0; their order differs from the MohXml version, so
    /// the numbers do not match between them.
    /// </summary>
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
    #endregion
}
