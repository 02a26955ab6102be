/*
 * A lazily created, process-wide singleton. It holds the last card.io scan, which MainActivity
 * writes and CardService reads or clears.
 */
namespace SalesAnywhere.Droid
{
    public class InfoShareHelper
    {
        static InfoShareHelper instance = null;
        static readonly object padlock = new object();

        /// <summary>
        /// Only creating the instance is locked. Reads and writes of CardInfo are not.
        /// </summary>
        public Card.IO.CreditCard CardInfo { get; set; }

        public static InfoShareHelper Instance
        {
            get
            {
                // The lock stops two threads that reach the first access together from creating
                // two instances.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new InfoShareHelper();
                    }
                    return instance;
                }
            }
        }
    }
}
