/*
 * Holds two small business types. One is an item identifier whose equality and hash depend on ID
 * alone, so two instances with the same ID count as one in sets and dictionaries whatever their
 * quantities. The other is an abstract base that carries the list of property names a derived
 * class binds from a data row.
 */
namespace EVTAVAN.ARC.Engine.BusinessObjects.EmailXml
{
    public class AwmItemId
    {
        public long ID { get; set; }
        public int? BoxQuantity { get; set; }
        public int? BoxQuantityInitial { get; set; }
        public string UnitOfmesure { get; set; }

        private string GetPackageType()
        {

            // Codes "0" to "4" map to package names; any other value, null included, yields the
            // text NULL.
            switch (this.UnitOfmesure)
            {
                case "0":
                    return "Box";
                case "1":
                    return "Shrink";
                case "2":
                    return "Case";
                case "3":
                    return "Pallet";
                case "4":
                    return "Shipment";
                default:
                    return "NULL";
            }
        }

        public override string ToString()
        {
            return GetPackageType() + ":\tID " + this.ID;
        }

        public override bool Equals(object obj)
        {
            AwmItemId sg = obj as AwmItemId;
            return sg != null && this.ID == sg.ID;
        }

        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }
    }

    public abstract class ArcBindableBusinessObject
    {
        public System.Collections.Generic.IList<string> PropertyBinder { get; set; }

        protected ArcBindableBusinessObject()
        {
        }
    }
}
