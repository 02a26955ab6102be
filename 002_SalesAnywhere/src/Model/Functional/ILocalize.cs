/*
 * Contract to read and set the current culture.
 */
using System.Globalization;

namespace SalesAnywhere.Model.Functional
{
    //interface
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
