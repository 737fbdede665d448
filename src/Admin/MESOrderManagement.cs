using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    /// <summary>
    /// Enthält das Datenmodell für die Auftragsverwaltung
    /// </summary>
    public class MESOrderManagement : EventArgs
    {
        /// <summary>
        /// Every quantity field below is kept as a string, so callers must parse it themselves and
        /// cope with empty or non-numeric text.
        /// </summary>
        private string _Ordid;      //Auftrags ID aus Liege

        private string _Ordtyp;     //Auftrags Typ aus Liege
        private string _Linid;      //Positions ID aus Liege
        private string _Qtyord;     //entstandene Auftragsmenge
        private string _Qtycmp;     //Gesamtmenge von Produkten im Auftrag _Qtyord = _Qtycmp
        private string _Qtyuom;     //Basis Maßeinheit

        private string _Matid;      //Artikel ID
        private string _Gtin;       //Artikel GTIN             
        private string _Mattyp;     //Artikel Typ
        private string _Matnam;     //Artikel Name

        private string _Lotno;      //Chargen Nummer
        private DateTime _Expdat;   //Verfallsdatum
        private DateTime _Credat;   //Auftrags Erstellunsdatum - wird von ERP zugewiesen

        private string _Qtyask;     //Angefragte Gebindemenge
        private string _Terpid;     //Terminal Id

        private string _Prodsch;    //Produktionschargeninfo
        private string _MacGrp;     //Maschinengruppe
        private string _Company;    //Company
        private DateTime _Proddat;  //Produktionsdatum
        private string _Nbremp;     //Restanzahl leere Gebinde

        private string _Origine;    //Quelle der Auftragsrecherche

        private string _Status;     //Auftrags Status aus Liege
        private string _Info;       //Auftrags Info - Fehlermeldung bzw. Message

        private string _R3ordtyp;   //Order Type im ERP-System

        private string _R3uom;      //Unit of Measure im ERP-System

        private string _PackUom;    //Package Unit of Measure
        private string _PackQty;    //Report- oder Packmittelmenge

        private string _PoNumber;   //Original PO-Number

        private string _GroupNumber;        //Gruppennummer eines Palettenorders
        private string _Durtim;             //Produktionsdurchlaufzeit für einen Auftrag in Sekunden
        private string _OrdSplit;           //Auftraragssplit bei Produktion eingeschaltet
        private string _Macid;              //Auftragsproduktionsmaschine für Aufträge bei Aufruf von Aufräge mit Maschinen ID
        private string _Lineformat;         //Formatierte Positionsinformation beim Reporting #SSCC, GTIN, EXPDAT, LOT, QTY, SPID
        private string _Expdat2Dformat;     //Maisformatiertes Verfallsdatum

        private string _PartKeyval;         //Anzahl der zugefügten Teile Keyelement für Parts (Split-Aufträge)
        private string _PartItem;           //Artikelnummer des Teils (Split-Aufträge)
        private string _PartQty;            //Menge des Teils (Split-Aufträge)


        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        public MESOrderManagement(
            string ordid,
            string linid,
            string qtyord,
            string qtycmp,
            string matid,
            string gtin,
            string matnam,
            string lotno,
            DateTime expdat,
            DateTime credat,
            string ordtyp,
            string mattyp,
            string qtyuom,
            string status,
            string info,
            string qtyask,
            string terpid,
            string prodsch,
            string company,
            DateTime proddat,
            string nbremp,
            string origine,
            string macGrp,
            string R3ordtyp,  //ERP
            string R3uom,     //ERP
            string packqty,   //ERP
            string packuom,   //ERP
            string ponumber,
            string groupnumber
            )
            : this(ordid, linid, qtyord, qtycmp, matid, gtin, matnam, lotno, expdat, credat, ordtyp, mattyp, qtyuom, status, info, qtyask, terpid, prodsch, company, proddat,
                   nbremp, origine, macGrp, R3ordtyp, R3uom, packqty, packuom, ponumber, groupnumber, "0", "", "", "", "") // Durtim=0; OrdSplit=""; Macid=""; Lineformat=""; Expdat2Dformat=""
        { }

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        /// <param name="lineformat">The lineformat.</param>
        public MESOrderManagement(
            string ordid,
            string linid,
            string qtyord,
            string qtycmp,
            string matid,
            string gtin,
            string matnam,
            string lotno,
            DateTime expdat,
            DateTime credat,
            string ordtyp,
            string mattyp,
            string qtyuom,
            string status,
            string info,
            string qtyask,
            string terpid,
            string prodsch,
            string company,
            DateTime proddat,
            string nbremp,
            string origine,
            string macGrp,
            string R3ordtyp,  //ERP
            string R3uom,     //ERP
            string packqty,   //ERP
            string packuom,   //ERP
            string ponumber,
            string groupnumber,
            string lineformat
            )
            : this(
            ordid, linid, qtyord, qtycmp, matid, gtin, matnam, lotno, expdat, credat, ordtyp, mattyp, qtyuom, status, info, qtyask, terpid, prodsch, company, proddat,
            nbremp, origine, macGrp, R3ordtyp, R3uom, packqty, packuom, ponumber, groupnumber, "0", "", "", lineformat, "")
        { } // Durtim=0; OrdSplit=""; Macid=""; Expdat2Dformat=""

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        /// <param name="lineformat">The lineformat.</param>
        /// <param name="expdat2Dformat">The expdat2Dformat.</param>
        public MESOrderManagement(string ordid, string linid, string qtyord, string qtycmp, string matid, string gtin, string matnam, string lotno,
            DateTime expdat, DateTime credat, string ordtyp, string mattyp, string qtyuom, string status, string info, string qtyask, string terpid,
            string prodsch, string company, DateTime proddat, string nbremp, string origine, string macGrp,
            string R3ordtyp, string R3uom, string packqty, string packuom, string ponumber, string groupnumber, string lineformat, string expdat2Dformat)
            : this(
            ordid, linid, qtyord, qtycmp, matid, gtin, matnam, lotno, expdat, credat, ordtyp, mattyp, qtyuom, status, info, qtyask, terpid, prodsch, company, proddat,
            nbremp, origine, macGrp, R3ordtyp, R3uom, packqty, packuom, ponumber, groupnumber, "0", "", "", lineformat, expdat2Dformat)
        { } // Durtim=0; OrdSplit=""; Macid=""

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        /// <param name="durtim">The durtim.</param>
        /// <param name="ordsplit">The ordsplit.</param>
        /// <param name="macid">The macid.</param>
        public MESOrderManagement(string ordid, string linid, string qtyord, string qtycmp, string matid, string gtin, string matnam, string lotno,
            DateTime expdat, DateTime credat, string ordtyp, string mattyp, string qtyuom, string status, string info, string qtyask, string terpid,
            string prodsch, string company, DateTime proddat, string nbremp, string origine, string macGrp,
            string R3ordtyp, string R3uom, string packqty, string packuom, string ponumber, string groupnumber,
            string durtim, string ordsplit, string macid)
            : this(
            ordid, linid, qtyord, qtycmp, matid, gtin, matnam, lotno, expdat, credat, ordtyp, mattyp, qtyuom, status, info, qtyask, terpid, prodsch, company, proddat,
            nbremp, origine, macGrp, R3ordtyp, R3uom, packqty, packuom, ponumber, groupnumber, durtim, ordsplit, macid, "", "")
        { } // Lineformat=""; Expdat2Dforma=""

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        /// <param name="durtim">The durtim.</param>
        /// <param name="ordsplit">The ordsplit.</param>
        /// <param name="macid">The macid.</param>
        /// <param name="lineformat">The lineformat.</param>
        public MESOrderManagement(string ordid, string linid, string qtyord, string qtycmp, string matid, string gtin, string matnam, string lotno,
            DateTime expdat, DateTime credat, string ordtyp, string mattyp, string qtyuom, string status, string info, string qtyask, string terpid,
            string prodsch, string company, DateTime proddat, string nbremp, string origine, string macGrp, string R3ordtyp, string R3uom,
            string packqty, string packuom, string ponumber, string groupnumber, string durtim, string ordsplit, string macid, string lineformat)
            : this(
            ordid, linid, qtyord, qtycmp, matid, gtin, matnam, lotno, expdat, credat, ordtyp, mattyp, qtyuom, status, info, qtyask, terpid, prodsch, company, proddat,
            nbremp, origine, macGrp, R3ordtyp, R3uom, packqty, packuom, ponumber, groupnumber, durtim, ordsplit, macid, lineformat, "")
        { } // Expdat2Dformat=""

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        /// <param name="durtim">The durtim.</param>
        /// <param name="ordsplit">The ordsplit.</param>
        /// <param name="macid">The macid.</param>
        /// <param name="lineformat">The lineformat.</param>
        /// <param name="expdat2Dformat">The expdat2Dformat.</param>
        public MESOrderManagement(string ordid, string linid, string qtyord, string qtycmp, string matid, string gtin, string matnam, string lotno,
            DateTime expdat, DateTime credat, string ordtyp, string mattyp, string qtyuom, string status, string info, string qtyask, string terpid,
            string prodsch, string company, DateTime proddat, string nbremp, string origine, string macGrp, string R3ordtyp, string R3uom,
            string packqty, string packuom, string ponumber, string groupnumber, string durtim, string ordsplit, string macid,
            string lineformat, string expdat2Dformat)
            : this(
            ordid, linid, qtyord, qtycmp, matid, gtin, matnam, lotno, expdat, credat, ordtyp, mattyp, qtyuom, status, info, qtyask, terpid, prodsch, company, proddat,
            nbremp, origine, macGrp, R3ordtyp, R3uom, packqty, packuom, ponumber, groupnumber, durtim, ordsplit, macid, lineformat, expdat2Dformat, "", "", "0")
        { } // PartKeyval=""; PartItem=""; PartQty="0"

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="linid">Positions ID aus Liege.</param>
        /// <param name="qtyord">Entstandene Auftragsmenge aus Liege.</param>
        /// <param name="qtycmp">Gesamtmenge von Produkten im Auftrag aus Liege.</param>
        /// <param name="matid">Artikel ID aus Liege.</param>
        /// <param name="gtin">Artikel GTIN aus Liege.</param>
        /// <param name="matnam">Artikel Name aus Liege.</param>
        /// <param name="lotno">Chargen Nummer aus Liege.</param>
        /// <param name="expdat">Verfallsdatum aus Liege.</param>
        /// <param name="credat">Auftrags Erstellunsdatum - wird von ERP zugewiesen.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="mattyp">Artikel Typ aus Liege.</param>
        /// <param name="qtyuom">Basis Maßeinheit aus Liege.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="info">Auftrags Info - Fehlermeldung bzw. Message.</param>
        /// <param name="qtyask">Angefragte Gebindemenge.</param>
        /// <param name="terpid">Terminal Id.</param>
        /// <param name="prodsch">Produktionschargeninfo.</param>
        /// <param name="company">Company.</param>
        /// <param name="proddat">Produktionsdatum.</param>
        /// <param name="nbremp">Restanzahl leere Gebinde.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="macGrp">Maschinengruppe.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="R3uom">Unit of Measure im ERP-System.</param>
        /// <param name="packqty">Report- oder Packmittelmenge.</param>
        /// <param name="packuom">Package Unit of Measure.</param>
        /// <param name="ponumber">The po number.</param>
        /// <param name="groupnumber">The group number.</param>
        /// <param name="durtim">The durtim.</param>
        /// <param name="ordsplit">The ordsplit.</param>
        /// <param name="macid">The macid.</param>
        /// <param name="lineformat">The lineformat.</param>
        /// <param name="expdat2Dformat">The expdat2Dformat.</param>
        /// <param name="partkeyval">The partkeyval.</param>
        /// <param name="partitem">The partitem.</param>
        /// <param name="partqty">The partqty.</param>
        public MESOrderManagement(string ordid, string linid, string qtyord, string qtycmp, string matid, string gtin, string matnam, string lotno,
            DateTime expdat, DateTime credat, string ordtyp, string mattyp, string qtyuom, string status, string info, string qtyask, string terpid,
            string prodsch, string company, DateTime proddat, string nbremp, string origine, string macGrp, string R3ordtyp, string R3uom,
            string packqty, string packuom, string ponumber, string groupnumber, string durtim, string ordsplit, string macid,
            string lineformat, string expdat2Dformat, string partkeyval, string partitem, string partqty)
        {
            // Only this constructor assigns fields; every shorter overload chains to it and passes
            // defaults for what it leaves out.
            _Ordid = ordid;  //Auftrags ID

            _Linid = linid;  //Positions ID
            // The value is stored as given, and the rule that Qtyord equals Qtycmp is not checked
            // here.
            _Qtyord = qtyord;    //Genierte Auftragsmenge _Qtyord
            _Qtycmp = qtycmp;  //Gesamtmenge von Produkten im Auftrag _Qtyord = _Qtycmp

            _Matid = matid;  //Artikel ID
            _Gtin = gtin;

            _Matnam = matnam;        //Artikel Name

            _Lotno = lotno;   //Chargen Nummer
            _Expdat = expdat;  //Verfallsdatum
            _Credat = credat;  //Auftrags Timestamp: Erstellungsdatum

            _Ordtyp = ordtyp;    //Auftrags Typ
            _Mattyp = mattyp;        //Artikel Typ
            _Status = status;   //Auftrags Status
            _Info = info;     //Auftrags Info

            _Qtyuom = qtyuom;    //Basis Einheit _Qtyord_Uom
            _Qtyask = qtyask;    //Angefragte Gebinde-Menge
            _Terpid = terpid;  //Terminal Id

            _Prodsch = prodsch;  //Produktionschargeninfo
            _Company = company;    //Company
            _Proddat = proddat;    //Produktionsdatum
            _Nbremp = nbremp;     //Restanzahl leere Gebinde

            _Origine = origine;    //Recherche über OrderManagement oder über Produktion

            _MacGrp = macGrp;

            _R3ordtyp = R3ordtyp;  //Order Type im R3

            _R3uom = R3uom;        //Unit of Measure im R3

            _PackQty = packqty;    //Pakcmittelmenge im R3
            _PackUom = packuom;    //Pakcmittel-Unit of Measure im R3

            _PoNumber = ponumber;  //PO-Number der Logistik-LE

            _GroupNumber = groupnumber;        //PO-Gruppennumber eines Palettenorders

            // Shorter overloads pass "0" here, so an order with no durtim reads as zero seconds
            // and not as empty.
            _Durtim = durtim;          //Produktionsdurchlaufzeit für einen Auftrag in Sekunden
            _OrdSplit = ordsplit;      //Auftraragssplit bei Produktion eingeschaltet
            _Macid = macid;           //Auftragsproduktionsmaschine für Aufträge bei Aufruf von Aufräge mit Maschinen ID
            // Overloads that have no lineformat parameter pass an empty string, never null.
            _Lineformat = lineformat;  //Formatierte Positionsinformation beim Reporting #SSCC, GTIN, EXPDAT, LOT, QTY, SPID
            _Expdat2Dformat = expdat2Dformat;      //Maisformatiertes Verfallsdatum

            // When the parts are not given, PartKeyval and PartItem are empty and PartQty is "0".
            _PartKeyval = partkeyval;    //Anzahl der zugefügten Teile Keyelement für Parts (Split-Aufträge)
            _PartItem = partitem;        //Artikelnummer des Teils (Split-Aufträge)
            _PartQty = partqty;          //Menge des Teils (Split-Aufträge)
        }

        /// <summary>
        /// Gets die Auftrags ID.
        /// </summary>
        /// <value>
        /// Die Auftrags ID.
        /// </value>
        public string Ordid
        {
            get { return _Ordid; }
        }

        /// <summary>
        /// Gets die Auftrags Typ.
        /// </summary>
        /// <value>
        /// Der Auftrags Typ.
        /// </value>
        public string Ordtyp
        {
            get { return _Ordtyp; }
        }

        /// <summary>
        /// Gets die Positions ID.
        /// </summary>
        /// <value>
        /// Die Positions ID.
        /// </value>
        public string Linid
        {
            get { return _Linid; }
        }

        /// <summary>
        /// Gets die entstandene Auftragsmenge.
        /// </summary>
        /// <value>
        /// Die entstandene Auftragsmenge.
        /// </value>
        public string Qtyord
        {
            get { return _Qtyord; }
        }

        /// <summary>
        /// Gets die Gesamtmenge von Produkten im Auftrag.
        /// </summary>
        /// <value>
        /// Die Gesamtmenge von Produkten im Auftrag.
        /// </value>
        public string Qtycmp
        {
            get { return _Qtycmp; }
        }

        /// <summary>
        /// Gets die  Basis Maßeinheit.
        /// </summary>
        /// <value>
        /// Die  Basis Maßeinheit.
        /// </value>
        public string Qtyuom
        {
            get { return _Qtyuom; }
        }

        /// <summary>
        /// Gets die Artikel ID.
        /// </summary>
        /// <value>
        /// Die Artikel ID.
        /// </value>
        public string Matid
        {
            get { return _Matid; }
        }

        /// <summary>
        /// Gets die Artikel GTIN.
        /// </summary>
        /// <value>
        /// Die Artikel GTIN.
        /// </value>
        public string Gtin
        {
            get { return _Gtin; }
        }

        /// <summary>
        /// Gets die Artikel Typ.
        /// </summary>
        /// <value>
        /// Der Artikel Typ.
        /// </value>
        public string Mattyp
        {
            get { return _Mattyp; }
        }

        /// <summary>
        /// Gets die Artikel Name.
        /// </summary>
        /// <value>
        /// Der Artikel Name.
        /// </value>
        public string Matnam
        {
            get { return _Matnam; }
        }

        /// <summary>
        /// Gets die Chargen Nummer.
        /// </summary>
        /// <value>
        /// Der Chargen Nummer.
        /// </value>
        public string Lotno
        {
            get { return _Lotno; }
        }

        /// <summary>
        /// Gets das Verfallsdatum.
        /// </summary>
        /// <value>
        /// Das Verfallsdatum.
        /// </value>
        public DateTime Expdat
        {
            get { return _Expdat; }
        }

        /// <summary>
        /// Gets Auftrags Erstellunsdatum - wird von ERP zugewiesen.
        /// </summary>
        /// <value>
        /// Auftrags Erstellunsdatum - wird von ERP zugewiesen.
        /// </value>
        public DateTime Credat
        {
            get { return _Credat; }
        }

        /// <summary>
        /// Gets die Auftrags Status.
        /// </summary>
        /// <value>
        /// Die Auftrags Status.
        /// </value>
        public string Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// Gets die Auftrags Info.
        /// </summary>
        /// <value>
        /// Die Auftrags Info.
        /// </value>
        public string Info
        {
            get { return _Info; }
        }

        /// <summary>
        /// Gets die Angefragte Gebindemenge.
        /// </summary>
        /// <value>
        /// Die Angefragte Gebindemenge.
        /// </value>
        public string Qtyask
        {
            get { return _Qtyask; }
        }

        /// <summary>
        /// Gets die Terminal Id.
        /// </summary>
        /// <value>
        /// Die Terminal Id.
        /// </value>
        public string Terpid
        {
            get { return _Terpid; }
        }

        /// <summary>
        /// Gets die Produktionschargeninfo.
        /// </summary>
        /// <value>
        /// Die Produktionschargeninfo.
        /// </value>
        public string Prodsch
        {
            get { return _Prodsch; }
        }

        /// <summary>
        /// Gets die Maschinengruppe.
        /// </summary>
        /// <value>
        /// Die Maschinengruppe.
        /// </value>
        public string MacGrp
        {
            get { return _MacGrp; }
        }

        /// <summary>
        /// Gets die Company.
        /// </summary>
        /// <value>
        /// Die Company.
        /// </value>
        public string Company
        {
            get { return _Company; }
        }

        /// <summary>
        /// Gets das Produktionsdatum.
        /// </summary>
        /// <value>
        /// Das Produktionsdatum.
        /// </value>
        public DateTime Proddat
        {
            get { return _Proddat; }
        }

        /// <summary>
        /// Gets Restanzahl leere Gebinde.
        /// </summary>
        /// <value>
        /// Restanzahl leere Gebinde.
        /// </value>
        public string Nbremp
        {
            get { return _Nbremp; }
        }

        /// <summary>
        /// Gets die Quelle der Auftragsrecherche.
        /// </summary>
        /// <value>
        /// Die Quelle der Auftragsrecherche.
        /// </value>
        public string Origine
        {
            get { return _Origine; }
        }

        /// <summary>
        /// Gets den Order Type im ERP-System.
        /// </summary>
        /// <value>
        /// Der Order Type im ERP-System.
        /// </value>
        public string R3ordtyp
        {
            get { return _R3ordtyp; }
        }

        /// <summary>
        /// Gets die Unit of Measure im ERP-System.
        /// </summary>
        /// <value>
        /// Die Unit of Measure im ERP-System.
        /// </value>
        public string R3uom
        {
            get { return _R3uom; }
        }

        /// <summary>
        /// Gets die Report- oder Packmittelmenge.
        /// </summary>
        /// <value>
        /// Die Report- oder Packmittelmenge.
        /// </value>
        public string PackQty
        {
            get { return _PackQty; }
        }

        /// <summary>
        /// Gets die Package Unit of Measure.
        /// </summary>
        /// <value>
        /// Die Package Unit of Measure.
        /// </value>
        public string PackUom
        {
            get { return _PackUom; }
        }

        /// <summary>
        /// Gets die Original PO-Number.
        /// </summary>
        /// <value>
        /// Die Original PO-Number.
        /// </value>
        public string PoNumber
        {
            get { return _PoNumber; }
        }

        /// <summary>
        /// Gets die Gruppennummer eines Palettenorders.
        /// </summary>
        /// <value>
        /// Die Gruppennummer eines Palettenorders.
        /// </value>
        public string GroupNumber
        {
            get { return _GroupNumber; }
        }

        /// <summary>
        /// Gets oder sets die Produktionsdurchlaufzeit für einen Auftrag in Sekunden.
        /// </summary>
        /// <value>
        /// Die Produktionsdurchlaufzeit für einen Auftrag in Sekunden.
        /// </value>
        public string Durtim
        {
            get { return _Durtim; }
            // Durtim is the only member of this class that can change after construction; every
            // other value is fixed by the constructor.
            set { _Durtim = value; }
        }

        /// <summary>
        /// Gets den Auftraragssplit bei Produktion eingeschaltet.
        /// </summary>
        /// <value>
        /// Der Auftraragssplit bei Produktion eingeschaltet.
        /// </value>
        public string OrdSplit
        {
            get { return _OrdSplit; }
        }

        /// <summary>
        /// Gets die Auftragsproduktionsmaschine für Aufträge bei Aufruf von Aufräge mit Maschinen ID.
        /// </summary>
        /// <value>
        /// Die Auftragsproduktionsmaschine für Aufträge bei Aufruf von Aufräge mit Maschinen ID.
        /// </value>
        public string Macid
        {
            get { return _Macid; }
        }

        /// <summary>
        /// Gets die Formatierte Positionsinformation beim Reporting #SSCC, GTIN, EXPDAT, LOT, QTY, SPID.
        /// </summary>
        /// <value>
        /// Die Formatierte Positionsinformation beim Reporting #SSCC, GTIN, EXPDAT, LOT, QTY, SPID.
        /// </value>
        public string Lineformat
        {
            get { return _Lineformat; }
        }

        /// <summary>
        /// Gets das Maisformatiertes Verfallsdatum.
        /// </summary>
        /// <value>
        /// Das Maisformatiertes Verfallsdatum.
        /// </value>
        public string Expdat2Dformat
        {
            get { return _Expdat2Dformat; }
        }

        /// <summary>
        /// Gets die Anzahl der zugefügten Teile Keyelement für Parts (Split-Aufträge).
        /// </summary>
        /// <value>
        /// Die Anzahl der zugefügten Teile Keyelement für Parts (Split-Aufträge).
        /// </value>
        public string PartKeyval
        {
            get { return _PartKeyval; }
        }

        /// <summary>
        /// Gets the part item.
        /// Gets die Artikelnummer des Teils (Split-Aufträge).
        /// </summary>
        /// <value>
        /// Die Artikelnummer des Teils (Split-Aufträge).
        /// </value>
        public string PartItem
        {
            get { return _PartItem; }
        }

        /// <summary>
        /// Gets die Qty of the part (Split-Aufträge).
        /// Gets die Menge des Teils (Split-Aufträge).
        /// </summary>
        /// <value>
        /// Die Menge des Teils (Split-Aufträge).
        /// </value>
        public string PartQty
        {
            get { return _PartQty; }
        }
    }
}
