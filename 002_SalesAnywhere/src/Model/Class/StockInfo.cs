/*
 * Holds an item's stock quantities at a location as raw strings and exposes each one again as
 * display text through a matching FMT property. Every FMT getter reads the shared
 * WS.ICALLOWFRACQTY flag at the moment of reading and passes the raw string to
 * Utility.GetFormatedNumber_fromString. It passes 2 when that flag is set and 0 otherwise. The FMT
 * setters discard what they receive, so only the raw properties carry data.
 */
namespace SalesAnywhere.Model.Class
{
    public class StockInfo
    {
        public string available_quantity { get; set; }

        public string available_quantityFMT
        {
            get
            {
                if (Functional.WS.ICALLOWFRACQTY)
                    return Functional.Utility.GetFormatedNumber_fromString(available_quantity, 2);
                else
                    return Functional.Utility.GetFormatedNumber_fromString(available_quantity, 0);

            }
            // The empty setter accepts a write, such as one from a two-way binding, and drops it,
            // leaving the raw value unchanged.
            set
            { }
        }

        public string quantity_on_hand { get; set; }

        public string quantity_on_handFMT
        {
            get
            {
                if (Functional.WS.ICALLOWFRACQTY)
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_on_hand, 2);
                else
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_on_hand, 0);

            }
            set
            { }
        }

        public string quantity_on_order { get; set; }

        public string quantity_on_orderFMT
        {
            get
            {
                if (Functional.WS.ICALLOWFRACQTY)
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_on_order, 2);
                else
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_on_order, 0);

            }
            set
            { }
        }

        public string quantity_on_so { get; set; }

        public string quantity_on_soFMT
        {
            get
            {
                if (Functional.WS.ICALLOWFRACQTY)
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_on_so, 2);
                else
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_on_so, 0);
            }
            set
            { }
        }
        public string quantity_commit { get; set; }

        public string quantity_commitFMT
        {
            get
            {
                if (Functional.WS.ICALLOWFRACQTY)
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_commit, 2);
                else
                    return Functional.Utility.GetFormatedNumber_fromString(quantity_commit, 0);
            }
            set
            { }
        }

        public string location { get; set; } = "";

        /// <summary>
        /// Sets every quantity and the location to empty strings, so the FMT getters of a new
        /// object never receive null.
        /// </summary>
        public StockInfo()
        {
            location = "";
            available_quantity = "";
            quantity_on_hand = "";
            quantity_on_order = "";
            quantity_on_so = "";
            quantity_commit = "";
        }

        /// <summary>
        /// Copies the raw strings only; the FMT texts follow from them and from the flag at the
        /// time of reading.
        /// </summary>
        public StockInfo(StockInfo info)
        {
            location = info.location;
            available_quantity = info.available_quantity;
            quantity_on_hand = info.quantity_on_hand;
            quantity_on_order = info.quantity_on_order;
            quantity_on_so = info.quantity_on_so;
            quantity_commit = info.quantity_commit;
        }

    }
}
