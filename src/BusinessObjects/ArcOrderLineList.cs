using System;
using System.Collections.Generic;







namespace EVTAVAN.ARC.Engine.BusinessObjects
{
    /// <summary>
    /// Reprensentation d'une ligne d'ordre 
    /// </summary>
    public class ArcOrderLineList
    {

        #region Methods

        /// <summary>
        /// Fonction qui recupere les OrderLine qui changent 
        /// </summary>
        /// <param name="returnRefreshQuantity"> Liste a jour des ordres lines </param>
        /// <param name="returnListOfInitialOrderQuantity">Liste des ordres lines initials</param>
        /// <returns>Les ordre lines qui sont changé</returns>
        public List<ArcOrderLine> CompareOrderlineQtt(IList<ArcOrderLine> returnRefreshQuantity, IList<ArcOrderLine> returnListOfInitialOrderQuantity)
        {

            List<ArcOrderLine> returnListOfChangedOrders = new List<ArcOrderLine>();

            try
            {
                if (returnListOfInitialOrderQuantity == null)
                {
                    throw new Exception("No Available Order Line");
                }

                foreach(ArcOrderLine initArcOrderLine in returnListOfInitialOrderQuantity)
                {
                    ArcOrderLine tempOrLine = null;

                    // IndexOf uses the base Equals (plant, order, line), which ignores lot.
                    int i = returnRefreshQuantity.IndexOf(initArcOrderLine);
                    if (i > -1)//On a bien trouvé l'ordre dans les données à jour 
                    {

                        ArcOrderLine refreshArcOrderLine = returnRefreshQuantity[i];

                        if (refreshArcOrderLine.QuantityCompleted != initArcOrderLine.QuantityCompleted)//Cas d'ordres diffrérents 
                        {
                            // The returned object is the refreshed list entry itself, and
                            // QuantityOld is written onto it in place.
                            tempOrLine = refreshArcOrderLine;
                            tempOrLine.QuantityOld = initArcOrderLine.QuantityCompleted;
                        }
                    }
                    else
                    {
                        if(initArcOrderLine.QuantityCompleted>0)//Cas maintenant 0 mais il y a des ordres  regarder pour les autres 
                        {
                            // A line missing from the refreshed list with completed quantity is
                            // reported as dropped to 0, and the entry in the initial list is
                            // changed in place.
                            tempOrLine = initArcOrderLine;
                            tempOrLine.QuantityOld = initArcOrderLine.QuantityCompleted;
                            // Setting 0 makes LastQuantityAdded the negative of the old value, for
                            // example -5 when 5 were completed.
                            tempOrLine.QuantityCompleted = 0;
                        }
                    }
                    //Add to the the return list 
                    if(tempOrLine!=null)
                        returnListOfChangedOrders.Add(tempOrLine);
                }

        
                return returnListOfChangedOrders;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }


        }

        /// <summary>
        /// Fonction qui recupere les OrderLine qui changent 
        /// </summary>
        /// <param name="returnRefreshQuantity"> Liste a jour des ordres lines </param>
        /// <param name="returnListOfInitialOrderQuantity">Liste des ordres lines initials</param>
        /// <returns>Les ordre lines qui sont changé</returns>
        public List<ArcOrderLine> CompareOrderlineQttStarted(IList<ArcOrderLine> returnRefreshQuantity, IList<ArcOrderLine> returnListOfInitialOrderQuantity)
        {

            List<ArcOrderLine> returnListOfChangedOrders = new List<ArcOrderLine>();

            try
            {
                if (returnListOfInitialOrderQuantity == null)
                {
                    throw new Exception("No Available Order Line");
                }

                foreach (ArcOrderLine initArcOrderLine in returnListOfInitialOrderQuantity)
                {
                    ArcOrderLine tempOrLine = null;

                    int i = returnRefreshQuantity.IndexOf(initArcOrderLine);
                    if (i > -1)//On a bien trouvé l'ordre dans les données à jour 
                    {

                        ArcOrderLine refreshArcOrderLine = returnRefreshQuantity[i];

                        if (refreshArcOrderLine.QuantityStarted != initArcOrderLine.QuantityStarted)//Cas d'ordres diffrérents 
                        {
                            tempOrLine = refreshArcOrderLine;
                            tempOrLine.QuantityOld = initArcOrderLine.QuantityStarted;
                        }
                    }

                    //Add to the the return list 
                    if (tempOrLine != null)
                        returnListOfChangedOrders.Add(tempOrLine);
                }


                return returnListOfChangedOrders;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }


        }
      
        #endregion


    }
}
