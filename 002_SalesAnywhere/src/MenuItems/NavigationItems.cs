/*
 * Settable holder pairing a title with a target type and an optional integer.
 */
using System;

namespace SalesAnywhere.MenuItems
{
    public class NavigationItems 
    {
        public string Title { get; set; }
        public Type TargetType { get; set; }
        public int? ToGo { get; set; }
    }
}
