/*
 * Holds the values of one item read: an SN array whose length is fixed at construction plus nine
 * separate string values, each exposed through a plain get/set property with no checks. clearItem
 * empties the SN entries for reuse and leaves the other values and the array length as they are.
 */
namespace EVTAVAN.ARC.Engine
{
    public  class serialItemRead
    {
        
            private string[] _SN;
            private string _DT;
            private string _MI;
            private string _PT;
            private string _MD;
            private string _GTIN;
            private string _XD;
            private string _DD;
            private string _BN;
            private string _DN;
        

            /// <summary>
            /// nbrItem sets the number of SN slots, all null at first; a negative count throws when
            /// the array is created.
            /// </summary>
            public serialItemRead( int nbrItem)
            {
                 _SN = new string[nbrItem];
           
            }

         
            /// <summary>
            /// The setter replaces the array itself, so its length can differ from nbrItem, and
            /// clearItem then walks whichever array was assigned last.
            /// </summary>
            public string[] SN
            {
                get
                {
                    return _SN;
                }
                set
                {
                  _SN=  value;
                }
            }


            public string DT
            {
                get
                {
                    return _DT;
                }
                set
                {
                    _DT = value;
                }
            }

            public string MI
            {
                get
                {
                    return _MI;
                }
                set
                {
                    _MI = value;
                }
            }


            public string PT
            {
                get
                {
                    return _PT;
                }
                set
                {
                    _PT = value;
                }
            }

            public string MD
            {
                get
                {
                    return _MD;
                }
                set
                {
                    _MD = value;
                }
            }


            public string GTIN
            {
                get
                {
                    return _GTIN;
                }
                set
                {
                   _GTIN= value;
                }
            }
          
        
            public string XD
            {
                get
                {
                    return _XD;
                }
                set
                {
                    _XD = value;
                }
            }

            public string DD
            {
                get
                {
                    return _DD;
                }
                set
                {
                    _DD = value;
                }
            }

            public string BN
            {
                get
                {
                    return _BN;
                }
                set
                {
                    _BN = value;
                }
            }
        
            public string DN
            {
                get
                {
                    return _DN;
                }
                set
                {
                    _DN = value;
                }
            }

            /// <summary>
            /// Sets each SN entry to null in place, keeping the same array and length; DT, MI, PT,
            /// MD, GTIN, XD, DD, BN and DN are not reset.
            /// </summary>
            public void clearItem()
            {
                for (int i = 0; i < _SN.Length; i++)
                {
                    _SN[i] = null;
                }
            }
        }
    }
