/*
 * Builds a carrier record from one row of a SqlDataReader, filling only the properties whose names
 * appear in the binder list passed in with the row. The list is kept on the inherited
 * PropertyBinder. Each name serves as both the column name and the property name, so the two must
 * match exactly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;

namespace EVTAVAN.ARC.Engine.BusinessObjects.EmailXml
{
    public class ArcSingleCarrier : ArcBindableBusinessObject
    {
        public long ID { get; internal set; }
        public long ParentID { get; internal set; }
        public int Active { get; internal set; }
        public string ItemID { get; internal set; }
        public string SerialNumber { get; internal set; }
        public string PlantID { get; internal set; }
        public string OrderType { get; internal set; }
        public string OrderID { get; internal set; }
        public string LineID { get; internal set; }
        public int? BoxQuantity { get; internal set; }
        public int? ChildrenQuantity { get; internal set; }
        public string UnitOfMeasure { get; internal set; }
        public string StatusID { get; internal set; }
        public string LineStatus { get; internal set; }
        public System.DateTime? CreatedDate { get; internal set; }
        public string MaterialID { get; internal set; }
        public string MaterialType { get; internal set; }
        public string MaterialName { get; internal set; }
        public string ProductID { get; internal set; }
        public string LotNumber { get; internal set; }

        public ArcSingleCarrier(SqlDataReader sqlDataReader, IList<string> propertyBinder)
        {
            this.PropertyBinder = propertyBinder;

            // Iterates over a copy of the binder list. A name with no matching public property on
            // this type is skipped, and the reader is only indexed for names that match, so such a
            // name needs no column.
            new System.Collections.Generic.List<string>(this.PropertyBinder)
                .ForEach(property =>
                {
                    var propertyInfo = this.GetType().GetProperty(property);
                    if (propertyInfo != null)
                    {
                        // A database null becomes null, so nullable properties such as BoxQuantity
                        // or CreatedDate end up empty rather than holding DBNull.
                        propertyInfo.SetValue(this, sqlDataReader[property] == DBNull.Value? null : sqlDataReader[property]);
                    }
                });
        }
    }
}
