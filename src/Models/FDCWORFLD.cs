/*
 * Models one form field whose entered text can be data-bound, and records whether that text was
 * ever edited. Only FIELDTEXTVALUE raises PropertyChanged. Each assignment to it runs
 * OnPropertyChanged, which both notifies listeners and may set IsFieldChanged. The remaining
 * properties are plain auto-properties with no notification or validation.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EVTAVAN.ARC.Engine.Models
{
    public class FDCWORFLD : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies listeners and then marks the field as changed. The flag is set only when a
        /// handler is subscribed and the new text is non-empty. For example, assigning "abc" with a
        /// bound listener sets it to true, but assigning "" afterwards leaves it true.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                #region check change
                if (!string.IsNullOrEmpty(this.FIELDTEXTVALUE))
                {
                    this.IsFieldChanged = true;
                }
                #endregion
            }
        }
        public string PNTID
        {
            get;
            set;
        }
        public string ORDERTYPE
        {
            get;
            set;
        }
        public string FIELDVALUE
        {
            get;
            set;
        }
        public string FIELDNAME
        {
            get;
            set;
        }
        public string FIELDDESCRIPTION
        {
            get;
            set;
        }
        public bool ISMANDATORY
        {
            get;
            set;
        }
        public string CARRECODE_IDENTIFIER
        {
            get;
            set;
        }
        public int ORDERING_NUMBER
        {
            get;
            set;
        }
        public string TABLE_MAPPING
        {
            get;
            set;
        }
        public string CHECKCONTROLTYPES
        {
            get;
            set;
        }
        public string COLUMNNAME
        {
            get;
            set;
        }
        public string FIELDTYPE
        {
            get;
            set;
        }
        public string FIELDLENGTH
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as an empty string, so the property reads as "" rather than null until null is
        /// assigned explicitly.
        /// </summary>
        private string _fieldtextvalue = "";
        public string FIELDTEXTVALUE
        {
            get { return this._fieldtextvalue; }
            // The backing field is written before notifying, so handlers and the non-empty check
            // both see the new value.
            set { _fieldtextvalue = value; OnPropertyChanged("FIELDTEXTVALUE"); }
        }

        public string FIELDVALIDATEMESSAGE
        {
            get;
            set;
        }

        /// <summary>
        /// Only OnPropertyChanged sets this, and only to true; nothing in this class clears it.
        /// </summary>
        public bool IsFieldChanged
        {
            get;
            set;
        }

    }
}
