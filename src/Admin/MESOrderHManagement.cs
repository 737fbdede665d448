using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    /// <summary>
    /// Enthält das Datenmodell für die Auftragsverwaltung
    /// </summary>
    public class MESOrderHManagement:EventArgs
    {
        /// <summary>
        /// Order header data, as opposed to the per-position data in MESOrderManagement; all values
        /// are fixed at construction.
        /// </summary>
        private string _Ordid;      //Auftrags ID aus Liege
        private string _Ordtyp;     //Auftrags Typ aus Liege
        private string _Origine;    //Quelle der Auftragsrecherche

        private string _CustName;   //Empfänger Name
        private string _CustGLN;    //Empfänger EAN
        private string _Destination;    //Auftrags Destination aus LIEGE
        private string _LogCompany; //Company
        private string _Dispatch;   //Versandaviso

        private string _Status;     //Auftrags Status aus Liege
        private DateTime _Expdat;      //Verfallsdatum
        private string _R3ordtyp;   //Order Type im ERP-System

        private string _OwnerGLN;   //Eigentümer der Leergebinde GLN
        private string _MasterGLN;  //Master Steuerung GLN

        /// <summary>
        /// Initialisiert die Klasse <see cref="MESOrderHManagement" />.
        /// </summary>
        /// <param name="ordid">Auftrags ID aus Liege.</param>
        /// <param name="ordtyp">Auftrags Typ aus Liege.</param>
        /// <param name="origine">Quelle der Auftragsrecherche.</param>
        /// <param name="custName">Name des Auftragsleitstelle.</param>
        /// <param name="custGLN">GLN des Auftragsleitstelle.</param>
        /// <param name="destination">Auftrags Destination aus LIEGE.</param>
        /// <param name="logCompany">Company.</param>
        /// <param name="dispatch">Versandaviso.</param>
        /// <param name="status">Auftrags Status aus Liege.</param>
        /// <param name="expdat">Verfallsdatum.</param>
        /// <param name="R3ordtyp">Order Type im ERP-System.</param>
        /// <param name="ownerGLN">GLN des Leergebindeeigentümers.</param>
        /// <param name="masterGLN">GLN der Master Steuerung.</param>
        public MESOrderHManagement(string ordid, string ordtyp, string origine, string custName, string custGLN, string destination, string logCompany, string dispatch, string status, DateTime expdat, string R3ordtyp, string ownerGLN, string masterGLN)
        {
            // Values are stored as passed, with no check for null or format, so GLN values are not
            // validated here.
            _Ordid = ordid;
            _Ordtyp = ordtyp;
            _Origine = origine;
            _CustName = custName;
            _CustGLN = custGLN;
            _Destination = destination;
            _LogCompany = logCompany;
            _Dispatch = dispatch;
            _Status = status;
            _Expdat = expdat;
            _R3ordtyp = R3ordtyp;
            _OwnerGLN = ownerGLN;
            _MasterGLN = masterGLN;
        }

        /// <summary>
        /// Returns the order ID that was passed in at construction.
        /// </summary>
        public string Ordid
        {
            get
            {
                return _Ordid;
            }
        }

        /// <summary>
        /// Gets die Auftrags Typ.
        /// </summary>
        /// <value>
        /// Der Auftrags Typ.
        /// </value>
        public string Ordtyp
        {
            get
            {
                return _Ordtyp;
            }
        }

        /// <summary>
        /// Gets die Quelle der Auftragsrecherche.
        /// </summary>
        /// <value>
        /// Die Quelle der Auftragsrecherche.
        /// </value>
        public string Origine
        {
            get
            {
                return _Origine;
            }
        }

        /// <summary>
        /// Gets den Name des Auftragsleistelle.
        /// </summary>
        /// <value>
        /// Der Name des Auftragsleistelle.
        /// </value>
        public string CustName
        {
            get
            {
                return _CustName;
            }
        }

        /// <summary>
        /// Gets den GLN Code des Auftragsleistellen.
        /// </summary>
        /// <value>
        /// Der GLN Code des Auftragsleistellen.
        /// </value>
        public string CustGLN
        {
            get
            {
                return _CustGLN;
            }
        }

        /// <summary>
        /// Gets die Auftrags Destination aus LIEGE.
        /// </summary>
        /// <value>
        /// Die Auftrags Destination aus LIEGE.
        /// </value>
        public string Destination
        {
            get
            {
                return _Destination;
            }
        }

        /// <summary>
        /// Gets die Planungsfirma (Logistikfirma).
        /// </summary>
        /// <value>
        /// Die Planungsfirma (Logistikfirma).
        /// </value>
        public string LogCompany
        {
            get
            {
                return _LogCompany;
            }
        }

        /// <summary>
        /// Gets den Versandaviso.
        /// </summary>
        /// <value>
        /// Der Versandaviso.
        /// </value>
        public string Dispatch
        {
            get
            {
                return _Dispatch;
            }
        }

        /// <summary>
        /// Gets die Auftrags Status.
        /// </summary>
        /// <value>
        /// Die Auftrags Status.
        /// </value>
        public string Status
        {
            get
            {
                return _Status;
            }
        }

        /// <summary>
        /// Gets das Verfallsdatum.
        /// </summary>
        /// <value>
        /// Das Verfallsdatum.
        /// </value>
        public DateTime Expdat
        {
            get
            {
                return _Expdat;
            }
        }

        /// <summary>
        /// Gets den Order Type im ERP-System.
        /// </summary>
        /// <value>
        /// Der Order Type im ERP-System.
        /// </value>
        public string R3ordtyp
        {
            get
            {
                return _R3ordtyp;
            }
        }

        /// <summary>
        /// Gets den GLN Code des Eigentümers der Leergebinde.
        /// </summary>
        /// <value>
        /// Der GLN Code des Eigentümers der Leergebinde.
        /// </value>
        public string OwnerGLN
        {
            get
            {
                return _OwnerGLN;
            }
        }

        /// <summary>
        /// Gets den GLN Code der Master Steuerung.
        /// </summary>
        /// <value>
        /// Der GLN Code der Master Steuerung.
        /// </value>
        public string MasterGLN
        {
            get
            {
                return _MasterGLN;
            }
        }
    }
}
