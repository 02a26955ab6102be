/*
 * Delegate type for search bar helper events that carry SearchBarHelperEventArgs.
 */
namespace SalesAnywhere
{
    public delegate void SearchBarHelperEventHandler(object sender, SearchBarHelperEventArgs e);
}
