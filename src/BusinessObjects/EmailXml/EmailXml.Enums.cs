using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Net.Mail;

namespace EVTAVAN.ARC.Engine.BusinessObjects.EmailXml
{
    #region bean
    /// <summary>
    /// Defines CarriersType enum.
    /// </summary>
    public enum CarriersType
    {
        /// <summary>
        /// The two carrier identifier kinds.
        /// </summary>
        Sscc = 0,
        Sgtin = 1,
    };

    /// <summary>
    /// Defines ReturnAction enum.
    /// </summary>
    public enum ReturnAction
    {
        /// <summary>
        /// Values match ReturnActionTu, which names the same actions.
        /// </summary>
        Warehouse = 0,
        Deactivation = 10,
    };

    /// <summary>
    /// Defines ReturnStatus enum.
    /// </summary>
    public enum ReturnStatus
    {
        /// <summary>
        /// Codes encoded in the member names; -1 marks an unpacked item, and the tens match
        /// ReturnStatusTu one for one.
        /// </summary>
        Unpacked = -1,
        Warehouse = 0,
        /// <summary>
        /// SİSTEMDEN SİL
        /// </summary>
        _10_Removing_From_The_System = 10,

        /// <summary>
        /// ÜRETİM FİRELERİ
        /// </summary>
        _20_Production_Wastage = 20,

        /// <summary>
        /// GERİ ÇEKMEDEN DOLAYI İMHA
        /// </summary>
        _30_Destruction_because_of_Recall = 30,

        /// <summary>
        /// SKT DEĞERİNDEN DOLAYI İMHA
        /// </summary>
        _40_Destruction_because_of_expiry_date = 40,

        /// <summary>
        /// REVİZYON
        /// </summary>
        _50_Revision = 50,

        /// <summary>
        /// TÜKETİM
        /// </summary>
        _60_Consuming = 60,
    };

    /// <summary>
    /// Defines PackagesType enum.
    /// </summary>
    public enum PackagesType
    {
        /// <summary>
        /// Unused value.
        /// </summary>
        Undefined = -99999,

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
    /// Defines ReturnActionTu enum.
    /// </summary>
    public enum ReturnActionTu
    {
        /// <summary>
        /// Counterpart of ReturnAction with the same numbers.
        /// </summary>
        Depoya_al = 0,
        Deaktivasyon = 10,
    };

    /// <summary>
    /// Defines ReturnStatusTu enum.
    /// </summary>
    public enum ReturnStatusTu
    {
        /// <summary>
        /// Counterpart of ReturnStatus with the same numbers, so values can be cast between the
        /// two.
        /// </summary>
        Unpacked = -1,
        Depoya_al = 0,
        _10_Sistemden_Çıkarma = 10,
        _20_Üretim_Fireleri = 20,
        _30_Geri_Çekme_Sebebiyle_İmha = 30,
        _40_Miat_Sebebiyle_İmha = 40,
        _50_Revizyon = 50,
        _60_Sarf = 60,
    };
    #endregion
}
